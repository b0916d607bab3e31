// Stand-in for SQL Server, not SQL Server itself: it listens on a loopback port, speaks the part
// of TDS 7.4 that System.Data.SqlClient uses, and hands each statement to an in-memory SQLite
// database (Microsoft.Data.Sqlite).
// Start: dotnet run --project stubs/SqlServer -- PORT schema.sql [data.sql ...]
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var database = new Database();
            for (int i = 1; i < args.Length; i++)
            {
                database.RunFile(args[i]);
            }
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                var session = new TdsSession(listener.AcceptTcpClient(), database);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }
}
