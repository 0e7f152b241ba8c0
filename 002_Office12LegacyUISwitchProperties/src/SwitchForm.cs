/*
 * Builds a settings window with one row for each of Excel, Outlook, PowerPoint and Word, where
 * each row has a picture of the installed version and two check boxes. The check boxes are tied to
 * per-user registry values under the key for that application's add-in. The constructor fills the
 * boxes through ReadSetting and picks the pictures through VersionPicture. The Apply button writes
 * every box back and then shows a message. Applications and Programs are parallel arrays: index i
 * names the same application in both, and the same row's boxes in enabled and hideRibbon, so their
 * order must stay matched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Office12LegacyUISwitch.Properties;

namespace Office12LegacyUISwitch
{
    // One row for each application: the picture of its installed version, and check boxes for the
    // registry values that its add-in reads.
    public class SwitchForm : Form
    {
        /// <summary>
        /// Each name also builds the add-in's registry key, the check box names and the resource
        /// name of the version picture.
        /// </summary>
        static readonly string[] Applications = { "Excel", "Outlook", "PowerPoint", "Word" };
        static readonly string[] Programs = { "excel.exe", "outlook.exe", "powerpnt.exe", "winword.exe" };
        readonly CheckBox[] enabled = new CheckBox[Applications.Length];
        readonly CheckBox[] hideRibbon = new CheckBox[Applications.Length];

        public SwitchForm()
        {
            Text = Resources.ApplicationName;
            Icon = Resources.AppIcon;
            AutoSize = true;
            var layout = new TableLayoutPanel { ColumnCount = 4, AutoSize = true, Dock = DockStyle.Fill };
            var banner = new PictureBox { Image = Resources.LegacyUI, SizeMode = PictureBoxSizeMode.AutoSize };
            layout.Controls.Add(banner, 0, 0);
            layout.SetColumnSpan(banner, 4);
            for (int i = 0; i < Applications.Length; i++)
            {
                // Rows start at 1 because row 0 holds the banner that spans all four columns.
                layout.Controls.Add(new PictureBox { Image = VersionPicture(i), SizeMode = PictureBoxSizeMode.AutoSize }, 0, i + 1);
                layout.Controls.Add(new Label { Text = Applications[i], AutoSize = true, Anchor = AnchorStyles.Left }, 1, i + 1);
                // Each box is named after its application and value, such as "ExcelEnabled", so it
                // can be found by name.
                enabled[i] = new CheckBox { Name = Applications[i] + "Enabled", Text = "Legacy menu", AutoSize = true, Anchor = AnchorStyles.Left, Checked = ReadSetting(Applications[i], "Enabled") };
                hideRibbon[i] = new CheckBox { Name = Applications[i] + "HideRibbon", Text = "Hide ribbon", AutoSize = true, Anchor = AnchorStyles.Left, Checked = ReadSetting(Applications[i], "HideRibbon") };
                layout.Controls.Add(enabled[i], 2, i + 1);
                layout.Controls.Add(hideRibbon[i], 3, i + 1);
            }
            var apply = new Button { Text = "Apply", AutoSize = true };
            apply.Click += (sender, e) =>
            {
                Apply();
                MessageBox.Show(Resources.PostApply, Resources.ApplicationName);
            };
            // The button goes in the last column, in the row after the last application.
            layout.Controls.Add(apply, 3, Applications.Length + 1);
            Controls.Add(layout);
        }

        // Writes both values of every application as the strings "1" or "0", as the add-ins read them.
        public void Apply()
        {
            for (int i = 0; i < Applications.Length; i++)
            {
                // CreateSubKey opens the key or creates it, so Apply also works when an add-in has
                // never had settings.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AddinKey(Applications[i])))
                {
                    key.SetValue("Enabled", enabled[i].Checked ? "1" : "0");
                    key.SetValue("HideRibbon", hideRibbon[i].Checked ? "1" : "0");
                }
            }
        }

        static string AddinKey(string application)
        {
            // For example, "Word" gives
            // Software\Microsoft\Office\Word\AddIns\Word12LegacyUIShim.Connect.
            return @"Software\Microsoft\Office\" + application + @"\AddIns\" + application + "12LegacyUIShim.Connect";
        }

        // As the add-ins read it: a string other than "0" is on; no key, no value or a DWORD is off.
        static bool ReadSetting(string application, string name)
        {
            try
            {
                // OpenSubKey gives null for a missing key, so GetValue throws, and a DWORD value
                // makes the string cast throw; the catch turns both into false, and a missing
                // value gives null and so false.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(AddinKey(application)))
                {
                    string value = (string)key.GetValue(name);
                    return value != null && value != "0";
                }
            }
            catch
            {
                return false;
            }
        }

        // The installed version from the Path of the program's App Paths entry: OFFICE14 is 2010,
        // OFFICE15 is 2013, anything else 2007.
        static Bitmap VersionPicture(int i)
        {
            // An empty path, left when the key or its Path value is missing, matches neither test
            // below and so falls to 2007.
            string path = "";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\" + Programs[i]))
            {
                if (key != null)
                    path = ((key.GetValue("Path") as string) ?? "").ToUpper();
            }
            // ToUpper lets any casing match; for example, "C:\Program Files\Microsoft
            // Office\Office14\" becomes "...OFFICE14\", giving "2010" and the resource
            // "Excel2010".
            string version = path.Contains("OFFICE14") ? "2010" : path.Contains("OFFICE15") ? "2013" : "2007";
            // GetObject gives null when no resource has that name, which leaves the row's picture
            // empty.
            return (Bitmap)Resources.ResourceManager.GetObject(Applications[i] + version, Resources.Culture);
        }
    }
}
