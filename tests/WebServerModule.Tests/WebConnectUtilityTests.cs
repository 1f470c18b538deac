using System;
using System.IO;
using System.Net;
using ServerStub;
using WebDataModule;
using WebServerModule;
using Xunit;

namespace WebServerModule.Tests
{
    public class WebConnectUtilityTests : IDisposable
    {
        readonly StubServer _server = StubServer.StartOnFreePort();
        string Url => string.Format("http://127.0.0.1:{0}/", _server.Port);

        public void Dispose() => _server.Dispose();

        [Fact]
        public void ConnectStrings_AppendPathToBase_AndUnknownTypeThrows()
        {
            Assert.Equal("http://h/patient/json/search/chart/id?param={0}",
                WebConnectUtility.GetConnectStr("http://h/", ConnectType.SearchPatientByChart));
            Assert.Equal("http://h/REST/accept/interface?sdate={0}",
                WebConnectUtility.GetOneClickConnectStr("http://h/", OneClickConnectType.SearchByDate));
            Assert.Throws<NotImplementedException>(() => WebConnectUtility.GetConnectStr("http://h/", (ConnectType)999));
            Assert.Throws<NotImplementedException>(() => WebConnectUtility.GetOneClickConnectStr("http://h/", (OneClickConnectType)999));
        }

        [Fact]
        public void GetJsonData_FillsKeysAndReadsUtf8()
        {
            Assert.Contains("김하나", WebConnectUtility.GetJsonData(Url, ConnectType.SearchPatientAll));
            string byName = WebConnectUtility.GetJsonData(Url, ConnectType.SearchPatientByName, "Kim", 1, 2);
            Assert.Contains("Park Kim", byName);
            Assert.DoesNotContain("Kim Minsu", byName);
            Assert.Contains("\"1001\"", WebConnectUtility.GetJsonData(Url, ConnectType.SearchPatientByChart, "1001"));
            Assert.DoesNotContain("10012", WebConnectUtility.GetJsonData(Url, ConnectType.SearchPatientByChart, "1001"));
        }

        [Fact]
        public void GetJsonDataCode_PassesErrorStatusAsWebException()
        {
            using (var response = WebConnectUtility.GetJsonDataCode(Url, ConnectType.ConnectWebServer, "hi"))
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var ex = Assert.Throws<WebException>(() => WebConnectUtility.GetJsonData(Url, ConnectType.GetClinicInfo));
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)ex.Response).StatusCode);
        }

        [Fact]
        public void GetInstanceUID_PicksMiddleAndGivesNullOnBadInput()
        {
            Assert.Equal("c", WebConnectUtility.GetInstanceUID(
                "<r><instances><instance value=\"a\"/><instance value=\"b\"/><instance value=\"c\"/><instance value=\"d\"/></instances></r>"));
            Assert.Null(WebConnectUtility.GetInstanceUID(""));
            Assert.Null(WebConnectUtility.GetInstanceUID("<instances><instance"));
            Assert.Null(WebConnectUtility.GetInstanceUID("<instances/>"));
            Assert.Null(WebConnectUtility.GetInstanceUID("<instances><instance/></instances>"));
        }

        [Fact]
        public void CheckDirectory_ExistsCreatesOrNot()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Assert.False(WebConnectUtility.CheckDirectory(dir, false));
            Assert.False(Directory.Exists(dir));
            Assert.True(WebConnectUtility.CheckDirectory(dir));
            Assert.True(Directory.Exists(dir));
            Assert.True(WebConnectUtility.CheckDirectory(dir, false));
            Directory.Delete(dir);
        }
    }
}
