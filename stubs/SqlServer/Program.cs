// Stand-in for SQL Server: a TDS 7.4 listener on loopback that hands every call to PostgreSQL.
// Usage: SqlServer --port 1433 --postgres "Host=127.0.0.1;Port=5432"
// Each TDS connection opens one PostgreSQL connection with the LOGIN7 user, password and database.
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

public static class Program
{
    public static async Task Main(string[] args)
    {
        var port = int.Parse(Option(args, "--port", "1433"));
        var postgres = Option(args, "--postgres", "Host=127.0.0.1;Port=5432");
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"Stand-in SQL Server listening on 127.0.0.1:{port}");
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(async () =>
            {
                using (client)
                {
                    try
                    {
                        await new TdsSession(client.GetStream(), postgres).RunAsync();
                    }
                    catch (Exception e) when (e is IOException || e is EndOfStreamException || e is SocketException)
                    {
                        // The client went away.
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(e);
                    }
                }
            });
        }
    }

    private static string Option(string[] args, string name, string fallback)
    {
        var i = Array.IndexOf(args, name);
        return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
    }
}
