// Stand-in for WPF's PresentationFramework under Mono: System.Windows.Application as code sees it
// when no WPF application runs (a test process). Current is null, so code that asks for the
// application's dispatcher (DwcEventBus.Publish) takes its own no-application path.
namespace System.Windows
{
    public class Application
    {
        public static Application Current => null;

        public System.Windows.Threading.Dispatcher Dispatcher => null;
    }
}
