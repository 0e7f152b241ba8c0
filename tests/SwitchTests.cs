/*
 * Checks that the settings form and the add-ins agree on the registry. It seeds each add-in key
 * with the opposite of the wanted values and confirms that the form shows them. It then sets the
 * boxes to the wanted values and applies them, and checks that both the connected add-ins and a
 * new form read the new values.
 */
using System.Windows.Forms;
using Office12LegacyUISwitch;
using Xunit;

namespace Office12LegacyUI.Tests
{
    public class SwitchTests
    {
        static CheckBox Box(Form form, string name)
        {
            // The search includes child controls, since the boxes sit inside the form's layout
            // panel.
            return (CheckBox)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void ApplyWritesWhatTheAddinsReadAndTheNextFormShowsIt()
        {
            bool[] enabled = { true, false, true, false }, hideRibbon = { false, true, true, false };
            for (int i = 0; i < AddinTests.Apps.Length; i++)
                AddinTests.SetAddin(AddinTests.Apps[i], enabled[i] ? "0" : "1", hideRibbon[i] ? null : "1");
            // Word's Enabled becomes a DWORD, so its box starts unchecked even though the seed was
            // "1"; this is why the first check excludes Word.
            AddinTests.SetAddin("Word", 1, "1"); // a DWORD reads as off, as in the add-in
            using (var form = new SwitchForm())
            {
                for (int i = 0; i < AddinTests.Apps.Length; i++)
                {
                    Assert.Equal(!enabled[i] && AddinTests.Apps[i] != "Word", Box(form, AddinTests.Apps[i] + "Enabled").Checked);
                    Assert.Equal(!hideRibbon[i], Box(form, AddinTests.Apps[i] + "HideRibbon").Checked);
                    Box(form, AddinTests.Apps[i] + "Enabled").Checked = enabled[i];
                    Box(form, AddinTests.Apps[i] + "HideRibbon").Checked = hideRibbon[i];
                }
                form.Apply();
            }
            using (var form = new SwitchForm())
            {
                for (int i = 0; i < AddinTests.Apps.Length; i++)
                {
                    dynamic addin = AddinTests.Addin(AddinTests.Apps[i], "14.0");
                    Assert.Equal(enabled[i], addin.Addin_Enabled());
                    Assert.Equal(!hideRibbon[i], addin.Ribbon_GetVisible(null));
                    Assert.Equal(enabled[i], Box(form, AddinTests.Apps[i] + "Enabled").Checked);
                    Assert.Equal(hideRibbon[i], Box(form, AddinTests.Apps[i] + "HideRibbon").Checked);
                }
            }
        }
    }
}
