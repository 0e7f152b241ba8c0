// Stand-in for Office's Microsoft.Office.Core (office.dll): the ribbon types and the add-in object.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
    }

    public interface IRibbonControl
    {
    }

    // What Office hands an add-in as addInInst in OnConnection.
    public class COMAddIn
    {
    }
}
