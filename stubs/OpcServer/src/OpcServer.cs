// Stand-in for an OPC DA server program: publishes one in-memory OpcCom.ServerObject over .NET
// Remoting on 127.0.0.1, where OPC clients reach it as opcda://127.0.0.1[:port]/ProgID.
// Run: mono OpcServer.exe [port] [ProgID]; then type "set ITEM VALUE" (true, false, a number or
// text) to set an item, "show" to list all items, "quit" to stop.
using System;
using System.Collections;
using System.Globalization;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using OpcCom;

namespace OpcServer
{
    public static class OpcServerHost
    {
        /// <summary>
        /// Publishes a new server under the ProgID on 127.0.0.1:port; dispose the channel to stop it.
        /// </summary>
        public static ServerObject Start(int port, string progId, out TcpServerChannel channel)
        {
            IDictionary properties = new Hashtable();
            properties["name"] = "opcserver" + port;
            properties["port"] = port;
            properties["bindTo"] = "127.0.0.1";
            channel = new TcpServerChannel(properties, null);
            ChannelServices.RegisterChannel(channel, false);
            ServerObject server = new ServerObject();
            RemotingServices.Marshal(server, progId);
            return server;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : Factory.DefaultPort;
            string progId = args.Length > 1 ? args[1] : "Lorrerix.OpcServer.1";
            TcpServerChannel channel;
            ServerObject server = Start(port, progId, out channel);
            Console.WriteLine("OPC DA server opcda://127.0.0.1:" + port + "/" + progId);
            string line;
            while ((line = Console.ReadLine()) != "quit")
            {
                if (line == null)
                {
                    // No console input: serve until the process is ended.
                    Thread.Sleep(Timeout.Infinite);
                }
                string[] words = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 3 && words[0] == "set")
                {
                    server.Write(words[1], Parse(words[2]));
                }
                else if (words.Length == 1 && words[0] == "show")
                {
                    foreach (DictionaryEntry item in server.Items())
                    {
                        Console.WriteLine(item.Key + " = " + item.Value);
                    }
                }
            }
        }

        private static object Parse(string text)
        {
            bool flag;
            int integer;
            float real;
            if (bool.TryParse(text, out flag))
            {
                return flag;
            }
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
            {
                return integer;
            }
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
            {
                return real;
            }
            return text;
        }
    }
}
