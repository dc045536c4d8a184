// Stand-in for the OPC DA .NET API (Opc, Opc.Da, OpcCom), which reaches OPC servers through COM
// and is not available here: only the members OPCDriver calls. The server is the in-memory
// OpcCom.ServerObject that the OpcServer stand-in program publishes over .NET Remoting, reached
// at the host, port and path (the server's ProgID) of the URL opcda://host[:port]/ProgID.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Opc;
using Opc.Da;

namespace Opc
{
    public class URL
    {
        public URL(string url)
        {
            Uri uri = new Uri(url);
            HostName = uri.Host;
            Port = uri.Port;
            Path = uri.AbsolutePath.TrimStart('/');
        }

        public string HostName { get; set; }
        public int Port { get; set; }
        public string Path { get; set; }
    }

    /// <summary>
    /// An asynchronous request in progress.
    /// </summary>
    public interface IRequest
    {
    }

    public class ItemIdentifier
    {
        public string ItemName { get; set; }
        public object ServerHandle { get; set; }
    }
}

namespace Opc.Da
{
    public class Item : ItemIdentifier
    {
        public Item()
        {
        }

        public Item(ItemIdentifier item)
        {
            ItemName = item.ItemName;
            ServerHandle = item.ServerHandle;
        }
    }

    public class ItemValue : ItemIdentifier
    {
        public ItemValue(ItemIdentifier item)
        {
            ItemName = item.ItemName;
            ServerHandle = item.ServerHandle;
        }

        public object Value { get; set; }
    }

    public class ItemValueResult : ItemValue
    {
        public ItemValueResult(ItemIdentifier item) : base(item)
        {
        }
    }

    public delegate void ReadCompleteEventHandler(object requestHandle, ItemValueResult[] results);

    public class SubscriptionState
    {
        public string Name { get; set; }
        public int UpdateRate { get; set; }
        public bool Active { get; set; }
    }

    public class Server : IDisposable
    {
        private readonly OpcCom.Factory factory;
        private OpcCom.ServerObject server;
        private int nextHandle;

        public Server(OpcCom.Factory factory, URL url)
        {
            this.factory = factory;
            Url = url;
        }

        public URL Url { get; set; }

        public void Connect()
        {
            server = factory.Connect(Url);
        }

        public void Disconnect()
        {
            server = null;
        }

        public void Dispose()
        {
            Disconnect();
        }

        public Subscription CreateSubscription(SubscriptionState state)
        {
            return new Subscription(this);
        }

        internal OpcCom.ServerObject Connection
        {
            get
            {
                if (server == null)
                {
                    throw new InvalidOperationException("The server is not connected.");
                }
                return server;
            }
        }

        internal int NewHandle()
        {
            return Interlocked.Increment(ref nextHandle);
        }
    }

    /// <summary>
    /// A group of items on the server; each added item gets a server handle.
    /// </summary>
    public class Subscription
    {
        private readonly Server server;
        private readonly List<Item> items = new List<Item>();

        internal Subscription(Server server)
        {
            this.server = server;
        }

        public Item[] Items
        {
            get { return items.ConvertAll(item => new Item(item)).ToArray(); }
        }

        public void AddItems(Item[] added)
        {
            foreach (Item item in added)
            {
                Item copy = new Item(item);
                copy.ServerHandle = server.NewHandle();
                items.Add(copy);
            }
        }

        public void RemoveItems(ItemIdentifier[] removed)
        {
            foreach (ItemIdentifier item in removed)
            {
                items.RemoveAll(own => own.ServerHandle.Equals(item.ServerHandle));
            }
        }

        /// <summary>
        /// Reads the values from the server now and hands them to the callback on another thread,
        /// as an asynchronous read completes.
        /// </summary>
        public void Read(Item[] read, object requestHandle, ReadCompleteEventHandler callback, out IRequest request)
        {
            string[] names = Array.ConvertAll(read, item => NameOf(item));
            object[] values = server.Connection.Read(names);
            ItemValueResult[] results = new ItemValueResult[read.Length];
            for (int i = 0; i < read.Length; i++)
            {
                results[i] = new ItemValueResult(read[i]);
                results[i].ItemName = names[i];
                results[i].Value = values[i];
            }
            request = new Request();
            ThreadPool.QueueUserWorkItem(state => callback(requestHandle, results));
        }

        public void Write(ItemValue[] values)
        {
            foreach (ItemValue value in values)
            {
                server.Connection.Write(NameOf(value), value.Value);
            }
        }

        /// <summary>
        /// An item is found by its server handle, else by its name.
        /// </summary>
        private string NameOf(ItemIdentifier item)
        {
            Item own = items.Find(i => item.ServerHandle != null && i.ServerHandle.Equals(item.ServerHandle));
            return own != null ? own.ItemName : item.ItemName;
        }

        private class Request : IRequest
        {
        }
    }
}

namespace OpcCom
{
    /// <summary>
    /// Connects to the server that a URL names.
    /// </summary>
    public class Factory
    {
        public const int DefaultPort = 51340;
        private static readonly object channelLock = new object();

        internal ServerObject Connect(URL url)
        {
            lock (channelLock)
            {
                if (ChannelServices.GetChannel("opcda") == null)
                {
                    IDictionary properties = new Hashtable();
                    properties["name"] = "opcda";
                    ChannelServices.RegisterChannel(new TcpClientChannel(properties, null), false);
                }
            }
            int port = url.Port > 0 ? url.Port : DefaultPort;
            ServerObject server = (ServerObject)Activator.GetObject(typeof(ServerObject),
                "tcp://" + url.HostName + ":" + port + "/" + url.Path);
            // The proxy connects on its first call: an empty read fails here when no server is there.
            server.Read(new string[0]);
            return server;
        }
    }

    /// <summary>
    /// The in-memory server: item values by name. An item that was never written reads as null.
    /// </summary>
    public class ServerObject : MarshalByRefObject
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object[] Read(string[] itemNames)
        {
            lock (values)
            {
                return Array.ConvertAll(itemNames, name => values.ContainsKey(name) ? values[name] : null);
            }
        }

        public void Write(string itemName, object value)
        {
            lock (values)
            {
                values[itemName] = value;
            }
        }

        /// <summary>
        /// Every item with its value, by name.
        /// </summary>
        public SortedList Items()
        {
            lock (values)
            {
                return new SortedList(values);
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
