// Stand-in for the application server that ComServiceProxy talks to, which can't be had here: it
// answers the IDataService contract from the call's arguments, a per-session login and company, and
// an in-memory record store shared by every session and host. It runs no SQL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ServiceGateway.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class DataService : IDataService
    {
        static readonly Dictionary<string, List<string>> Providers = new Dictionary<string, List<string>>();

        string user;
        string company;

        public static ServiceHost Open(string host, string port)
        {
            ServiceHost server = new ServiceHost(typeof(DataService));
            server.AddServiceEndpoint(typeof(IDataService), new NetTcpBinding(SecurityMode.None), "net.tcp://" + host + ":" + port + "/");
            server.Open();
            return server;
        }

        static void Main(string[] args)
        {
            Open(args[0], args[1]);
            Console.WriteLine("AppServer listening on net.tcp://" + args[0] + ":" + args[1] + "/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        void Answer(string operation)
        {
            Console.WriteLine(operation + (user == null ? "" : " (" + user + ")"));
            if (user == null)
                throw new FaultException("Sesion no iniciada");
        }

        static string First(object[] data)
        {
            return data == null || data.Length == 0 ? "" : Convert.ToString(data[0]);
        }

        static List<string> Records(string provider, bool create)
        {
            List<string> records;
            if (!Providers.TryGetValue(provider, out records) && create)
                Providers[provider] = records = new List<string>();
            return records;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Answer("AS_ApplyUpdates");
            lock (Providers)
                Records(ProviderName, true).Add(Convert.ToString(Delta));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Answer("AS_GetRecords");
            string filter = First(Params);
            List<string> found;
            lock (Providers)
            {
                List<string> records = Records(ProviderName, false);
                if (records == null)
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                found = records.Where(r => r.Contains(filter)).Take(Count < 0 ? int.MaxValue : Count).ToList();
            }
            RecsOut = found.Count;
            return string.Join("\n", found);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Answer("AS_DataRequest");
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Answer("AS_GetProviderNames");
            lock (Providers)
                return string.Join(",", Providers.Where(p => p.Value.Count > 0).Select(p => p.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Answer("AS_GetParams");
            lock (Providers)
            {
                List<string> records = Records(ProviderName, false);
                return records == null ? 0 : records.Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Answer("AS_RowRequest");
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Answer("AS_Execute");
            lock (Providers)
            {
                List<string> records = Records(ProviderName, true);
                records.Add(CommandText);
                Params = records.Count;
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin");
            if (First(pDataIN) == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario requerido";
                return 1;
            }
            user = First(pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Answer("Generic");
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Answer("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Answer("ActualizarSalidas");
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Programa requerido");
            Console.WriteLine("Salida registrada: " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Answer("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(p => (object)(p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Answer("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Answer("AsignaEmpresa");
            if (First(pDataIN) == "")
                throw new FaultException("Empresa requerida");
            company = First(pDataIN);
            Console.WriteLine("Empresa: " + company);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Answer("EjecutarSQL");
            if (First(pDataIN) == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
