namespace Office12LegacyUI
{
    using System;
    using System.Runtime.InteropServices;
    using Extensibility;
    using Microsoft.Office.Core;
    using Microsoft.Win32;

    /// <summary>
    /// COM-visible add-in class that PowerPoint loads through the extensibility connection
    /// interface and also asks for ribbon markup; its public methods taking IRibbonControl or
    /// IRibbonUI serve as ribbon callbacks.
    /// </summary>
    [ComVisible(true), Guid("0364AB28-8150-4fe8-87E2-8E3B73B2B1A1"), ProgId("PowerPoint12LegacyUIShim.Connect")]
    public class Connect : IDTExtensibility2, IRibbonExtensibility
    {
        /// <summary>
        /// Host application object stored in OnConnection and cleared in OnDisconnection;
        /// GetCustomUI and PowerPoint_Help_Ribbon read its Version, so they depend on OnConnection
        /// having stored a PowerPoint application.
        /// </summary>
        public Microsoft.Office.Interop.PowerPoint.Application Application;
        private COMAddIn Instance;
        private IRibbonUI m_Ribbon;

        public Connect()
        {
        }

        #region IDTExtensibility2 Members

        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            try
            {
                // The as casts leave the fields null instead of throwing when the objects have
                // another type, and any exception in this block is swallowed, so OnConnection
                // never reports a failure to the host.
                this.Application = application as Microsoft.Office.Interop.PowerPoint.Application;
                this.Instance = addInInst as COMAddIn;
                this.InitializeAddin();
            }
            catch (Exception)
            {
            }
        }

        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
            try
            {
                // Shutdown runs before the references are dropped, so it can still reach
                // Application and Instance.
                this.ShutdownAddin();

                this.Application = null;
                this.Instance = null;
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

        #endregion

        #region IRibbonExtensibility Members

        // Returns the XML for the application's custom UI.
        public string GetCustomUI(string ribbonID)
        {
            string result = string.Empty;

            // When the registry switch is off or unreadable, empty markup is returned and no
            // custom ribbon is added.
            if (!this.Addin_Enabled())
                return string.Empty;

            switch (ribbonID)
            {
                case "Microsoft.PowerPoint.Presentation":

                    // The version prefix picks the markup: "12.0" gives customUI, while any other
                    // version such as "14.0" gives customUI14. Any other ribbonID falls through
                    // the switch and returns the empty initial result.
                    if (Application.Version.StartsWith("12."))
                        result = Office12LegacyUI.Properties.Resources.customUI;
                    else
                        result = Office12LegacyUI.Properties.Resources.customUI14;

                    break;
            }

            return result;
        }

        #endregion

        #region Ribbon callbacks

        /// <summary>
        /// Used to check if the add-in is to be enabled or not.
        /// To disable the add-in, change the registry value "Enabled" to "0" (zero).
        /// </summary>
        public bool Addin_Enabled()
        {
            // Defaults to disabled: if the key is missing, OpenSubKey returns null and
            // reg.GetValue throws, which the catch absorbs, leaving false.
            bool result = false;
            try
            {
                using (RegistryKey reg = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\PowerPoint\AddIns\PowerPoint12LegacyUIShim.Connect"))
                {
                    // The value must be a string; a non-string such as a DWORD makes the cast
                    // throw, which also yields false. Only a present value other than "0" enables,
                    // e.g. "1" or "yes".
                    string str = (string)reg.GetValue("Enabled");
                    if (str != null && str != "0")
                        result = true;
                }
            }
            catch
            {
            }

            return result;
        }

        public bool Ribbon_GetVisible(IRibbonControl control)
        {
            // Opposite default from Addin_Enabled: the ribbon stays visible unless HideRibbon
            // exists as a string other than "0", and a missing key or non-string value leaves
            // true.
            bool result = true;
            try
            {
                using (RegistryKey reg = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\PowerPoint\AddIns\PowerPoint12LegacyUIShim.Connect"))
                {
                    string str = (string)reg.GetValue("HideRibbon");
                    if (str != null && str != "0")
                        result = false;
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Labels come from the generated resources class, so the displayed text follows the
        /// resource culture.
        /// </summary>
        public string Menu_GetLabel(IRibbonControl control)
        {
            return Properties.Resources.Ribbon_Menu;
        }

        public string MenuGroup_GetLabel(IRibbonControl control)
        {
            return Properties.Resources.Ribbon_MenuGroup;
        }

        public void Ribbon_OnLoad(IRibbonUI ribbon)
        {
            // Keeps the ribbon interface handed over when the custom UI loads.
            this.m_Ribbon = ribbon;
        }

        public void PowerPoint_Help_OfficeOnline(IRibbonControl control)
        {
            System.Diagnostics.Process.Start("http://office.microsoft.com");
        }

        public void PowerPoint_Help_Ribbon(IRibbonControl control)
        {
            // Same version test as GetCustomUI: PowerPoint 12 opens one help page and every other
            // version opens the other, each passed to Process.Start to open.
            if (Application.Version.StartsWith("12."))
                System.Diagnostics.Process.Start("http://office.microsoft.com/assistance/asstvid.aspx?assetid=XT101493271041&vwidth=1044&vheight=788&type=flash&CTT=11");
            else
                System.Diagnostics.Process.Start("http://office.microsoft.com/ja-jp/support/HA101794130.aspx");
        }
        #endregion
    }
}
