// Stand-in for Office as the host of one add-in: it loads the add-in as Office would and prints
// what Office would show. Usage: OfficeStubs.exe <add-in.dll> <version> <ribbon id> [control id...]
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Extensibility;
using Microsoft.Office.Core;

namespace OfficeStubs
{
    class RibbonUI : IRibbonUI
    {
    }

    class RibbonControl : IRibbonControl
    {
    }

    static class Host
    {
        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: OfficeStubs.exe <add-in.dll> <version> <ribbon id> [control id...]");
                return 2;
            }
            Type type = Assembly.LoadFrom(args[0]).GetTypes()
                .First(t => t.GetCustomAttribute<ProgIdAttribute>() != null);
            Console.WriteLine("Add-in: " + type.GetCustomAttribute<ProgIdAttribute>().Value);
            object addin = Activator.CreateInstance(type);
            var extensibility = (IDTExtensibility2)addin;
            Array custom = new object[0];

            // Office also calls OnAddInsUpdate between OnConnection and OnStartupComplete, but
            // this host never calls it.
            extensibility.OnConnection(CreateApplication(args[2], args[1]), ext_ConnectMode.ext_cm_Startup, new COMAddIn(), ref custom);
            extensibility.OnStartupComplete(ref custom);

            string markup = ((IRibbonExtensibility)addin).GetCustomUI(args[2]);
            if (string.IsNullOrEmpty(markup))
            {
                Console.WriteLine("GetCustomUI(" + args[2] + "): no custom UI");
            }
            else
            {
                Console.WriteLine("GetCustomUI(" + args[2] + "):");
                Console.WriteLine(markup);
                XElement root = XElement.Parse(markup);
                // The object passed to onLoad has none of the members of Office's IRibbonUI, such
                // as Invalidate.
                Call(addin, (string)root.Attribute("onLoad"), new RibbonUI(), "onLoad");
                foreach (XElement control in root.Descendants())
                {
                    foreach (string callback in new[] { "getLabel", "getVisible" })
                    {
                        if (control.Attribute(callback) != null)
                        {
                            // Each get callback runs once, in document order; Office calls them
                            // again whenever a control is invalidated.
                            object result = Call(addin, (string)control.Attribute(callback), new RibbonControl(), callback);
                            Console.WriteLine("  " + Id(control) + " " + callback + ": " + result);
                        }
                    }
                }
                foreach (string id in args.Skip(3))
                {
                    XElement control = root.Descendants().FirstOrDefault(e => Id(e) == id);
                    if (control == null || control.Attribute("onAction") == null)
                        Console.WriteLine("  " + id + ": no such control with onAction");
                    else
                    {
                        Console.WriteLine("  " + id + " onAction: " + (string)control.Attribute("onAction"));
                        Call(addin, (string)control.Attribute("onAction"), new RibbonControl(), "onAction");
                    }
                }
            }

            extensibility.OnBeginShutdown(ref custom);
            extensibility.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            Console.WriteLine("Disconnected");
            return 0;
        }

        // The application object that Office hands the add-in, chosen by the ribbon id's application.
        static object CreateApplication(string ribbonId, string version)
        {
            switch (ribbonId.Split('.')[1])
            {
                case "Excel": return new Microsoft.Office.Interop.Excel.Application(version);
                case "Outlook": return new Microsoft.Office.Interop.Outlook.Application(version);
                case "PowerPoint": return new Microsoft.Office.Interop.PowerPoint.Application(version);
                default: return new Microsoft.Office.Interop.Word.Application(version);
            }
        }

        static string Id(XElement control)
        {
            return (string)control.Attribute("id") ?? (string)control.Attribute("idMso");
        }

        // Calls a callback by name, as Office does; an exception from it is reported and the run goes on.
        static object Call(object addin, string name, object argument, string callback)
        {
            try
            {
                MethodInfo method = addin.GetType().GetMethod(name);
                if (method == null)
                    throw new MissingMethodException(addin.GetType().FullName, name);
                return method.Invoke(addin, new[] { argument });
            }
            catch (Exception e)
            {
                Exception error = e is TargetInvocationException ? e.InnerException : e;
                Console.WriteLine("  " + callback + " " + name + " failed: " + error.GetType().FullName + ": " + error.Message);
                return null;
            }
        }
    }
}
