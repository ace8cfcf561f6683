// Stand-in for SQL Server (see README): listens on 127.0.0.1 and answers SqlClient over TDS,
// running what it receives on a SQLite file.
// Usage: mono SqlServer.exe [PORT (1433)] [DATABASE FILE (norrania.db)] [SCRIPT.sql ...]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Norrania.Stubs.SqlServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
            var database = new Database(args.Length > 1 ? args[1] : "norrania.db");
            foreach (string script in args.Skip(2))
                database.RunScript(File.ReadAllText(script));
            var procedures = new StoredProcedures(database);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0}", port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new TdsSession(client, database, procedures).Run()) { IsBackground = true }.Start();
            }
        }
    }
}
