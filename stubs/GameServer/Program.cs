// Entry of the game server stand-in: `dotnet run --project stubs/GameServer -- PORT`, operator lines on stdin.
using System;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var port = args.Length > 0 ? int.Parse(args[0]) : 8085;
			var server = new GameServer(port);
			server.Start();
			Console.WriteLine($"Game server on http://127.0.0.1:{port}/ (enable|disable SLUG, reload [NAME], jackpot PLACE AMOUNT, quit)");
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
				server.Command(line);
			server.Stop();
		}
	}
}
