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

        internal static readonly string LongName = new string('가', 3000);

        internal static string LongNameDataFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            // Each call writes a new, uniquely named temp file that holds one patient and no
            // receipts list.
            File.WriteAllText(path, "{\"patients\":[{\"pntuid\":\"4004\",\"pntname\":\"" + LongName + "\"}]}");
            return path;
        }

        [Fact]
        public void ConnectStrings_AppendPathToBase_AndUnknownTypeThrows()
        {
            Assert.Equal("http://h/patient/json/search/chart/id?param={0}",
                WebConnectUtility.GetConnectStr("http://h/", ConnectType.SearchPatientByChart));
            Assert.Equal("http://h/REST/accept/interface?sdate={0}",
                WebConnectUtility.GetOneClickConnectStr("http://h/", OneClickConnectType.SearchByDate));
            Assert.Equal("http://h/study/json/get/uid/{0}",
                WebConnectUtility.GetConnectStr("http://h/", ConnectType.SearchStudyByStudyUID));
            Assert.Equal("http://h/query_uid/json/get/study_uid?series_uid={0}",
                WebConnectUtility.GetConnectStr("http://h/", ConnectType.SearchStudyBySeriesUID));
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
            // Korean text of 3 bytes a character spans the 4096-byte block edges.
            using (var server = StubServer.StartOnFreePort(LongNameDataFile()))
                Assert.Contains(LongName, WebConnectUtility.GetJsonData(string.Format("http://127.0.0.1:{0}/", server.Port), ConnectType.SearchPatientAll));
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
            // With four values a to d, the expected middle value is c, the one at index 2.
            Assert.Equal("c", WebConnectUtility.GetInstanceUID(
                "<r><instances><instance value=\"a\"/><instance value=\"b\"/><instance value=\"c\"/><instance value=\"d\"/></instances></r>"));
            // Null for empty text, for XML that does not parse, for no instance elements and for
            // an instance without a value attribute.
            Assert.Null(WebConnectUtility.GetInstanceUID(""));
            Assert.Null(WebConnectUtility.GetInstanceUID("<instances><instance"));
            Assert.Null(WebConnectUtility.GetInstanceUID("<instances/>"));
            Assert.Null(WebConnectUtility.GetInstanceUID("<instances><instance/></instances>"));
        }

        [Fact]
        public void CheckDirectory_ExistsCreatesOrNot()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Passing false only checks, so a missing folder gives false and is not created. The
            // default call creates the folder and gives true.
            Assert.False(WebConnectUtility.CheckDirectory(dir, false));
            Assert.False(Directory.Exists(dir));
            Assert.True(WebConnectUtility.CheckDirectory(dir));
            Assert.True(Directory.Exists(dir));
            Assert.True(WebConnectUtility.CheckDirectory(dir, false));
            Directory.Delete(dir);
        }
    }
}
