using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        #region Variables
        T g_channel;
        #endregion

        #region Metodos de Implementacion

        /// <summary>Abre un canal WCF net.tcp con sesion hacia el servidor de aplicaciones.</summary>
        /// <param name="pStServidor">Host del servidor de aplicaciones.</param>
        /// <param name="pStPuerto">Puerto del servidor de aplicaciones.</param>
        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            string lvarNombre = typeof(T).Name.StartsWith("I") ? typeof(T).Name.Substring(1) : typeof(T).Name;
            NetTcpBinding lvarBinding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress lvarDireccion = new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/" + lvarNombre);
            g_channel = new ChannelFactory<T>(lvarBinding, lvarDireccion).CreateChannel();
        }

        public T Channel
        {
            get { return g_channel; }
        }

        #endregion
    }
}
