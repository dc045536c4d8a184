/*
 * Runs the EVLALIO server on a free loopback port against a real TcpClient, where each connection
 * handed to OnConnect either reads and answers or sees the peer close. Callbacks run off the test
 * thread, so each one signals a ManualResetEvent that the test waits on with a 5 s limit.
 */
using System;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using EVLALIO;
using Xunit;

public class EvlalioTests
{
	[Fact]
	public void ServerAcceptsAndCompletesReadAndWrite()
	{
		int port = ModbusDriverTests.FreePort();
		string received = null;
		int written = -1;
		ManualResetEvent done = new ManualResetEvent(false);
		using (Server server = new Server())
		{
			// The read callback records the text, clears Repeat and writes the answer from inside
			// the callback; done is set only in the write callback, so waiting on it covers both
			// completions.
			server.OnConnect += connection => connection.ReadAsync(new byte[64], 64, read =>
			{
				received = Encoding.ASCII.GetString(read.Buffer, 0, read.Bytes);
				read.Repeat = false;
				byte[] answer = Encoding.ASCII.GetBytes("pong");
				read.Connection.WriteAsync(answer, answer.Length, write => { written = write.Bytes; done.Set(); }, null);
			}, null);
			server.Start(port);
			using (TcpClient client = new TcpClient("127.0.0.1", port))
			{
				client.GetStream().Write(Encoding.ASCII.GetBytes("ping"), 0, 4);
				byte[] answer = new byte[4];
				client.ReceiveTimeout = 5000;
				int count = client.GetStream().Read(answer, 0, 4);
				Assert.True(done.WaitOne(5000));
				Assert.Equal("ping", received);
				Assert.Equal(4, written);
				Assert.Equal("pong", Encoding.ASCII.GetString(answer, 0, count));
			}
		}
	}

	/// <summary>
	/// A peer that closes completes the pending read with 0 bytes, and the connection closes and
	/// disposes itself.
	/// </summary>
	[Fact]
	public void PeerCloseCompletesReadWithZeroAndDisposesConnection()
	{
		int port = ModbusDriverTests.FreePort();
		int bytes = -1;
		IConnection accepted = null;
		ManualResetEvent done = new ManualResetEvent(false);
		using (Server server = new Server())
		{
			server.OnConnect += connection =>
			{
				accepted = connection;
				connection.ReadAsync(new byte[64], 64, read => { bytes = read.Bytes; done.Set(); }, null);
			};
			server.Start(port);
			new TcpClient("127.0.0.1", port).Close();
			Assert.True(done.WaitOne(5000));
			Assert.Equal(0, bytes);
			// The private disposed flag is read by reflection and polled up to 250 times at 20 ms,
			// about 5 s, because disposal follows the zero-byte read on another thread; only then
			// is Close expected to throw.
			FieldInfo disposed = typeof(Connection).GetField("disposed", BindingFlags.NonPublic | BindingFlags.Instance);
			for (int wait = 0; wait < 250 && !(bool) disposed.GetValue(accepted); wait++)
				Thread.Sleep(20);
			Assert.Throws<ObjectDisposedException>(() => accepted.Close());
		}
	}
}
