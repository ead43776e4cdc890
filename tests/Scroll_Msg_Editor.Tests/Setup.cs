using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace Scroll_Msg_Editor.Tests
{
    static class Setup
    {
        [ModuleInitializer]
        internal static void Register()
        {
            // .NET Framework has iso-8859-15 built in; .NET 10 needs the code-page provider.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // The device jobs wait on pool threads and the serial line reports on them; on two
            // cores the pool's slow start would hold each reply back by about a second.
            ThreadPool.SetMinThreads(32, 32);
        }
    }
}
