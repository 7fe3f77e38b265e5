/*
 * Runs AppServerProxy against the stub AppServerService, hosted in-process on a free loopback
 * port. xUnit builds one instance per test, so each test gets its own host, proxy and console
 * capture, and Dispose runs after it. The stub prints one line per call it serves, so tests check
 * both return values and the logged text of what the proxy sent. Restart reopens the host on the
 * same port, which drops the proxy's session.
 */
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
        // All console output, including the stub's per-call lines written on service threads, goes
        // into log through a thread-safe wrapper.
        Console.SetOut(TextWriter.Synchronized(log));
        host = AppServerService.Host(port);
        proxy.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose() { host.Abort(); }

    static int FreePort()
    {
        // Port 0 lets the system pick an unused port; the listener is stopped so the service host
        // can bind it.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    int Login(string password = "secret") { return proxy.ProgramLogin(new object[] { "ana", password }, out dataOut, out error); }

    void Restart()
    {
        host.Abort();
        // A new host has no session instances, so the proxy's session and logged-in user are lost.
        // The static Records dictionary keeps what was applied before.
        host = AppServerService.Host(port);
    }

    [Fact]
    public void ProgramLoginReturnsTheUserOrTheServersRefusal()
    {
        Assert.Equal(0, Login());
        Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        Assert.Equal(1, Login(""));
        Assert.Equal("User and password are required", error);
    }

    [Fact]
    public void AppliedUpdatesShowInRecordsAndProviderNames()
    {
        int errors, recsOut;
        object parameters = DBNull.Value;
        Login();
        // The stub returns null here; the test expects the proxy to hand back DBNull.Value.
        Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("Orders", "7;pen", -1, out errors, ref owner));
        Assert.Equal("{\"7;pen\"}", proxy.AS_GetRecords("Orders", -1, out recsOut, 0, null, ref parameters, ref owner));
        Assert.Equal(1, recsOut);
        Assert.Contains("Orders", ((string)proxy.AS_GetProviderNames()).Split(','));
    }

    [Fact]
    public void GetRecordsSendsCommandTextAndParamsAsArrays()
    {
        int recsOut;
        object parameters = 5;
        Login();
        proxy.AS_GetRecords("None", 0, out recsOut, 0, null, ref parameters, ref owner);
        // A non-array Params value is expected to come back as an empty string. The log lines
        // below show what was sent: a null CommandText as "", 5 wrapped as {5}, DBNull as {""}, an
        // array unchanged and a null OwnerData as null.
        Assert.Equal("", parameters);
        parameters = DBNull.Value;
        proxy.AS_GetRecords("None", 0, out recsOut, 0, "select", ref parameters, ref owner);
        parameters = new object[] { 1, "a" };
        proxy.AS_GetRecords("None", 0, out recsOut, 0, "select", ref parameters, ref owner);
        Assert.Contains("AS_GetRecords ana \"None\" 0 0 \"\" {5} null", log.ToString());
        Assert.Contains("AS_GetRecords ana \"None\" 0 0 \"select\" {\"\"} null", log.ToString());
        Assert.Contains("AS_GetRecords ana \"None\" 0 0 \"select\" {1, \"a\"} null", log.ToString());
    }

    [Fact]
    public void DataRequestSendsArraysAndRejectsOtherValues()
    {
        Login();
        Assert.Equal("\"P\" {1, \"a\"}", proxy.AS_DataRequest("P", new object[] { 1, "a" }));
        Assert.Equal("\"P\" {\"\"}", proxy.AS_DataRequest("P", DBNull.Value));
        // An int is neither an array nor DBNull, so the proxy is expected to throw before anything
        // is sent.
        Assert.Throws<InvalidCastException>(() => proxy.AS_DataRequest("P", 5));
    }

    [Fact]
    public void GetParamsRowRequestAndExecuteReachTheServer()
    {
        object parameters = 9;
        owner = 3;
        Login();
        Assert.Equal("\"P\" 3", proxy.AS_GetParams("P", ref owner));
        Assert.Equal("\"P\" \"row\" 2 3", proxy.AS_RowRequest("P", "row", 2, ref owner));
        proxy.AS_Execute("P", "delete", ref parameters, ref owner);
        // The stub sets both ref arguments to the text of what it received, so parameters and
        // owner end up equal.
        Assert.Equal("\"P\" \"delete\" 9 3", parameters);
        Assert.Equal(parameters, owner);
    }

    [Fact]
    public void GenericSendsDBNullAsAnEmptyString()
    {
        Login();
        Assert.Equal(1, proxy.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, (object[])dataOut);
    }

    [Fact]
    public void ServerFunctionsBringTheirAnswersBack()
    {
        Login();
        Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        proxy.ActualizarSalidas("PRG1");
        proxy.AsignaEmpresa(new object[] { "E01" });
        Assert.Contains("ActualizarSalidas ana \"PRG1\"", log.ToString());
        Assert.Contains("AsignaEmpresa ana {\"E01\"}", log.ToString());
        proxy.BuscarPathProgramaArreglo(new object[] { "PRG1" }, "p", "t", "u", out dataOut);
        Assert.Equal(new object[] { "PRG1", "p", "t", "u" }, (object[])dataOut);
        Assert.Equal(2, proxy.GenerarRMT(new object[] { "a", "b" }));
        Assert.Equal(1, proxy.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void ServiceFaultBecomesCOMExceptionWithItsText()
    {
        // Without a login the stub's Call throws a FaultException; the proxy is expected to
        // surface its text as a COMException.
        COMException e = Assert.Throws<COMException>(() => proxy.AS_GetProviderNames());
        Assert.Equal("AS_GetProviderNames: the session has not logged in", e.Message);
    }

    [Fact]
    public void LostSessionIsRebuiltWithTheStoredLogin()
    {
        int errors, recsOut;
        object parameters = DBNull.Value;
        Login();
        Restart();
        // Mono reports the lost session as a timeout, after which updates and SQL are not resent.
        Assert.Throws<COMException>(() => proxy.AS_ApplyUpdates("Reconnect", "r1", -1, out errors, ref owner));
        // The retry succeeds only if the proxy has logged in again with the stored credentials.
        Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("Reconnect", "r1", -1, out errors, ref owner));
        Restart();
        // Exactly one "r1" is stored, so the attempt that threw never reached the new host.
        Assert.Equal("{\"r1\"}", proxy.AS_GetRecords("Reconnect", -1, out recsOut, 0, null, ref parameters, ref owner));
        Restart();
        Assert.Throws<COMException>(() => proxy.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(1, proxy.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Restart();
        COMException e = Assert.Throws<COMException>(() => proxy.AS_DataRequest("P", DBNull.Value));
        Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
        // After this failure the stored login no longer applies, so the address is set again and a
        // fresh Login is needed.
        proxy.Set_Appserver("localhost", port.ToString());
        Login();
        Restart();
        // A login on a dropped session is expected to return 0 with text in error, so callers must
        // check error too.
        Assert.Equal(0, Login());
        Assert.NotEqual("", error);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        Login();
        proxy.Dispose();
        // After Dispose the channel is closed, so any call is expected to fail as a COMException.
        Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
    }
}
