/*
 * Declares a sealed class that has no members and that its private constructor keeps from being
 * instantiated.
 */
using System.Windows.Forms;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    public sealed class CoreWrapper
    {
        private CoreWrapper()
        { }
    }
}
