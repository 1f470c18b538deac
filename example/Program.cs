/*
 * Short example of WebServerModule's callers: dotnet run --project example -- <host> <port>
 * (start the stand-in in stubs/ServerStub first).
 */
using System;
using WebDataModule;
using WebServerModule;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            string host = args.Length > 0 ? args[0] : "127.0.0.1";
            string port = args.Length > 1 ? args[1] : "8085";
            // Uses the shared Handle, so every call below goes through one connector; the tests
            // create their own instances instead.
            var connector = OneClickConnector.Handle;
            Console.WriteLine("Connected: " + connector.ConnectToOneClickServer(host, port));

            // Null means the connector is not connected, and the output prints it as none. A date
            // without receipts gives an empty list instead.
            var receipts = connector.GetPatientReceiptList(new DateTime(2026, 12, 24));
            Console.WriteLine("Receipts of 2026-12-24: " + (receipts == null ? "none" : receipts.Count.ToString()));
            if (receipts != null)
                foreach (var r in receipts)
                    Console.WriteLine("  {0} {1} {2}", r.pntuid, r.pntname, r.sdate);

            var byName = connector.SearchPatientByNameOrChartNum("Kim");
            Console.WriteLine("Search 'Kim': " + (byName == null ? "none" : byName.Count.ToString()));
            if (byName != null)
                foreach (var p in byName)
                    Console.WriteLine("  {0} {1}", p.pntuid, p.pntname);
            // Null when no returned entry has exactly this chart number, even if the keyword
            // search finds longer numbers that contain it.
            var byChart = connector.SearchPatientByChartNum("1001");
            Console.WriteLine("Chart 1001: " + (byChart == null ? "none" : byChart.pntname));

            string serverUrl = string.Format("http://{0}:{1}/", host, port);
            Console.WriteLine("Patients: " + WebConnectUtility.GetJsonData(serverUrl, ConnectType.SearchPatientAll));

            string xml = "<instances><instance value=\"a.dcm\"/><instance value=\"b.dcm\"/><instance value=\"c.dcm\"/></instances>";
            Console.WriteLine("Middle instance: " + WebConnectUtility.GetInstanceUID(xml));

            var engine = new MersenneTwister64(5489);
            Console.WriteLine("MersenneTwister64(5489) first value: " + engine.NextUInt64());
            // By the mapping the tests check, each roll is the raw value mod 6 plus 1, so a
            // remainder of 0 gives 1 and a remainder of 5 gives 6.
            var dist = new UniformIntDistribution(engine, 1, 6);
            Console.Write("Dice:");
            for (int i = 0; i < 5; i++)
                Console.Write(" " + dist.Next());
            Console.WriteLine();
        }
    }
}
