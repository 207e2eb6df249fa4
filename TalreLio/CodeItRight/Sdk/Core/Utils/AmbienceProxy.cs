/*
 * Converts member modifiers, type parameter lists and return types to text through the ambience
 * that AmbienceService chooses for a project and file. Each method first asks for the current
 * ambience and returns an empty string when none is available. Modifier values are cast directly
 * from the SDK enumeration to the one the ambience expects.
 */
using System;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    public static class AmbienceProxy
    {
        /// <summary>
        /// Extension method on the file info; a file with no project passes a null project name
        /// along with the file's full name.
        /// </summary>
        public static string ConvertModifiers(this IProjectFileInfo projectFileInfo,
                            MemberInfoModifiers modifiersInfo)
        {
            IAmbience crrAmbience =
                AmbienceService.CurrentAmbience(projectFileInfo.Project != null ?
                                                        projectFileInfo.Project.Name :
                                                        null,
                                                projectFileInfo.FullName);
            
            if (crrAmbience != null)
            {
                // MemberInfoModifiers has the values of the MemberModifiers the ambience expects.
                MemberModifiers convertedModifierType = (MemberModifiers)modifiersInfo;
                
                return crrAmbience.ConvertModifiers(convertedModifierType);
            }

            return string.Empty;
        }
        /// <summary>
        /// Same conversion, but the ambience is looked up from the project file object itself.
        /// </summary>
        public static string ConvertModifiers(IProjectFile projectFile,
                   MemberInfoModifiers modifiersInfo)
        {
            IAmbience crrAmbience = AmbienceService.CurrentAmbience(projectFile);
            if (crrAmbience != null)
            {
                MemberModifiers convertedModifierType = (MemberModifiers)modifiersInfo;

                return crrAmbience.ConvertModifiers(convertedModifierType);
            }
            return string.Empty;
        }


        /// <summary>
        /// Returns the ambience's text for the type parameter collection, or an empty string when
        /// no ambience applies.
        /// </summary>
        public static string Convert(string projectName, string fileName, ClassBaseCollection typeParameters)
        {
            IAmbience crrAmbience = AmbienceService.CurrentAmbience(projectName, fileName);
            if (crrAmbience != null)
            {
                return crrAmbience.Convert(typeParameters);
            }

            return string.Empty;
        }

        /// <summary>
        /// The return type is converted in the context of the given compilation unit, which the
        /// ambience receives unchanged.
        /// </summary>
        public static string Convert(string projectName, string fileName, IReturnType returnType,
                                              ICompilationUnit unit)
        {
            IAmbience crrAmbience = AmbienceService.CurrentAmbience(projectName, fileName);
            if (crrAmbience != null)
            {
                return crrAmbience.Convert(returnType, unit);
            }

            return string.Empty;
        }
    }
}
