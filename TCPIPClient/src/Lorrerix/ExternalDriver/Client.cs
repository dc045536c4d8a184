/*
 * Wraps a TcpClient that connects to one fixed IP and port, writes raw byte arrays to it, and runs
 * a background thread that copies incoming data into a 128-byte buffer exposed through Message.
 * Connect starts the receive thread only after the socket has connected. The conected flag and the
 * Status text are shared between callers and that thread. A failed connect, a failed send or the
 * end of the receive loop each marks the client not connected. Response does a separate blocking
 * read into a fresh buffer.
 */
using System.Net.Sockets;
using System.Net;
using System.Threading;

namespace Lorrerix.ExternalDriver
{
    public class Client
    {
        private TcpClient client;
        private string _ip;
        private int _port;
        /// <summary>
        /// Set true only by a successful Connect; callers such as the driver poll it before reading
        /// or writing.
        /// </summary>
        public bool conected;
        private Thread threadReadTCP;

        public byte[] Message { get { return byteData; } }
        public string Status { get { return _status; } }

        private string _status = string.Empty;
        /// <summary>
        /// The receive thread writes into this same array, so Message returns a reference that
        /// changes under the caller as data arrives.
        /// </summary>
        private byte[] byteData;

        public Client(string ip, int port)
        {
            client = new TcpClient();
            _ip = ip;
            _port = port;
            conected = false;
            byteData = new byte[128];
        }

        public void SendMessage(byte[] data)
        {
            // Sends are silently dropped until Connect has succeeded; a write failure leaves the
            // client not connected.
            if (!conected) return;

            try
            {
                NetworkStream ns = client.GetStream();
                ns.Write(data, 0, data.Length);
                ns.Flush();
            }
            catch
            {
                conected = false;
                _status = "Inoperante";
            }
        }

        public bool Connect()
        {
            try
            {
                // IPAddress.Parse throws on text that is not an address literal, for example a
                // host name, which lands in the catch and reports not connected.
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(_ip), _port);
                client.Connect(endPoint);
                conected = true;
                _status = "Conectado";
                // Reading starts only once the connection exists, because GetStream needs a
                // connected socket.
                threadReadTCP = new Thread(ReceiveLoopTCP);
                threadReadTCP.Start();
                return conected;
            }
            catch 
            {
                conected = false;
                _status = "Inoperante";
                return conected;
            }
        }

        public void Close()
        {
            client.Close();
        }

        public byte[] Response()
        {
            try
            {
                byte[] bufferIn = new byte[128];
                NetworkStream ns = client.GetStream();
                // Read returns once any bytes arrive, so only part of the 128 bytes may be filled
                // and the rest stay zero; the count is not returned.
                ns.Read(bufferIn, 0, bufferIn.Length);
                return bufferIn;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Each read overwrites byteData in place, so Message always holds the latest chunk; bytes
        /// past rx keep stale values from earlier reads. When the connection ends, the client is no
        /// longer connected.
        /// </summary>
        private void ReceiveLoopTCP()
        {
            NetworkStream networkStream = client.GetStream();
            int rx;

            do
            {
                rx = 0;
                try
                {
                    // Read blocks until data arrives; a return of 0 means the peer closed the
                    // connection, which ends the loop.
                    rx = networkStream.Read(byteData, 0, 128);
                }
                catch
                {
                    // A read error, such as the one after Close, also ends the loop.
                    break;
                }
            } while (rx != 0);

            conected = false;
            _status = "Inoperante";
        }
    }
}
