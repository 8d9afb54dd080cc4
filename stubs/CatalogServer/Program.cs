// Stand-in for the rule catalog server (see README): starts the catalog service host.
using System;
using System.Threading;

namespace IxbeLix.CatalogServer
{
	internal static class Program
	{
		/// <summary>
		/// IxbeLix.CatalogServer.exe address adminName adminPassword, e.g.
		/// http://localhost:8085/catalog/ admin secret; runs until Ctrl+C.
		/// </summary>
		private static int Main(string[] args)
		{
			if(args.Length != 3)
			{
				Console.Error.WriteLine("Usage: IxbeLix.CatalogServer.exe <address, e.g. http://localhost:8085/catalog/> <admin name> <admin password>");
				return 1;
			}

			IDisposable host = CatalogHost.Open(new Uri(args[0]), args[1], args[2]);
			Console.WriteLine("Catalog listening at " + args[0] + " (Ctrl+C stops it)");

			var stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};
			stop.WaitOne();
			host.Dispose();
			return 0;
		}
	}
}
