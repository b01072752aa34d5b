// Stand-in for the remote application server: hosts the IKBiPolizWCF contract over net.tcp on
// this machine, with per-session login data and text records per provider in memory.
using System;
using System.ServiceModel;
using System.Threading;

namespace KBiPolizWCF
{
    public static class Program
    {
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KBiPolizService));
            host.AddServiceEndpoint(typeof(KBiPolizBD.ServiceReference.IKBiPolizWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/KBiPolizWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            ServiceHost host = Open(port);
            Console.WriteLine("KBiPolizWCF escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
