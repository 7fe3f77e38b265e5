// Stand-in for the remote application server, which can't be had here. Hosts IAppServerService on
// net.tcp://localhost:PORT/, one instance per session, and answers each call from what it was sent
// and what earlier calls stored; it prints a line for every call it serves.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using RemoteAppServer.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        static readonly Dictionary<string, List<object>> Records = new Dictionary<string, List<object>>();
        string user;

        static void Main(string[] args)
        {
            ServiceHost host = Host(int.Parse(args[0]));
            Console.WriteLine("Serving on port " + args[0] + "; Enter stops.");
            Console.ReadLine();
            host.Close();
        }

        public static ServiceHost Host(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/");
            host.Open();
            return host;
        }

        static string Text(object value)
        {
            object[] array = value as object[];
            if (array != null)
                return "{" + string.Join(", ", array.Select(Text)) + "}";
            return value is string ? "\"" + value + "\"" : value == null ? "null" : value.ToString();
        }

        // Prints the call and returns its arguments as text; only ProgramLogin runs before a login.
        string Call(string operation, params object[] args)
        {
            string text = string.Join(" ", args.Select(Text));
            Console.WriteLine((operation + " " + (user ?? "-") + " " + text).TrimEnd());
            if (user == null && operation != "ProgramLogin")
                throw new FaultException(operation + ": the session has not logged in");
            return text;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", (object)pDataIN);
            pDataOUT = new object[0];
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "User and password are required";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (Records)
            {
                if (!Records.ContainsKey(ProviderName))
                    Records[ProviderName] = new List<object>();
                Records[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            lock (Records)
            {
                List<object> records = Records.ContainsKey(ProviderName) ? Records[ProviderName] : new List<object>();
                object[] found = records.Take(Count == -1 ? records.Count : Count).ToArray();
                RecsOut = found.Length;
                return Text(found);
            }
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (Records)
                return string.Join(",", Records.Keys);
        }

        public object AS_DataRequest(string ProviderName, object[] Data) { return Call("AS_DataRequest", ProviderName, Data); }

        public object AS_GetParams(string ProviderName, ref object OwnerData) { return Call("AS_GetParams", ProviderName, OwnerData); }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = OwnerData = Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
