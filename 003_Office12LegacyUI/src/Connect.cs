/*
 * Outlook COM add-in that supplies ribbon XML from embedded resources and answers the ribbon
 * callbacks that XML can name. Outlook calls OnConnection first, which stores the application, its
 * session and the add-in instance. Outlook then calls GetCustomUI once per ribbon ID, which reads
 * the stored application's version, so it relies on OnConnection having succeeded. A per-user
 * registry key named after the ProgId turns the whole customization on or off, and separately
 * controls whether callback-bound controls are visible.
 */
using System;
using System.Runtime.InteropServices;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace Office12LegacyUI
{
    /// <summary>
    /// The ProgId string is also the registry key name read by Addin_Enabled and Ribbon_GetVisible,
    /// so changing one means changing the other.
    /// </summary>
    [Guid("F77F5872-3B9B-47e6-B8EF-B20CA0A813EE")]
    [ProgId("Outlook12LegacyUIShim.Connect")]
    [ComVisible(true)]
    public class Connect : IDTExtensibility2, IRibbonExtensibility
    {
        private Microsoft.Office.Interop.Outlook.Application Application;
        private Microsoft.Office.Interop.Outlook.NameSpace Session;
        private COMAddIn Instance;
        /// <summary>
        /// Holds the ribbon handle Outlook passes to Ribbon_OnLoad.
        /// </summary>
        private IRibbonUI m_Ribbon;

        public Connect()
        {
        }

        public void OnConnection(object application, ext_ConnectMode connectMode,
            object addInInst, ref Array custom)
        {
            // If the application object is not an Outlook Application, the cast yields null and
            // reading Session throws; the catch swallows it, leaving Session and Instance unset
            // and InitializeAddin never called.
            try
            {
                Application = application as Microsoft.Office.Interop.Outlook.Application;
                Session = Application.Session;
                Instance = addInInst as COMAddIn;
                InitializeAddin();
            }
            catch (Exception)
            {
            }
        }

        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
            try
            {
                // ShutdownAddin runs before the references are cleared so it can still use
                // Application, Session and Instance.
                ShutdownAddin();
                Session = null;
                Application = null;
                Instance = null;
            }
            catch (Exception)
            {
            }
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnStartupComplete(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }

        private void InitializeAddin()
        {
        }

        private void ShutdownAddin()
        {
        }

        public string GetCustomUI(string ribbonID)
        {
            // An empty string tells Outlook this add-in adds nothing to that ribbon, and is what
            // every unmatched or disabled case returns.
            string ui = String.Empty;

            // Checked on every call, so a registry change takes effect for ribbons Outlook asks
            // about afterwards.
            if (!Addin_Enabled())
                return String.Empty;

            // Only a version string beginning "12." takes this branch; for example
            // "12.0.6425.1000" does, while "14.0.4760.1000" or any later major version falls
            // through to the second switch and its "14" resources.
            if (Application.Version.StartsWith("12."))
            {
                // Office 12
                switch (ribbonID)
                {
                    case "Microsoft.Outlook.Mail.Read":
                        // Response.Read below reuses this same mail-read layout.
                        ui = Properties.Resources.customUI_mail_read;
                        break;

                    case "Microsoft.Outlook.Mail.Compose":
                        ui = Properties.Resources.customUI_mail_compose;
                        break;

                    case "Microsoft.Outlook.MeetingRequest.Read":
                        ui = Properties.Resources.customUI_meetingrequest_read;
                        break;

                    case "Microsoft.Outlook.MeetingRequest.Send":
                        // it seems that Outlook 2007 uses the same custom UI definition for composing emails and sendin meetings requests
                        ui = Properties.Resources.customUI_mail_compose;
                        break;

                    case "Microsoft.Outlook.Appointment":
                        ui = Properties.Resources.customUI_appointment;
                        break;

                    case "Microsoft.Outlook.Contact":
                        ui = Properties.Resources.customUI_contact;
                        break;

                    case "Microsoft.Outlook.Journal":
                        ui = Properties.Resources.customUI_journal;
                        break;

                    case "Microsoft.Outlook.Task":
                        ui = Properties.Resources.customUI_task;
                        break;

                    case "Microsoft.Outlook.DistributionList":
                        ui = Properties.Resources.customUI_distributionlist;
                        break;

                    case "Microsoft.Outlook.Report":
                        ui = Properties.Resources.customUI_report;
                        break;

                    // This ribbon ID and the others here with an empty body deliberately get no
                    // custom XML, the same result as the default case.
                    case "Microsoft.Outlook.Resend":
                        break;

                    case "Microsoft.Outlook.Response.Read":
                        ui = Properties.Resources.customUI_mail_read;
                        break;

                    case "Microsoft.Outlook.Response.Compose":
                        ui = Properties.Resources.customUI_mail_compose;
                        break;

                    case "Microsoft.Outlook.Response.CounterPropose":
                        ui = Properties.Resources.customUI_response_counterpropose;
                        break;

                    case "Microsoft.Outlook.RSS":
                        break;

                    case "Microsoft.Outlook.Post.Read":
                        break;

                    case "Microsoft.Outlook.Post.Compose":
                        break;

                    case "Microsoft.Outlook.Post.Resend":
                        break;

                    case "Microsoft.Outlook.Sharing.Read":
                        break;

                    case "Microsoft.Outlook.Sharing.Compose":
                        break;

                    default:
                        ui = String.Empty;
                        break;
                }
                // Returning here keeps version 12 from ever reaching the Explorer case, which
                // exists only in the second switch.
                return ui;
            }

            // Office 14
            switch (ribbonID)
            {
                // Main window ribbon; it has no counterpart in the version 12 branch, so there it
                // falls to the default and gets an empty string.
                case "Microsoft.Outlook.Explorer":
                    ui = Properties.Resources.customUI14;
                    break;

                case "Microsoft.Outlook.Mail.Read":
                    ui = Properties.Resources.customUI_mail_read14;
                    break;

                case "Microsoft.Outlook.Mail.Compose":
                    ui = Properties.Resources.customUI_mail_compose14;
                    break;

                case "Microsoft.Outlook.MeetingRequest.Read":
                    ui = Properties.Resources.customUI_meetingrequest_read14;
                    break;

                // Same sharing of the compose layout as in the version 12 branch, using the "14"
                // resource.
                case "Microsoft.Outlook.MeetingRequest.Send":
                    ui = Properties.Resources.customUI_mail_compose14;
                    break;

                case "Microsoft.Outlook.Appointment":
                    ui = Properties.Resources.customUI_appointment14;
                    break;

                case "Microsoft.Outlook.Contact":
                    ui = Properties.Resources.customUI_contact14;
                    break;

                case "Microsoft.Outlook.Journal":
                    ui = Properties.Resources.customUI_journal14;
                    break;

                case "Microsoft.Outlook.Task":
                    ui = Properties.Resources.customUI_task14;
                    break;

                case "Microsoft.Outlook.DistributionList":
                    ui = Properties.Resources.customUI_distributionlist14;
                    break;

                case "Microsoft.Outlook.Report":
                    ui = Properties.Resources.customUI_report14;
                    break;

                case "Microsoft.Outlook.Resend":
                    break;

                case "Microsoft.Outlook.Response.Read":
                    ui = Properties.Resources.customUI_mail_read14;
                    break;

                case "Microsoft.Outlook.Response.Compose":
                    ui = Properties.Resources.customUI_mail_compose14;
                    break;

                case "Microsoft.Outlook.Response.CounterPropose":
                    ui = Properties.Resources.customUI_response_counterpropose14;
                    break;

                // As above, these ribbon IDs return an empty string.
                case "Microsoft.Outlook.RSS":
                    break;

                case "Microsoft.Outlook.Post.Read":
                    break;

                case "Microsoft.Outlook.Post.Compose":
                    break;

                case "Microsoft.Outlook.Post.Resend":
                    break;

                case "Microsoft.Outlook.Sharing.Read":
                    break;

                case "Microsoft.Outlook.Sharing.Compose":
                    break;

                default:
                    ui = String.Empty;
                    break;
            }
            return ui;
        }

        public bool Addin_Enabled()
        {
            // Starts disabled, so every failure path leaves the add-in off.
            bool enabled = false;
            try
            {
                // If the key is missing, OpenSubKey returns null and the GetValue call throws
                // NullReferenceException, caught below, giving false.
                using (Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\Outlook\AddIns\Outlook12LegacyUIShim.Connect"))
                {
                    // A non-string value such as a DWORD makes the cast throw
                    // InvalidCastException, also caught, so only a string value can enable the
                    // add-in.
                    string addinenabled = (string)RK.GetValue("Enabled");

                    // Any string other than "0" enables: "1" or "yes" gives true, "0" gives false,
                    // and an absent value gives false.
                    if ((addinenabled != null) && (addinenabled != "0"))
                        enabled = true;
                }
            }
            catch
            {
            }

            return enabled;
        }

        public bool Ribbon_GetVisible(IRibbonControl control)
        {
            // Opposite default to Addin_Enabled: controls stay visible unless the registry
            // explicitly says otherwise, so a missing key or value shows them.
            bool showribbon = true;
            try
            {
                using (Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\Outlook\AddIns\Outlook12LegacyUIShim.Connect"))
                {
                    string hideribbon = (string)RK.GetValue("HideRibbon");

                    // Any HideRibbon string other than "0" hides; "1" hides, "0" or an absent
                    // value shows.
                    if ((hideribbon  != null) && (hideribbon != "0"))
                        showribbon = false;
                }
            }
            catch
            {
            }

            return showribbon;
        }

        /// <summary>
        /// Returns the same localized label for every control, ignoring which control asked.
        /// </summary>
        public string Menu_GetLabel(IRibbonControl control)
        {
            return Properties.Resources.Ribbon_Menu;
        }

        public string MenuGroup_GetLabel(IRibbonControl control)
        {
            return Properties.Resources.Ribbon_MenuGroup;
        }

        /// <summary>
        /// Outlook passes the ribbon object here once the custom XML is loaded, if that XML names
        /// this method as its onLoad callback.
        /// </summary>
        public void Ribbon_OnLoad(IRibbonUI ribbon)
        {
            m_Ribbon = ribbon;
        }
   }
}
