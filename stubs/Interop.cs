// Stand-in for Office's interop assemblies of Excel, Outlook, PowerPoint and Word: each
// application object with the version string that Office reports, such as "12.0".
namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Application(string version) { Version = version; }
        public string Version { get; }
    }
}

namespace Microsoft.Office.Interop.Outlook
{
    public class Application
    {
        public Application(string version) { Version = version; }
        public string Version { get; }
        public NameSpace Session { get; } = new NameSpace();
    }

    public class NameSpace
    {
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    public class Application
    {
        public Application(string version) { Version = version; }
        public string Version { get; }
    }
}

namespace Microsoft.Office.Interop.Word
{
    public class Application
    {
        public Application(string version) { Version = version; }
        public string Version { get; }
    }
}
