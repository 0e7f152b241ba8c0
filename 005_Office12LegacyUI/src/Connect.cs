/*
 * Supplies Word's custom ribbon markup as a COM add-in and answers its ribbon callbacks. Office
 * calls OnConnection first, which keeps the Word application and the add-in instance. GetCustomUI
 * then asks the per-user registry whether the add-in is enabled. It picks one of four XML
 * resources by Word's version prefix and by whether an App Paths entry exists for powerpnt.exe.
 * The other public methods have ribbon callback signatures: they read the HideRibbon registry
 * value, return label strings or open a help page. OnDisconnection drops the references taken at
 * connection.
 */
using System;
using System.Runtime.InteropServices;
using Office = Microsoft.Office.Core;
using Extensibility;
using Word = Microsoft.Office.Interop.Word;
using Office12LegacyUI.Properties;
namespace Office12LegacyUI
{
    /// <summary>
    /// Registered for COM under this GUID and ProgId; the same ProgId ends the per-user add-in
    /// subkey path read by Addin_Enabled and Ribbon_GetVisible.
    /// </summary>
    [Guid("9E0B6882-B227-456a-934B-A541865A0E3C"),
    ProgId("Word12LegacyUIShim.Connect")]
    [ComVisible(true)]
    public class Connect : Office.IRibbonExtensibility, IDTExtensibility2
    {
        /// <summary>
        /// Ribbon interface received in Ribbon_OnLoad, the only place it is set.
        /// </summary>
        private Office.IRibbonUI m_Ribbon;
        /// <summary>
        /// Set in OnConnection and cleared in OnDisconnection; GetCustomUI and Word_Help_Ribbon
        /// read its Version string, so they rely on OnConnection having stored a Word application.
        /// </summary>
        private Word.Application Application;
        private Office.COMAddIn Instance;
        /// <summary>
        /// アドインの初期化を行う
        /// </summary>
        private void InitializeAddin()
        {
        }
        private void ShutdownAddin()
        {
        }
        /// <summary>
        /// リボンのXMLを返す
        /// </summary>
        /// <param name="ribbonID">リボンID</param>
        /// <returns>XMLを返す。アドインが無効の場合は空を返す。</returns>
        public string GetCustomUI(string ribbonID)
        {
            string strRetXML = string.Empty;
            // Checked before the ribbon ID, so a disabled add-in supplies no markup for any
            // ribbon.
            if (Addin_Enabled() == false)
            {
                return string.Empty;
            }
            switch (ribbonID)
            {
                case "Microsoft.Word.Document":
                    // The version prefix picks the resource family: "14.0" selects customUI or
                    // customUI_NoPPT, while any other prefix, such as "16.0", selects the
                    // customUI15 pair.
                    if (this.Application.Version.StartsWith("12.") || this.Application.Version.StartsWith("14."))
                    {
                        // A nonempty App Paths value for powerpnt.exe selects the variant that
                        // includes PowerPoint; an empty result selects the _NoPPT variant.
                        strRetXML = (GetAppPath("powerpnt.exe") != "" ? Office12LegacyUI.Properties.Resources.customUI : Office12LegacyUI.Properties.Resources.customUI_NoPPT);
                    }
                    else
                    {
                        strRetXML = (GetAppPath("powerpnt.exe") != "" ? Office12LegacyUI.Properties.Resources.customUI15 : Office12LegacyUI.Properties.Resources.customUI15_NoPPT);
                    }
                    return strRetXML;
                // Any other ribbon ID gets no custom markup.
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// レジストリを見て、アドインが有効か無効か取得する
        /// </summary>
        /// <returns>
        /// true  : 有効
        /// false : 無効
        /// </returns>
        public bool Addin_Enabled()
        {
            // Defaults to disabled and stays false whenever reading the registry fails.
            bool blnEnable = false;
            try
            {
                string strSubKeyName = "Software\\Microsoft\\Office\\Word\\AddIns\\Word12LegacyUIShim.Connect";
                using (Microsoft.Win32.RegistryKey oSubKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strSubKeyName))
                {
                    // If the subkey is missing, OpenSubKey returns null and this call throws; a
                    // non-string Enabled value makes the cast throw. Both cases land in the empty
                    // catch, leaving false.
                    string strKeyValue = (string)oSubKey.GetValue("Enabled");
                    // Any string other than "0" counts as enabled, for example "1" or "yes".
                    if (strKeyValue != null && strKeyValue != "0")
                    {
                        blnEnable = true;
                    }
                }
            }
            catch
            { }
            return blnEnable;
        }
        /// <summary>
        /// レジストリを見て、リボンを表示するか非表示にするか取得する
        /// </summary>
        /// <returns>
        /// true  : 表示する
        /// false : 表示しない
        /// </returns>
        public bool Ribbon_GetVisible(Office.IRibbonControl control)
        {
            // Opposite default to Addin_Enabled: the ribbon stays visible unless HideRibbon holds
            // a string other than "0".
            bool blnVisible = true;
            try
            {
                string strSubKeyName = "Software\\Microsoft\\Office\\Word\\AddIns\\Word12LegacyUIShim.Connect";
                using (Microsoft.Win32.RegistryKey oSubKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strSubKeyName))
                {
                    string strKeyValue = (string)oSubKey.GetValue("HideRibbon");
                    // レジストリキーが取得できない場合も表示する
                    if (strKeyValue != null && strKeyValue != "0")
                    {
                        blnVisible = false;
                    }
                }
            }
            catch
            { }
            return blnVisible;
        }
        #region ボタンに表示するラベルを取得する
        public string Menu_GetLabel(Microsoft.Office.Core.IRibbonControl control)
        {
            // The label text comes from the localized resources and does not depend on the
            // control.
            return Office12LegacyUI.Properties.Resources.Ribbon_Menu;
        }
        public string MenuGroup_GetLabel(Microsoft.Office.Core.IRibbonControl control)
        {
            return Office12LegacyUI.Properties.Resources.Ribbon_MenuGroup;
        }
        #endregion
        #region リボンシステム関係
        /// <summary>
        /// アドインのロード時に呼ばれる
        /// </summary>
        /// <param name="ribbon">リボン</param>
        public void Ribbon_OnLoad(Office.IRibbonUI ribbon)
        {
            // Office passes the ribbon object here when the custom UI loads.
            m_Ribbon = ribbon;
        }
        #endregion
        #region ボタン押下時のクリックイベント
        public void Word_Help_Ribbon(Office.IRibbonControl control) 
        {
            // Process.Start with a web address opens it in the default handler; the version prefix
            // chooses which help page opens.
            if (this.Application.Version.StartsWith("12."))
            {
                System.Diagnostics.Process.Start("http://office.microsoft.com/assistance/asstvid.aspx?assetid=XT100766331041&vwidth=1044&vheight=788&type=flash&CTT=11");
            }
            else 
            {
                System.Diagnostics.Process.Start("http://office.microsoft.com/ja-jp/support/HA101794130.aspx");
            }
        }
        #endregion
        #region 非公開メンバ
        /// <summary>
        /// レジストリを見て、アプリケーションのパスを返す
        /// </summary>
        /// <param name="FileName">アプリケーションのファイル名</param>
        /// <returns>アプリケーションのパス</returns>
        public string GetAppPath(string FileName)
        {
            // レジストリを開く
            Microsoft.Win32.RegistryKey OfficeKey =
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\" + FileName, false);
            // Opens the HKLM App Paths key for the given file name read-only; a missing key means
            // the file is not registered and yields an empty string.
            if (OfficeKey == null)
                return ("");
            // 開いたキーから、Path値を得る
            string officeRoot = (string)OfficeKey.GetValue("Path");
            OfficeKey.Close();
            // A missing Path value also yields an empty string, which GetCustomUI treats as
            // PowerPoint being absent.
            if (officeRoot == null)
                return ("");
            // The result is uppercased; callers in this code only compare it against the empty
            // string.
            return (officeRoot.ToUpper());
        }
        #endregion
        #region IDTExtensibility2 メンバー
        /// <summary>
        /// ロードされるとき呼ばれる
        /// </summary>
        /// <param name="application">アプリケーション</param>
        /// <param name="connectMode">アドインの読み込み状態を示す値</param>
        /// <param name="addInInst">Officeに登録された自身のインスタンス</param>
        /// <param name="custom">custom</param>
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            try
            {
                // The as-casts give null rather than throwing when the objects are of another
                // type.
                this.Application = application as Word.Application;
                this.Instance = addInInst as Office.COMAddIn;
                this.InitializeAddin();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// アンロードされるとき呼ばれる
        /// </summary>
        /// <param name="disconnectMode">アドインのアンロード状態を示す値</param>
        /// <param name="custom">custom</param>
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
            try
            {
                // The shutdown hook runs before the references are cleared.
                this.ShutdownAddin();
                this.Application = null;
                this.Instance = null;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The remaining IDTExtensibility2 members are required by the interface and do nothing.
        /// </summary>
        public void OnAddInsUpdate(ref Array custom)
        {
        }
        public void OnStartupComplete(ref Array custom)
        {
        }
        public void OnBeginShutdown(ref Array custom)
        {
        }
        #endregion
    }
}
