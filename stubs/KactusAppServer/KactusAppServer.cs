// Stand-in for the Kactus application server, which can't be had: hosts the contract IKNmRCoEnWCF
// (linked from the proxy's Reference.cs) at net.tcp://localhost:PORT/KNmRCoEnWCF, one instance per
// session. Its answers come from what each call is given or what earlier calls stored.
// Run with Mono: mono KactusAppServer.exe PORT [DEMORA_MS]; with DEMORA_MS each call but the login
// takes that many milliseconds longer, as a slow server does.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using KNmRCoEnBD.ServiceReference;

namespace KactusAppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KactusAppServer : IKNmRCoEnWCF, IErrorHandler, IServiceBehavior
    {
        #region Variables
        static readonly Dictionary<string, List<byte[]>> g_registros = new Dictionary<string, List<byte[]>>();
        static readonly Dictionary<string, string> g_comandos = new Dictionary<string, string>();
        static int g_demora;

        string g_usuario;
        string g_empresa = "";
        #endregion

        static void Main(string[] args)
        {
            ServiceHost lvarHost = new ServiceHost(typeof(KactusAppServer), new Uri("net.tcp://localhost:" + args[0] + "/KNmRCoEnWCF"));
            g_demora = args.Length > 1 ? int.Parse(args[1]) : 0;
            lvarHost.AddServiceEndpoint(typeof(IKNmRCoEnWCF), new NetTcpBinding(SecurityMode.None), "");
            lvarHost.Description.Behaviors.Add(new KactusAppServer());
            lvarHost.Open();
            Console.WriteLine("Escuchando en net.tcp://localhost:" + args[0] + "/KNmRCoEnWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        void Registrar(string pStOperacion, object pEntrada)
        {
            Console.WriteLine(pStOperacion + " " + pEntrada);
            Thread.Sleep(g_demora);
            if (g_usuario == null)
                throw new FaultException("La sesion no ha sido iniciada");
        }

        #region Metodos de IKNmRCoEnWCF

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string lvarUsuario = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            Console.WriteLine("ProgramLogin " + lvarUsuario);
            pDataOUT = new object[0];
            pStError = "";
            if (string.IsNullOrEmpty(lvarUsuario))
            {
                pStError = "Usuario no valido";
                return 1;
            }
            g_usuario = lvarUsuario;
            pDataOUT = new object[] { lvarUsuario };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName);
            lock (g_registros)
            {
                if (!g_registros.ContainsKey(ProviderName))
                    g_registros[ProviderName] = new List<byte[]>();
                g_registros[ProviderName].Add((byte[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName);
            lock (g_registros)
            {
                List<byte[]> lvarRegistros = g_registros.ContainsKey(ProviderName) ? g_registros[ProviderName] : new List<byte[]>();
                RecsOut = lvarRegistros.Count;
                return lvarRegistros.SelectMany(r => r).ToArray();
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames", "");
            lock (g_registros)
                return string.Join(",", g_registros.Keys.Union(g_comandos.Keys));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName);
            lock (g_registros)
                return g_comandos.ContainsKey(ProviderName) ? g_comandos[ProviderName] : "";
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName + " " + CommandText);
            lock (g_registros)
                g_comandos[ProviderName] = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", string.Join(",", pDataIN));
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor", "");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", string.Join(",", pArrPrograma));
            pDataOUT = pArrPrograma.Select(c => (object)(g_empresa + "/" + c + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", string.Join(",", pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", pDataIN[0]);
            g_empresa = pDataIN[0].ToString();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", pDataIN[0]);
            pDataOUT = new object[0];
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            return 0;
        }

        public int GenericMethod(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Registrar("GenericMethod", string.Join(",", pDataIn));
            pDataOut = pDataIn;
            pStError = "";
            return pDataIn.Length;
        }

        #endregion

        #region Manejo de errores (Mono no entrega sus propias respuestas de falla al cliente)

        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Sender"), error.Message), null);
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher lvarDispatcher in serviceHostBase.ChannelDispatchers)
                lvarDispatcher.ErrorHandlers.Add(this);
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        #endregion
    }
}
