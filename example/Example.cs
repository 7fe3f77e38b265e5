// The desktop caller's part: connect, log in, store a record, read it back, then close.
// Arguments: host port user password provider record
using System;
using RemoteAppServer;

class Example
{
    static int Main(string[] args)
    {
        AppServerProxy proxy = new AppServerProxy();
        proxy.Set_Appserver(args[0], args[1]);
        object dataOut, ownerData = null, parameters = DBNull.Value;
        string error;
        // A lost connection also returns 0, with its text in error.
        if (proxy.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) != 0 || error != "")
        {
            Console.WriteLine("Login failed: " + error);
            return 1;
        }
        int errorCount, recsOut;
        proxy.AS_ApplyUpdates(args[4], args[5], -1, out errorCount, ref ownerData);
        Console.WriteLine("Applied 1 record to " + args[4] + ", errors: " + errorCount);
        Console.WriteLine("Providers: " + proxy.AS_GetProviderNames());
        object records = proxy.AS_GetRecords(args[4], -1, out recsOut, 0, null, ref parameters, ref ownerData);
        Console.WriteLine("Records (" + recsOut + "): " + records);
        Console.WriteLine("Server date: " + proxy.BuscarFechaServidor());
        proxy.Dispose();
        return 0;
    }
}
