using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using DruidesService;
using Gallanex;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The stand-in service on a free loopback port, started once for all tests, and settings folders of their own.
static class Service
{
    static readonly Lazy<string> url = new Lazy<string>(() =>
    {
        string home = Path.Combine(Path.GetTempPath(), "gallanex-tests-" + Guid.NewGuid());
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
        var server = new DruidesServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "druides-data.json"));
        server.Start(FreePort());
        // The addresses the client reads from its app.config, pointed at this service.
        Tools.CorrespondancesUrl = server.Url + "api/correspondances/true";
        Quatevia.ePMSI.ePmsiInfo.GetInfoPMSI.Url = server.Url + "epmsi/infos";
        return server.Url;
    });

    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    // Points the client at the service, as the environment choice does.
    public static void Use()
    {
        ConnexionInfos.Url = url.Value + "prod/";
    }

    static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();
    static readonly Lazy<Thread> uiThread = new Lazy<Thread>(() =>
    {
        var thread = new Thread(() =>
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            foreach (Action action in uiWork.GetConsumingEnumerable())
                action();
        }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return thread;
    });

    // Runs the action on the one thread that holds every window of the tests (Windows Forms wants one).
    public static void OnUi(Action action)
    {
        _ = uiThread.Value;
        ExceptionDispatchInfo error = null;
        using (var done = new ManualResetEventSlim())
        {
            uiWork.Add(() =>
            {
                try { action(); }
                catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex); }
                finally { done.Set(); }
            });
            done.Wait();
        }
        error?.Throw();
    }

    // Pumps the window messages until the condition holds (at most 30 s).
    public static void Until(Func<bool> condition)
    {
        for (var sw = Stopwatch.StartNew(); !condition() && sw.Elapsed.TotalSeconds < 30;)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    // Runs the action, closing each message box it opens; returns their captions.
    public static List<string> Boxes(Action action)
    {
        var captions = new List<string>();
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                captions.Add(box.Text);
                box.Close();
            }
        };
        timer.Start();
        try
        {
            action();
        }
        finally
        {
            timer.Stop();
        }
        return captions;
    }

    // The state a good sign-in leaves: the identifier and the RSA-encrypted password in the settings.
    public static void SignedIn(string pwd = "demo2024")
    {
        Use();
        Gallanex.Properties.Settings.Default.userID = "demo";
        Gallanex.Properties.Settings.Default.pwd = Quatevia.Security.Cryptography.SecurityUtilsQuatevia.EncryptString_RSA(pwd);
    }

    public static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    public static void Call(object o, string name)
    {
        o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { o, EventArgs.Empty });
    }
}
