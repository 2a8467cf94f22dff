using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using DruidesService;
using Gallanex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The stand-in service on a free loopback port, started once for all tests, and a settings folder of their own.
static class Service
{
    static readonly Lazy<string> url = new Lazy<string>(() =>
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "gallanex-tests-" + Guid.NewGuid()));
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var server = new DruidesServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "druides-data.json"));
        server.Start(port);
        return server.Url;
    });

    // Points the client at the service, as the environment choice does.
    public static void Use()
    {
        ConnexionInfos.Url = url.Value + "prod/";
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
