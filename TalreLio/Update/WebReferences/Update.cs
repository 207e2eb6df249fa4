using System.CodeDom.Compiler;
using System.Web.Services;

namespace TalreLio.Update.WebReferences
{
    [GeneratedCode("System.Web.Services", "2.0.50727.4927")]
    public delegate void CheckVersionCompletedEventHandler(
        object sender, 
        CheckVersionCompletedEventArgs e);
}
