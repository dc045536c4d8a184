// Stand-in for a Modbus TCP slave device (a remote IO module or PLC): it listens on 127.0.0.1 and
// keeps coils, discrete inputs and holding registers in memory. It answers read inputs (2), read
// holding registers (3), write multiple coils (15) and write multiple registers (16).
// Run: mono ModbusSlave.exe [port]; then type "di ADDR 0|1", "hr ADDR VALUE" to set inputs and
// registers, "coils ADDR COUNT", "regs ADDR COUNT" to show them, "quit" to stop.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ModbusSlave
{
    public class ModbusTcpSlave
    {
        public readonly bool[] Coils = new bool[65536];
        public readonly bool[] DiscreteInputs = new bool[65536];
        public readonly ushort[] HoldingRegisters = new ushort[65536];

        private TcpListener listener;

        /// <summary>
        /// Starts listening on 127.0.0.1 (port 0 takes a free port) and returns the port.
        /// </summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte[] header = new byte[7];
                    while (ReadExactly(stream, header, 7))
                    {
                        byte[] pdu = new byte[((header[4] << 8) | header[5]) - 1];
                        if (!ReadExactly(stream, pdu, pdu.Length))
                        {
                            return;
                        }
                        byte[] response;
                        lock (this)
                        {
                            response = Answer(pdu);
                        }
                        byte[] frame = new byte[7 + response.Length];
                        Array.Copy(header, frame, 4);
                        frame[4] = (byte)((response.Length + 1) >> 8);
                        frame[5] = (byte)(response.Length + 1);
                        frame[6] = header[6];
                        Array.Copy(response, 0, frame, 7, response.Length);
                        stream.Write(frame, 0, frame.Length);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private byte[] Answer(byte[] pdu)
        {
            byte function = pdu[0];
            int start = (pdu[1] << 8) | pdu[2];
            int count = (pdu[3] << 8) | pdu[4];
            if (start + count > 65536)
            {
                return new byte[] { (byte)(function | 0x80), 2 };
            }
            switch (function)
            {
                case 2:
                    byte[] inputs = new byte[2 + (count + 7) / 8];
                    inputs[0] = function;
                    inputs[1] = (byte)(inputs.Length - 2);
                    for (int i = 0; i < count; i++)
                    {
                        if (DiscreteInputs[start + i])
                        {
                            inputs[2 + i / 8] |= (byte)(1 << (i % 8));
                        }
                    }
                    return inputs;
                case 3:
                    byte[] registers = new byte[2 + 2 * count];
                    registers[0] = function;
                    registers[1] = (byte)(2 * count);
                    for (int i = 0; i < count; i++)
                    {
                        registers[2 + 2 * i] = (byte)(HoldingRegisters[start + i] >> 8);
                        registers[3 + 2 * i] = (byte)HoldingRegisters[start + i];
                    }
                    return registers;
                case 15:
                    for (int i = 0; i < count; i++)
                    {
                        Coils[start + i] = (pdu[6 + i / 8] & (1 << (i % 8))) != 0;
                    }
                    return new byte[] { function, pdu[1], pdu[2], pdu[3], pdu[4] };
                case 16:
                    for (int i = 0; i < count; i++)
                    {
                        HoldingRegisters[start + i] = (ushort)((pdu[6 + 2 * i] << 8) | pdu[7 + 2 * i]);
                    }
                    return new byte[] { function, pdu[1], pdu[2], pdu[3], pdu[4] };
                default:
                    return new byte[] { (byte)(function | 0x80), 1 };
            }
        }

        private static bool ReadExactly(Stream stream, byte[] buffer, int count)
        {
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                {
                    return false;
                }
                offset += read;
            }
            return true;
        }

        public static void Main(string[] args)
        {
            ModbusTcpSlave slave = new ModbusTcpSlave();
            int port = slave.Start(args.Length > 0 ? int.Parse(args[0]) : 5020);
            Console.WriteLine("Modbus TCP slave on 127.0.0.1:" + port);
            string line;
            while ((line = Console.ReadLine()) != "quit")
            {
                if (line == null)
                {
                    // No console input: serve until the process is ended.
                    Thread.Sleep(Timeout.Infinite);
                }
                string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length != 3)
                {
                    continue;
                }
                int address = int.Parse(words[1]);
                int value = int.Parse(words[2]);
                lock (slave)
                {
                    switch (words[0])
                    {
                        case "di":
                            slave.DiscreteInputs[address] = value != 0;
                            break;
                        case "hr":
                            slave.HoldingRegisters[address] = (ushort)value;
                            break;
                        case "coils":
                            for (int i = 0; i < value; i++)
                            {
                                Console.Write(slave.Coils[address + i] ? "1" : "0");
                            }
                            Console.WriteLine();
                            break;
                        case "regs":
                            for (int i = 0; i < value; i++)
                            {
                                Console.Write(slave.HoldingRegisters[address + i] + " ");
                            }
                            Console.WriteLine();
                            break;
                    }
                }
            }
            slave.Stop();
        }
    }
}
