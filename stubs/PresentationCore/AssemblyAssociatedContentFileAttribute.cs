// Stand-in for WPF's System.Windows.Resources.AssemblyAssociatedContentFileAttribute, which the WPF
// build stamps on DisplayWidgetCenter.exe for its content files (webview2loader.dll). Mono reads
// the program's assembly attributes when a test assembly is named in InternalsVisibleTo, and
// aborts if this type can't be resolved.
namespace System.Windows.Resources
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AssemblyAssociatedContentFileAttribute : Attribute
    {
        public AssemblyAssociatedContentFileAttribute(string relativeContentFilePath)
        {
            RelativeContentFilePath = relativeContentFilePath;
        }

        public string RelativeContentFilePath { get; }
    }
}
