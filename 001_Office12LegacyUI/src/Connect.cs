/*
 * A COM add-in for Excel that supplies custom ribbon XML and answers the ribbon's callbacks. The
 * host calls OnConnection, which stores the Excel Application and the add-in instance. The host
 * then calls GetCustomUI, which returns no UI unless the per-user registry flag enables the
 * add-in, and otherwise picks one of two resource layouts depending on whether PowerPoint is
 * registered. The callbacks take their labels from resources and their visibility from the
 * registry, and open help pages in a separate process.
 */
using System;
using System.Windows;

// Office namespaces
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Extensibility;

// Local namespaces
using Office12LegacyUI.Properties;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Office12LegacyUI
{
    /// <summary>
    /// The ProgId matches the registry subkey name that Addin_Enabled and Ribbon_GetVisible read.
    /// </summary>
    [Guid("0381D0A6-D062-4967-9FFC-74B4B039785D"), ProgId("Excel12LegacyUIShim.Connect")]
    [ComVisible(true)]
    public class Connect : IDTExtensibility2, IRibbonExtensibility
    {
        /// <summary>
        /// Set in OnConnection and cleared in OnDisconnection; Excel_Help_Ribbon reads its Version,
        /// so that callback depends on a prior connection.
        /// </summary>
        public Application Application;
        Microsoft.Office.Core.COMAddIn Instance;
        IRibbonUI m_Ribbon = null;

        // Constructor
        public Connect()
        { }

        /// <summary>
        /// The "as" casts leave the fields null if the host passes other types, and every exception
        /// is swallowed so the host's connect call never sees a failure.
        /// </summary>
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            try
            {
                // Persist Excel and the COMAddIn
                this.Application = application as Application;
                this.Instance = addInInst as Microsoft.Office.Core.COMAddIn;

                this.InitializeAddin();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Shutdown runs before the references are dropped, so ShutdownAddin can still use
        /// Application and Instance.
        /// </summary>
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
            try
            {
                this.ShutdownAddin();
                this.Application = null;
                this.Instance = null;
            }
            catch (Exception)
            {
            }
        }

        public void OnAddInsUpdate(ref Array custom)
        { }

        public void OnStartupComplete(ref Array custom)
        { }

        public void OnBeginShutdown(ref Array custom)
        { }


        void InitializeAddin()
        {
        }

        void ShutdownAddin()
        {
        }


        public string GetCustomUI(string ribbonID)
        {
            string customUI = string.Empty;

            // A disabled add-in returns an empty string for every ribbon ID, so no custom UI is
            // loaded.
            if (!Addin_Enabled())
            {
                return string.Empty;
            }

            switch (ribbonID)
            {
                case "Microsoft.Excel.Workbook":
                    // GetAppPath returns "" when PowerPoint has no App Paths entry or no Path
                    // value, and then the layout without PowerPoint items is chosen.
                    customUI = GetAppPath("powerpnt.exe") != ""
                        ? Properties.Resources.customUI
                        : Properties.Resources.customUI_NoPPT;                        
                    return customUI;
                default:
                    return string.Empty;
            }

        }

        public System.Boolean Addin_Enabled()
        {
            bool isEnabled = false;

            try
            {

                // A missing key or a non-string value throws inside the try, so the method returns
                // false.
                using (Microsoft.Win32.RegistryKey addinkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey
                    (@"Software\Microsoft\Office\Excel\AddIns\Excel12LegacyUIShim.Connect"))
                {
                    string strPluginEnabled = (string)addinkey.GetValue(@"Enabled");

                    // Any value other than "0" enables the add-in; for example "1" or "yes"
                    // returns true, and "0" returns false.
                    if (strPluginEnabled != null && (strPluginEnabled != "0"))
                    {
                        isEnabled = true;
                    }
                }
            }
            catch { }

            return isEnabled;
        }        

        public System.Boolean Ribbon_GetVisible(IRibbonControl control)
        {
            // Defaults to visible, so a missing key or value leaves the ribbon shown.
            bool IsVisible = true;
            try
            {

                using (Microsoft.Win32.RegistryKey addinkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey
                    (@"Software\Microsoft\Office\Excel\AddIns\Excel12LegacyUIShim.Connect"))
                {
                    string strHideRibbon = (string)addinkey.GetValue(@"HideRibbon");

                    // HideRibbon works like the Enabled flag: any value but "0" hides the control.
                    if (strHideRibbon != null && (strHideRibbon != "0"))
                    {
                        IsVisible = false;
                    }
                }
            }
            catch { }
            return IsVisible;
        }     

             

        public System.String Menu_GetLabel(IRibbonControl control)
        {
            return Properties.Resources.Ribbon_Menu;
        }

   

        public System.String MenuGroup_GetLabel(IRibbonControl control)
        {
            return Properties.Resources.Ribbon_MenuGroup;
        }

        public void Ribbon_OnLoad(IRibbonUI ribbon)
        {
            // Keeps the IRibbonUI the host passes in when the custom UI loads.
            m_Ribbon = ribbon;
            return;
        }

        public void Excel_Help_OfficeOnline(IRibbonControl control)
        {
            Process.Start("http://office.microsoft.com");
        }

        public void Excel_Help_Ribbon(IRibbonControl control)
        {
            // Version strings beginning with "12." select the first help page, and all others
            // select the second.
            if (Application.Version.StartsWith("12."))
            {
                Process.Start("http://office.microsoft.com/assistance/asstvid.aspx?assetid=XT101493291041&vwidth=1044&vheight=788&type=flash&CTT=11");
            }
            else
            {
                Process.Start("http://office.microsoft.com/ja-jp/support/HA101794130.aspx");
            }

        }


        public void Excel_Help_About(IRibbonControl control)
        {
        }

        public string GetAppPath(string FileName)
        {
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey
                (@"Software\Microsoft\Windows\CurrentVersion\App Paths\" + FileName, false);

            if (key == null)
            {
                return "";
            }
            // A missing Path value returns "", and a present one is uppercased; for example, a
            // stored path of "c:\office\" comes back as "C:\OFFICE\".
            string res = (string)key.GetValue("Path");
            key.Close();

            if (res == null)
            {
                return "";
            }

            return res.ToUpper();
        }

    }
}
