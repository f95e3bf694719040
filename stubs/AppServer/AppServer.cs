// Stand-in for the app server, which can't be had here. It hosts the IComAppServerWCF contract
// from src/ and computes each answer from what it is sent; one instance per session, so a lost
// channel loses its login.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// Service of one session. The packets of AS_ApplyUpdates are shared by all sessions. Mono sends
    /// the reason of a FaultException only with IncludeExceptionDetailInFaults.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IComAppServerWCF
    {
        static readonly ConcurrentDictionary<string, object> paquetes = new ConcurrentDictionary<string, object>();
        string usuario = null;
        object empresa = null;

        /// <summary>
        /// Hosts the service at net.tcp://localhost:puerto/.
        /// </summary>
        public static ServiceHost Abrir(int puerto)
        {
            var host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IComAppServerWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            var host = Abrir(int.Parse(args[0]));
            Console.WriteLine("AppServer en net.tcp://localhost:" + args[0] + "/, Enter para terminar");
            Console.ReadLine();
            host.Close();
        }

        /// <summary>
        /// Writes the call to the console: operation, user and main arguments.
        /// </summary>
        void Registrar(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + " " + (usuario ?? "-") + " " + string.Join(" ", argumentos.Select(Texto)));
        }

        static string Texto(object valor)
        {
            if (valor == null)
                return "null";
            if (valor is object[])
                return "{" + string.Join(",", ((object[])valor).Select(Texto)) + "}";
            return "'" + valor + "'";
        }

        /// <summary>
        /// Every operation but ProgramLogin needs a session that has logged in.
        /// </summary>
        void Sesion(string operacion, params object[] argumentos)
        {
            Registrar(operacion, argumentos);
            if (usuario == null)
                throw new FaultException("Sesion sin ProgramLogin: " + operacion);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", pDataIN);
            string nombre = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            pDataOUT = null;
            if (string.IsNullOrEmpty(nombre))
            {
                pStError = "Usuario vacio";
                return 1;
            }
            usuario = nombre;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion("AS_GetRecords", ProviderName, Count, CommandText, Params);
            object paquete;
            RecsOut = paquetes.TryGetValue(ProviderName, out paquete) ? 1 : 0;
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Sesion("AS_GetProviderNames");
            return string.Join(",", paquetes.Keys.OrderBy(nombre => nombre));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion("AS_Execute", ProviderName, CommandText);
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion("AsignaEmpresa", pDataIN);
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion("EjecutarSQL", pDataIN);
            pDataOUT = new object[] { pDataIN[0], usuario, empresa };
            pStError = "";
            return 0;
        }
    }
}
