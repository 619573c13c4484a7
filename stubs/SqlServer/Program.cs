// Stand-in for Microsoft SQL Server: entry point; listens on 127.0.0.1:<port> and serves each TDS connection on its own thread, keeping catalogs as SQLite files.
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 2 || !int.TryParse(args[0], out int port))
        {
            Console.Error.WriteLine("usage: dotnet SqlServer.dll <port> <dataFolder>");
            return 2;
        }
        var server = new Server(Path.GetFullPath(args[1]));
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, data in {server.DataFolder}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            var session = new Session(server, client);
            new Thread(session.Run) { IsBackground = true, Name = "session " + session.Spid }.Start();
        }
    }
}
