/*
 * Tests the four add-ins by loading each one's Connect class through an extern alias, connecting
 * it to a stub Application of a chosen version, and comparing what it returns with strings from
 * its own resources. SetAddin and SetAppPath rewrite the per-user add-in key and the App Paths
 * entry. Several tests change these keys after connecting and expect the add-in to see the change
 * on its next call. Addin returns dynamic so that tests can call the add-in's public callbacks by
 * name. Test parallelization is turned off because every test shares these registry keys.
 */
extern alias Excel;
extern alias Outlook;
extern alias PowerPoint;
extern alias Word;
using System;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Office12LegacyUI.Tests
{
    // The README's test command points HOME and MONO_REGISTRY_PATH at bin/home, so the keys written
    // here are the test run's own.
    public class AddinTests
    {
        /// <summary>
        /// This order matches RibbonIds by index; SwitchTests also uses it to walk the form's rows.
        /// </summary>
        internal static readonly string[] Apps = { "Excel", "Outlook", "PowerPoint", "Word" };

        /// <summary>
        /// Entry i is a ribbon id of Apps[i]'s application, and DisabledAddinsGiveNoMarkup pairs
        /// the two arrays by index.
        /// </summary>
        static readonly string[] RibbonIds =
            { "Microsoft.Excel.Workbook", "Microsoft.Outlook.Mail.Read", "Microsoft.PowerPoint.Presentation", "Microsoft.Word.Document" };

        /// <summary>
        /// The key tree is deleted first, with no error if it is absent, so values left by an
        /// earlier test never survive. A null argument leaves that value absent, and an int such as
        /// 1 is stored as a DWORD rather than a string.
        /// </summary>
        internal static void SetAddin(string app, object enabled, object hideRibbon)
        {
            string key = @"Software\Microsoft\Office\" + app + @"\AddIns\" + app + "12LegacyUIShim.Connect";
            Registry.CurrentUser.DeleteSubKeyTree(key, false);
            using (RegistryKey addin = Registry.CurrentUser.CreateSubKey(key))
            {
                if (enabled != null) addin.SetValue("Enabled", enabled);
                if (hideRibbon != null) addin.SetValue("HideRibbon", hideRibbon);
            }
        }

        /// <summary>
        /// A null path leaves the entry deleted, so the program has no App Paths entry at all.
        /// </summary>
        internal static void SetAppPath(string exe, string path)
        {
            string key = @"Software\Microsoft\Windows\CurrentVersion\App Paths\" + exe;
            Registry.LocalMachine.DeleteSubKeyTree(key, false);
            if (path != null)
                using (RegistryKey app = Registry.LocalMachine.CreateSubKey(key))
                    app.SetValue("Path", path);
        }

        // Connects the add-in of app as its host does, with an Application of the version given.
        internal static dynamic Addin(string app, string version)
        {
            IDTExtensibility2 addin;
            object application;
            // The aliases separate four assemblies that each define Office12LegacyUI.Connect; any
            // name other than the first three gets Word.
            switch (app)
            {
                case "Excel": addin = new Excel::Office12LegacyUI.Connect(); application = new Microsoft.Office.Interop.Excel.Application(version); break;
                case "Outlook": addin = new Outlook::Office12LegacyUI.Connect(); application = new Microsoft.Office.Interop.Outlook.Application(version); break;
                case "PowerPoint": addin = new PowerPoint::Office12LegacyUI.Connect(); application = new Microsoft.Office.Interop.PowerPoint.Application(version); break;
                default: addin = new Word::Office12LegacyUI.Connect(); application = new Microsoft.Office.Interop.Word.Application(version); break;
            }
            Array custom = new object[0];
            // Only OnConnection runs, which is enough for GetCustomUI and the callbacks tested
            // here.
            addin.OnConnection(application, ext_ConnectMode.ext_cm_Startup, new COMAddIn(), ref custom);
            return addin;
        }

        static ResourceManager Resources(object addin)
        {
            // The expected strings come from the add-in's own assembly, so each test compares
            // against whatever markup that add-in ships.
            return new ResourceManager("Office12LegacyUI.Properties.Resources", addin.GetType().Assembly);
        }

        static string Resource(object addin, string name)
        {
            string value = Resources(addin).GetString(name);
            // A missing or empty resource fails here, so it cannot match the "" that an add-in
            // returns when it gives no markup.
            Assert.False(string.IsNullOrEmpty(value), name);
            return value;
        }

        [Fact]
        public void ExcelGivesFullMarkupOnlyWithPowerPointInstalled()
        {
            SetAddin("Excel", "1", null);
            dynamic excel = Addin("Excel", "12.0");
            // This is set after connecting, so the next call must read App Paths afresh to choose
            // between the two markups.
            SetAppPath("powerpnt.exe", @"C:\Program Files\Microsoft Office\Office12\");
            Assert.Equal(Resource(excel, "customUI"), excel.GetCustomUI("Microsoft.Excel.Workbook"));
            SetAppPath("powerpnt.exe", null);
            Assert.Equal(Resource(excel, "customUI_NoPPT"), excel.GetCustomUI("Microsoft.Excel.Workbook"));
            // A ribbon id of another application gives the empty string, not null.
            Assert.Equal("", excel.GetCustomUI("Microsoft.Word.Document"));
        }

        [Fact]
        public void OutlookGivesTheMarkupOfEachWindowForItsVersion()
        {
            // ribbon id, then the window's markup (version 12 name; later versions add "14").
            string[][] windows =
            {
                new[] { "Mail.Read", "_mail_read" }, new[] { "Mail.Compose", "_mail_compose" },
                new[] { "MeetingRequest.Read", "_meetingrequest_read" }, new[] { "MeetingRequest.Send", "_mail_compose" },
                new[] { "Appointment", "_appointment" }, new[] { "Contact", "_contact" }, new[] { "Journal", "_journal" },
                new[] { "Task", "_task" }, new[] { "DistributionList", "_distributionlist" }, new[] { "Report", "_report" },
                new[] { "Response.Read", "_mail_read" }, new[] { "Response.Compose", "_mail_compose" },
                new[] { "Response.CounterPropose", "_response_counterpropose" },
                new[] { "Resend", null }, new[] { "RSS", null }, new[] { "Post.Read", null }, new[] { "Post.Compose", null },
                new[] { "Post.Resend", null }, new[] { "Sharing.Read", null }, new[] { "Sharing.Compose", null },
            };
            SetAddin("Outlook", "1", null);
            dynamic outlook12 = Addin("Outlook", "12.0"), outlook14 = Addin("Outlook", "14.0");
            foreach (string[] window in windows)
            {
                string id = "Microsoft.Outlook." + window[0];
                // A null entry means no markup in either version; for example, "Mail.Read" expects
                // customUI_mail_read at 12.0 and customUI_mail_read14 at 14.0.
                Assert.Equal(window[1] == null ? "" : Resource(outlook12, "customUI" + window[1]), outlook12.GetCustomUI(id));
                Assert.Equal(window[1] == null ? "" : Resource(outlook14, "customUI" + window[1] + "14"), outlook14.GetCustomUI(id));
            }
            // Only the main window differs this way: version 12 has no markup for it, while 14
            // uses customUI14.
            Assert.Equal("", outlook12.GetCustomUI("Microsoft.Outlook.Explorer"));
            Assert.Equal(Resource(outlook14, "customUI14"), outlook14.GetCustomUI("Microsoft.Outlook.Explorer"));
        }

        [Fact]
        public void PowerPointGivesVersion12OrLaterMarkup()
        {
            SetAddin("PowerPoint", "1", null);
            dynamic powerPoint = Addin("PowerPoint", "12.0");
            Assert.Equal(Resource(powerPoint, "customUI"), powerPoint.GetCustomUI("Microsoft.PowerPoint.Presentation"));
            // Version 15.0 expects the same customUI14 markup as 14.0.
            powerPoint = Addin("PowerPoint", "15.0");
            Assert.Equal(Resource(powerPoint, "customUI14"), powerPoint.GetCustomUI("Microsoft.PowerPoint.Presentation"));
            Assert.Equal("", powerPoint.GetCustomUI("Microsoft.Excel.Workbook"));
        }

        [Fact]
        public void WordGivesMarkupByVersionAndPowerPoint()
        {
            SetAddin("Word", "1", null);
            dynamic word12 = Addin("Word", "12.0"), word14 = Addin("Word", "14.0"), word15 = Addin("Word", "15.0");
            // With PowerPoint present, 14.0 expects plain customUI and 15.0 expects customUI15;
            // without it, each expects its _NoPPT form.
            SetAppPath("powerpnt.exe", @"C:\Program Files\Microsoft Office\Office14\");
            Assert.Equal(Resource(word14, "customUI"), word14.GetCustomUI("Microsoft.Word.Document"));
            Assert.Equal(Resource(word15, "customUI15"), word15.GetCustomUI("Microsoft.Word.Document"));
            SetAppPath("powerpnt.exe", null);
            Assert.Equal(Resource(word12, "customUI_NoPPT"), word12.GetCustomUI("Microsoft.Word.Document"));
            Assert.Equal(Resource(word15, "customUI15_NoPPT"), word15.GetCustomUI("Microsoft.Word.Document"));
            Assert.Equal("", word15.GetCustomUI("Microsoft.Outlook.Mail.Read"));
        }

        [Fact]
        public void DisabledAddinsGiveNoMarkup()
        {
            for (int i = 0; i < Apps.Length; i++)
            {
                // The add-in connects before any key exists, and each setting is written
                // afterwards.
                dynamic addin = Addin(Apps[i], "12.0");
                // no key, no value, "0", and a DWORD in place of the string
                foreach (object enabled in new object[] { null, "0", 1 })
                {
                    // The cases are: no Enabled value, the string "0", and the int 1 stored as a
                    // DWORD.
                    SetAddin(Apps[i], enabled, null);
                    Assert.Equal("", addin.GetCustomUI(RibbonIds[i]));
                }
                // This deletes the application's whole Office key, so the add-in key is gone too.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Office\" + Apps[i], false);
                Assert.Equal("", addin.GetCustomUI(RibbonIds[i]));
                Assert.False(addin.Addin_Enabled());
            }
        }

        [Fact]
        public void HideRibbonHidesTheBuiltInTabs()
        {
            foreach (string app in Apps)
            {
                dynamic addin = Addin(app, "14.0");
                SetAddin(app, "1", "1");
                // A string "1" hides the built-in tabs, while "0", a DWORD 1 or no key at all
                // leaves them visible; null is passed in place of a control.
                Assert.False(addin.Ribbon_GetVisible(null));
                SetAddin(app, "1", "0");
                Assert.True(addin.Ribbon_GetVisible(null));
                SetAddin(app, "1", 1);
                Assert.True(addin.Ribbon_GetVisible(null));
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Office\" + app, false);
                Assert.True(addin.Ribbon_GetVisible(null));
            }
        }

        [Fact]
        public void TabAndGroupAreLabelled()
        {
            foreach (string app in Apps)
            {
                dynamic addin = Addin(app, "12.0");
                // Each label must equal its resource string, which Resource also checks is not
                // empty.
                Assert.Equal(Resource(addin, "Ribbon_Menu"), addin.Menu_GetLabel(null));
                Assert.Equal(Resource(addin, "Ribbon_MenuGroup"), addin.MenuGroup_GetLabel(null));
            }
        }

        [Fact]
        public void HelpButtonsReachTheBrowser()
        {
            // Mono may fail to start a browser for a URL; any other exception means the add-in broke.
            foreach (string app in new[] { "Excel", "PowerPoint", "Word" })
                foreach (string version in new[] { "12.0", "14.0" })
                {
                    dynamic addin = Addin(app, version);
                    // Help callbacks are found by name prefix, such as "Word_Help_"; Outlook is
                    // not in the list of applications checked.
                    foreach (var help in addin.GetType().GetMethods())
                        if (help.Name.StartsWith(app + "_Help_"))
                        {
                            Exception error = Record.Exception(() => help.Invoke(addin, new object[] { null }));
                            // Invoke wraps whatever the callback throws in a
                            // TargetInvocationException, so the test checks its InnerException,
                            // and Record.Exception gives null when nothing was thrown.
                            Assert.True(error == null || error.InnerException is Win32Exception, help.Name + ": " + error);
                        }
                }
        }

        [Fact]
        public void EveryCallbackInTheMarkupIsAPublicMethodOfConnect()
        {
            foreach (string app in Apps)
            {
                object addin = Addin(app, "12.0");
                // These arguments load the neutral resources, creating the set if needed and
                // falling back to parent cultures.
                ResourceSet resources = Resources(addin).GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, true);
                foreach (System.Collections.DictionaryEntry entry in resources)
                {
                    // Only entries whose names start with customUI hold ribbon markup.
                    if (!((string)entry.Key).StartsWith("customUI")) continue;
                    // DescendantsAndSelf includes the root, so the root's onLoad is checked as
                    // well.
                    foreach (XAttribute callback in XElement.Parse((string)entry.Value).DescendantsAndSelf().Attributes())
                    {
                        Type returns;
                        switch (callback.Name.LocalName)
                        {
                            case "onLoad": returns = typeof(void); break;
                            case "onAction": returns = typeof(void); break;
                            case "getLabel": returns = typeof(string); break;
                            case "getVisible": returns = typeof(bool); break;
                            default: continue;
                        }
                        // Asking for this exact parameter type rejects a method of the right name
                        // that takes anything else.
                        Type argument = callback.Name.LocalName == "onLoad" ? typeof(IRibbonUI) : typeof(IRibbonControl);
                        var method = addin.GetType().GetMethod(callback.Value, new[] { argument });
                        // A failure message names the application, the resource and the attribute.
                        Assert.True(method != null && method.IsPublic && method.ReturnType == returns, app + " " + entry.Key + ": " + callback);
                    }
                }
            }
        }
    }
}
