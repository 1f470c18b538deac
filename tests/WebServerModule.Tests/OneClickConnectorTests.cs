using System;
using System.Linq;
using ServerStub;
using WebDataModule;
using WebServerModule;
using Xunit;

namespace WebServerModule.Tests
{
    public class OneClickConnectorTests
    {
        [Fact]
        public void ConnectsListsReceiptsAndSearches()
        {
            using (var server = StubServer.StartOnFreePort())
            {
                var connector = new OneClickConnector();
                Assert.True(connector.ConnectToOneClickServer("127.0.0.1", server.Port.ToString()));

                var receipts = connector.GetPatientReceiptList(new DateTime(2026, 12, 24));
                Assert.Equal(new[] { "1001", "3003" }, receipts.Select(r => r.pntuid));
                // A date with no receipts gives an empty list, not null. Null is what the second
                // test gets while the connector is not connected.
                Assert.Empty(connector.GetPatientReceiptList(new DateTime(2020, 1, 1)));

                Assert.Equal(new[] { "1001", "2002" }, connector.SearchPatientByNameOrChartNum("Kim").Select(p => p.pntuid));
                Assert.Equal("김하나", connector.SearchPatientByNameOrChartNum("김").Single().pntname);
                // Both 1001 and 10012 come back; only the exact chart number is kept.
                Assert.Equal("Kim Minsu", connector.SearchPatientByChartNum("1001").pntname);
                Assert.Null(connector.SearchPatientByChartNum("100"));
                Assert.Equal(ServerErrorType.None, connector.ServerError);
            }
            using (var server = StubServer.StartOnFreePort(WebConnectUtilityTests.LongNameDataFile()))
            {
                var connector = new OneClickConnector();
                Assert.True(connector.ConnectToOneClickServer("127.0.0.1", server.Port.ToString()));
                Assert.Equal(WebConnectUtilityTests.LongName, connector.SearchPatientByNameOrChartNum("가").Single().pntname);
            }
        }

        [Fact]
        public void NotConnected_ReceiptsNull_SearchRetriesAndRecordsFailure()
        {
            // Starting and then disposing a server leaves a port on which nothing listens, so the
            // connect below fails.
            var server = StubServer.StartOnFreePort();
            int port = server.Port;
            server.Dispose();
            var connector = new OneClickConnector();
            Assert.False(connector.ConnectToOneClickServer("127.0.0.1", port.ToString()));
            Assert.Null(connector.GetPatientReceiptList(DateTime.Today));
            Assert.Null(connector.SearchPatientByNameOrChartNum("Kim"));
            Assert.Equal(ServerErrorType.ConnectionFailed, connector.ServerError);
            Assert.Null(connector.SearchPatientByChartNum("1001"));

            using (var again = new StubServer(port))
            {
                again.Start();
                // No second ConnectToOneClickServer call is made, yet this search succeeds, sets
                // IsConnected and clears the error, so the search reconnects by itself.
                Assert.Equal("1001", connector.SearchPatientByChartNum("1001").pntuid);
                Assert.True(connector.IsConnected);
                Assert.Equal(ServerErrorType.None, connector.ServerError);
            }
        }
    }
}
