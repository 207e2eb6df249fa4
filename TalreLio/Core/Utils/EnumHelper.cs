/*
 * Maps an enum member name to the text of the ElementTextAttribute on the matching public field.
 * It gives null when the type or name is null, when no field name matches exactly, or when the
 * field carries no such attribute. Exceptions are passed to the registered
 * IHandledExceptionService and also yield null.
 */
using System;
using System.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.Core.Utils
{
    public sealed class EnumHelper
    {
        EnumHelper()
        {
        }

        public static string GetAttributeNameByEnumMemberName(Type type, string name)
        {
            try
            {
                if ((type != null) && (name != null))
                {
                    FieldInfo[] infos = type.GetFields();

                    foreach (FieldInfo fieldInfo in infos)
                    {
                        Attribute[] attributes = Attribute.GetCustomAttributes(fieldInfo, typeof(ElementTextAttribute));

                        foreach (Attribute attribute in attributes)
                        {
                            // Case-sensitive ordinal match; the first ElementTextAttribute found
                            // on the matching field decides the result.
                            if (name.Equals(fieldInfo.Name))
                            {
                                return ((ElementTextAttribute)attribute).Text;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                IHandledExceptionService ehs =
                        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService)));
                ehs.HandledExceptionHandler(exception);
            }

            return null;
        }
    }
}
