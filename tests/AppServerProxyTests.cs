using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using RemoteAppServer;
using Xunit;

public class AppServerProxyTests : IDisposable
{
    readonly int port = FreePort();
    readonly StringWriter log = new StringWriter();
    readonly AppServerProxy proxy = new AppServerProxy();
    ServiceHost host;
    object dataOut, owner;
    string error;

    public AppServerProxyTests()
    {
        Console.SetOut(TextWriter.Synchronized(log));
        host = AppServerService.Host(port);
        proxy.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose() { host.Abort(); }

    static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    int Login(string password = "secret") { return proxy.ProgramLogin(new object[] { "ana", password }, out dataOut, out error); }

    [Fact]
    public void AppliedUpdatesShowInRecordsAndProviderNames()
    {
        int errors, recsOut;
        object parameters = DBNull.Value;
        Login();
        Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("Orders", "7;pen", -1, out errors, ref owner));
        Assert.Equal("{\"7;pen\"}", proxy.AS_GetRecords("Orders", -1, out recsOut, 0, null, ref parameters, ref owner));
        Assert.Equal(1, recsOut);
        Assert.Contains("Orders", ((string)proxy.AS_GetProviderNames()).Split(','));
    }
}
