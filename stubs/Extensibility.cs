// Stand-in for Office's Extensibility assembly: the add-in interface that Office calls.
using System;

namespace Extensibility
{
    /// <summary>
    /// The real enum has more connect modes than Startup.
    /// </summary>
    public enum ext_ConnectMode { ext_cm_Startup }

    public enum ext_DisconnectMode { ext_dm_HostShutdown }

    public interface IDTExtensibility2
    {
        void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom);
        void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom);
        void OnAddInsUpdate(ref Array custom);
        void OnStartupComplete(ref Array custom);
        void OnBeginShutdown(ref Array custom);
    }
}
