// Stands in for the game server's launcher: `dotnet run --project stubs/Server [port]` serves on loopback.
using System;
using System.Threading;

namespace StandInServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new GameServer(args.Length > 0 ? int.Parse(args[0]) : GameServer.DefaultPort);
            server.Start();
            Console.WriteLine("Stand-in game server on localhost:" + server.Port + " (accounts in memory; Ctrl+C stops it)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
