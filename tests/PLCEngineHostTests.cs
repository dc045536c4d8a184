/*
 * Starts an engine server over a saved program file on a free loopback port. It then connects
 * through .NET Remoting at the host and port read back from that file's project properties. It
 * checks that a forced integer variable reads back and that the work mode starts as RUN and can be
 * switched to IDLE.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using InterCode;
using Lorrerix.PLCEngine;
using PLCEngineHost;
using Xunit;

public class PLCEngineHostTests
{
    [Fact]
    public void RuntimeReachesTheServedEngineAtTheRecordedAddress()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        // The listener only finds a free port; it is stopped so the server can bind that port
        // itself.
        l.Stop();
        ProgramData pd = new ProgramData();
        pd.OnLineVars.Add("Speed", 0);
        pd.OnLineVars.Add("Level", 1);
        string file = Path.GetTempFileName();
        pd.SaveProgramData(file);

        // Kept so the finally block can put back whatever observer was attached before the server
        // started.
        IComm before = Cache.Observer;
        EngineServer server = new EngineServer();
        server.Start(file, port);
        try
        {
            // Connects as MainForm2.ConnectToPlc does, from the properties the host recorded.
            ProgramData saved = EngineServer.LoadProject(file);
            // Properties 5 and 6 supply the host and the port of the remoting URL.
            CommUtils cu = (CommUtils)Activator.GetObject(typeof(CommUtils),
                "tcp://" + saved.projectProperties[5] + ":" + saved.projectProperties[6] + "/PLCSysMonitor");
            cu.ForceIntVar(1, 42);
            Assert.Equal(42, cu.varInt(1));
            Assert.Equal(WorkMode.RUN, cu.ReadWorkMode());
            cu.SetWorkMode(WorkMode.IDLE);
            Assert.Equal(WorkMode.IDLE, cu.ReadWorkMode());
        }
        finally
        {
            server.Stop();
            Cache.Attach(before);
            File.Delete(file);
        }
    }
}
