/*
 * Starts the stand-in servers of StubServer: dotnet run --project stubs/ServerStub -- [port] [data file].
 */
using System;

namespace ServerStub
{
    class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
            using (var server = new StubServer(port, args.Length > 1 ? args[1] : null))
            {
                server.Start();
                Console.WriteLine("Stand-in receipt and imaging server on http://127.0.0.1:{0}/ (Ctrl+C to stop)", port);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
