using System.Runtime.CompilerServices;
using System.Text;

namespace Scroll_Msg_Editor.Tests
{
    static class Encodings
    {
        // .NET Framework has iso-8859-15 built in; .NET 10 needs the code-page provider.
        [ModuleInitializer]
        internal static void Register() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }
}
