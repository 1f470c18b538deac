/*
 * Holds the relative REST paths for the imaging server and the waiting-room board server, and
 * turns a connection type into a full address by appending the matching path to a base URL. Many
 * paths carry placeholders from {0} to {2} that stay unfilled here. GetJsonDataCode fills them
 * with string.Format, sends a GET request and returns the open response, and GetJsonData reads
 * that response as UTF-8 text and closes it. GetInstanceUID picks the middle instance from an XML
 * listing, and CheckDirectory checks for a folder and creates it on request.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using LogModule;
using WebDataModule;
using System.Net;

namespace WebServerModule
{
    /// <summary>
    /// Every member is a constant or a static method, so the class holds no state and is used
    /// without an instance.
    /// </summary>
    public class WebConnectUtility
    {
        #region *** Connect ***

        /// <summary>
        /// 連線伺服器
        /// </summary>
        public const string CONNECTTOSERVER = "echo/json/message/{0}";
        #endregion

        #region *** Patient ***

        /// <summary>
        /// 建立病患
        /// </summary>
        private const string CREATEPATIENT = "patient/json/register";
        /// <summary>
        /// 取得病患列表(POST)
        /// </summary>
        private const string PATIENTSEARCHALL = "patient/json/search/all";
        /// <summary>
        /// 用意義UID取得病患資訊
        /// </summary>
        private const string GETPATIENTBYSTUDYUID = "query_uid/json/get/patient_uid?study_uid={0}";
        /// <summary>
        /// 搜尋病患(by ID)
        /// </summary>
        private const string SEARCHPATIENTBYUID = "patient/json/get/uid/{0}";
        /// <summary>
        /// 搜尋病患(by ChartID)
        /// </summary>
        private const string SEARCHPATIENTBYCHARTID = "patient/json/search/chart/id?param={0}";
        /// <summary>
        /// 搜尋病患(By PatientName)
        /// </summary>
        private const string SEARCHPATIENTBYNAME = "patient/json/search/uids/token/params?token={0}&from={1}&to={2}";
        #endregion

        #region *** Study ***

        /// <summary>
        /// 為病患建立研究
        /// </summary>
        private const string CREATESTUDY = "study/json/register/patient/uid/{0}";
        /// <summary>
        /// 搜尋病患以及其研究(By ChartID)
        /// </summary>
        private const string SEARCHSTUDY = "study/json/search/patient/{0}";
        /// <summary>
        /// 用病患UID搜尋所有研究
        /// </summary>
        private const string SEARCHSTUDYBYPATIENID = "study/json/search/patient/uid/{0}";
        /// <summary>
        /// 用意義UID取得研究資訊
        /// </summary>
        private const string GETSTUDYUIDBYSERIESUID = "query_uid/json/get/study_uid?series_uid={0}";
        /// <summary>
        /// 搜尋研究(by Series UID)
        /// </summary>
        private const string SEARCHSTUDYBYUID = "study/json/get/uid/{0}";
        /// <summary>
        /// 刪除研究
        /// </summary>
        private const string DELETESTUDY = "study/json/delete/{0}";
        #endregion

        #region *** Series ***

        #region *** Series Rest API

        /// <summary>
        /// 為研究建立序列
        /// </summary>
        private const string CREATESERIES = "series/json/register/study/uid/{0}";
        /// <summary>
        /// 搜尋研究下的序列
        /// </summary>
        private const string SEARCHSERIES = "series/json/search/param?s_uid={0}&mf={1}";
        /// <summary>
        /// 搜尋序列(by Series UID)
        /// </summary>
        private const string SEARCHSERIESBYUID = "series/json/get/ext/param?s_uid={0}&exclude_deleted=0";
        /// <summary>
        /// 搜尋序列(By Study UID)
        /// </summary>
        private const string SEARCHSERIESUID = "series/json/search/uid/param?s_uid={0}&mf={1}";
        /// <summary>
        /// 修改序列(update Series)
        /// </summary>
        private const string MODIFYSERIES = "series/json/modify/updated_info_and_uploaded_instances";
        /// <summary>
        /// Shorter modify path reached through ConnectType.ModifySeries2; like MODIFYSERIES, it has
        /// no placeholder.
        /// </summary>
        private const string MODIFYSERIES2 = "series/json/modify";
        /// <summary>
        /// 刪除序列
        /// </summary>
        private const string DELETESERIES = "series/json/delete/{0}";

        #endregion
        #region *** Instance Downlaode Rest API
        /// <summary>
        /// 搜尋病患以及其研究(By ChartID)
        /// </summary>
        private const string SEARCHINSTANCE = "study/json/search/patient/{0}";
        /// <summary>
        /// 下載影像圖檔
        /// </summary>
        private const string DOWNLOADINSTANCE = "download_instance/instance/uid/{0}";
        /// <summary>
        /// 下載影像圖檔
        /// </summary>
        private const string DOWNLOADINSTANCEJPG = "download_instance/instanceJPG/uid/{0}";
        /// <summary>
        /// Reached through ConnectType.DownloadInstanceConfig; the uid goes into the query string.
        /// </summary>
        private const string DOWNLOADINSTANCECONFIG = "download_instance/instance/config/uid/param?uid={0}";
        /// <summary>
        /// XPath used by GetInstanceUID rather than a REST path; it matches every instance element
        /// that is a child of an instances element anywhere in the document.
        /// </summary>
        private const string INSTANCENODE = "//instances/instance";
        /// <summary>
        /// Public and absent from GetConnectStr, so a caller appends it to the base address and
        /// fills {0} itself; the type value is fixed at 1.
        /// </summary>
        public const string DOWNLOADINSTANCETHUMBNAIL = "download_instance/instance/thumb/params?uid={0}&type=1";
        #endregion
        #region *** Instance UPLOAD Rest API
        /// <summary>
        /// 取得上傳影像圖 Config
        /// 影像圖檔 Rest API URL
        /// </summary>
        private const string UPLOADINSTANCECONFIG = "upload_instance/instance/config/uid/param?uid={0}";
        ///上傳影像圖
        private const string UPLOADINSTANCEIMAGE = "upload_instance/instance/uid/{0}";
        /// <summary>
        /// Separate streamed-upload path, reached through ConnectType.UploadInstanceImageMax.
        /// </summary>
        private const string UPLOADINSTANCEIMAGEMAX = "upload_instance_with_streamed/instance/uid/{0}";
        /// <summary>
        /// Takes the uid as {0} and a size as {1}.
        /// </summary>
        private const string UPLOADINSTANCETHUMBNAIL = "upload_instance/instance/thumb/uid/param?uid={0}&size={1}";
        /// <summary>
        /// Delete path under ext_instance, reached through ConnectType.DeleteInstance.
        /// </summary>
        private const string DELETEINSTANCE = "ext_instance/json/delete/{0}";
        #endregion
        #endregion
        #region *** Account ***

        /// <summary>
        /// 檢查密碼
        /// </summary>
        private const string CHECKPASSWORD = "account/json/check/valid/param";

        #endregion

        #region *** Clinic ***

        /// <summary>
        /// 取得診所資訊
        /// </summary>
        private const string GETCLINICINFO = "clinic/json/get";

        #endregion

        #region *** Server ***

        /// <summary>
        /// Get server Version
        /// </summary>
        private const string GETSERVERVERSION = "misc/json/server/version";

        #endregion


        #region Request Method 請求伺服器的方式
        /// <summary>
        /// 請求伺服器的方式:POST
        /// </summary>
        public const string REQUESTPOST = "POST";
        #endregion

        /// <summary>
        /// 取得連線字串
        /// </summary>
        public static string GetConnectStr(string serverUrl, ConnectType connectType)
        {
            // Each case appends one constant to serverUrl without adding a separator, so serverUrl
            // must end with a slash; placeholders are left for the caller to fill.
            switch (connectType)
            {
                case ConnectType.ConnectWebServer:
                    return serverUrl + CONNECTTOSERVER;
                case ConnectType.CreatePatient:
                    return serverUrl + CREATEPATIENT;
                case ConnectType.SearchPatientAll:
                    return serverUrl + PATIENTSEARCHALL;
                case ConnectType.SearchPatientByStudyUID:
                    return serverUrl + GETPATIENTBYSTUDYUID;
                case ConnectType.SearchPatientByID:
                    return serverUrl + SEARCHPATIENTBYUID;
                case ConnectType.SearchPatientByChart:
                    return serverUrl + SEARCHPATIENTBYCHARTID;
                case ConnectType.SearchPatientByName:
                    return serverUrl + SEARCHPATIENTBYNAME;

                case ConnectType.CreateStudy:
                    return serverUrl + CREATESTUDY;
                case ConnectType.SearchStudy:
                    return serverUrl + SEARCHSTUDY;
                case ConnectType.SearchStudyByPatienUID:
                    return serverUrl + SEARCHSTUDYBYPATIENID;
                case ConnectType.SearchStudyByStudyUID:
                    return serverUrl + SEARCHSTUDYBYUID;
                case ConnectType.SearchStudyBySeriesUID:
                    return serverUrl + GETSTUDYUIDBYSERIESUID;
                case ConnectType.DeleteStudy:
                    return serverUrl + DELETESTUDY;

                case ConnectType.CreateSeries:
                    return serverUrl + CREATESERIES;
                case ConnectType.SearchSeries:
                    return serverUrl + SEARCHSERIES;
                case ConnectType.SearchSeriesBySeriesUID:
                    return serverUrl + SEARCHSERIESBYUID;
                case ConnectType.SearchSeriesByStudyUID:
                    return serverUrl + SEARCHSERIESUID;
                case ConnectType.ModifySeries:
                    return serverUrl + MODIFYSERIES;
                case ConnectType.ModifySeries2:
                    return serverUrl + MODIFYSERIES2;
                case ConnectType.DeleteSeries:
                    return serverUrl + DELETESERIES;

                // Returns the same path text as SEARCHSTUDY.
                case ConnectType.SearchInstance:
                    return serverUrl + SEARCHINSTANCE;

                case ConnectType.DownloadInstanceJPG:
                    return serverUrl + DOWNLOADINSTANCEJPG;
                case ConnectType.DownloadInstance:
                    return serverUrl + DOWNLOADINSTANCE;
                case ConnectType.DownloadInstanceConfig:
                    return serverUrl + DOWNLOADINSTANCECONFIG;

                case ConnectType.UploadInstanceConfig:
                    return serverUrl + UPLOADINSTANCECONFIG;
                case ConnectType.UploadInstance:
                    return serverUrl + UPLOADINSTANCEIMAGE;
                case ConnectType.UploadInstanceImageMax:
                    return serverUrl + UPLOADINSTANCEIMAGEMAX;
                case ConnectType.UploadInstanceThumbnail:
                    return serverUrl + UPLOADINSTANCETHUMBNAIL;

                case ConnectType.DeleteInstance:
                    return serverUrl + DELETEINSTANCE;

                case ConnectType.CheckPassword:
                    return serverUrl + CHECKPASSWORD;

                case ConnectType.GetClinicInfo:
                    return serverUrl + GETCLINICINFO;

                case ConnectType.GetServerVersion:
                    return serverUrl + GETSERVERVERSION;

                // Any ConnectType without a case here, including members added to the enum later,
                // throws NotImplementedException instead of returning a partial address.
                default:
                    throw new NotImplementedException("WebConnector.GetConnectStr result is empty");
            }
        }

        #region *** OneClick ***

        /// <summary>
        /// 連線診間端看板伺服器
        /// </summary>
        private const string ONECLICKCONNECTTOSERVER = "REST/echo/value";

        #region PatientSearch
        /// <summary>
        /// 查詢診間端看板接收名單
        /// </summary>
        private const string SEARCHRECEIPTPATIENT = "REST/accept/interface?sdate={0}";
        /// <summary>
        /// 透過病歷號取得病患資料
        /// </summary>
        private const string SEARCHONECLICKPATIENTBYCHARTID = "REST/outinterface?sendtype=12&keyword={0}";
        /// <summary>
        /// 透過姓名取得病患資料
        /// </summary>
        private const string SEARCHONECLICKPATIENTBYPATIENTNAME = "REST/outinterface?sendtype=12&keyword={0}";
        #endregion

        #endregion 

        #region *** OneClick ***
        public const string ONE2PASSWORDACCOUNT = "admin";

        #endregion 

        //取得OneClick Url
        public static string GetOneClickConnectStr(string serverUrl, OneClickConnectType connectType)
        {
            // SearchPatientByChartID and SearchPatient resolve to identical path text, so chart
            // searches and name searches send the same keyword query.
            switch (connectType)
            {
                case OneClickConnectType.ConnectWebServer:
                    return serverUrl + ONECLICKCONNECTTOSERVER;
                case OneClickConnectType.SearchByDate:
                    return serverUrl + SEARCHRECEIPTPATIENT;
                case OneClickConnectType.SearchPatientByChartID:
                    return serverUrl + SEARCHONECLICKPATIENTBYCHARTID;
                case OneClickConnectType.SearchPatient:
                    return serverUrl + SEARCHONECLICKPATIENTBYPATIENTNAME;
                // Any unhandled OneClickConnectType throws instead of returning an address.
                default:
                    throw new NotImplementedException("WebConnector.GetOneClickConnectStr result is empty");
            }
        }

        #region ***************************************

        /// <summary>
        /// 取得資料內容
        /// </summary>
        public static string GetJsonData(string serverUrl, ConnectType connectType,
                                         object key1 = null, object key2 = null, object key3 = null)
        {
            HttpWebResponse response = null;

            try
            {
                // GetJsonDataCode builds and sends the request; this method owns the returned
                // response and closes it in finally.
                response = GetJsonDataCode(serverUrl, connectType, key1, key2, key3);
                Stream resStream = response.GetResponseStream();
                //針對中文編碼處理
                int readByte = 0;
                byte[] buffer = new byte[1024 * 4];
                StringBuilder strBuilder = new StringBuilder();
                Decoder decoder = Encoding.UTF8.GetDecoder();
                char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
                // Reads until Read returns 0, decoding each block of up to 4096 bytes as UTF-8 and
                // appending it to the builder. The decoder keeps a character split at a block edge
                // until its last bytes arrive.
                do
                {
                    readByte = resStream.Read(buffer, 0, buffer.Length);
                    if (readByte == 0)
                        continue;
                    strBuilder.Append(chars, 0, decoder.GetChars(buffer, 0, readByte, chars, 0));
                } while (readByte > 0);
                return strBuilder.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on failure, so the response is closed even when reading
                // throws.
                if (response != null) response.Close();
            }
        }

        /// <summary>
        /// 取得回應狀態碼
        /// </summary>
        public static HttpWebResponse GetJsonDataCode(string serverUrl, ConnectType connectType,
                                                      object key1 = null, object key2 = null, object key3 = null)
        {
            try
            {
                // Fills up to three placeholders from key1, key2 and key3; null keys become empty
                // text and extra keys are ignored. For example, SEARCHPATIENTBYNAME with only key1
                // set gives from= and to= with no values.
                string conectStr = string.Format(GetConnectStr(serverUrl, connectType), key1, key2, key3);
                if (string.IsNullOrEmpty(conectStr))
                {
                    throw new NotImplementedException("WebConnector.GetConnectStr result is empty");
                }


                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(conectStr);
                request.Proxy = null;

                // The caller must close the returned response; GetResponse throws WebException for
                // error status codes, and that exception is passed on to the caller.
                return (HttpWebResponse)request.GetResponse();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Logged on every exit, whether the request succeeded or threw.
                LogModule.Log.Debug("Finish GetJsonDataCode");
            }
        }

        /// <summary>
        /// 取得圖檔檔名
        /// </summary>
        public static string GetInstanceUID(string instanceUIDs)
        {
            // Null or empty input is logged and answered with null before any XML parsing.
            if (string.IsNullOrEmpty(instanceUIDs))
            {
                LogModule.Log.Debug("The series instanceUIDs is empty. Skip to add instance thumbnail");
                return null;
            }

            try
            {
                LogModule.Log.Debug("GetInstanceUID : " + instanceUIDs);
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(instanceUIDs);
                // Collects every instance element under an instances element, in document order.
                XmlNodeList instanceNodes = xdoc.SelectNodes(INSTANCENODE);

                //取中間的InstanceUID、Path
                int index = instanceNodes.Count / 2;
                // Integer division picks the middle node: 5 nodes give index 2, the third node,
                // and 4 nodes also give index 2, the third of four. With no nodes, index 0 yields
                // a null node, the attribute access throws, and the catch returns null. A node
                // without a value attribute ends the same way.
                return instanceNodes[index].Attributes["value"].Value;
            }
            catch (Exception ex)
            {
                // Malformed XML also lands here and returns null.
                LogModule.Log.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 檢查路徑是否存在
        /// </summary>
        public static bool CheckDirectory(string dir, bool isCreated = true)
        {
            // Returns true when the folder exists or was just created, and false only when it is
            // missing and isCreated is false; errors from CreateDirectory are not caught and reach
            // the caller.
            bool rtn = Directory.Exists(dir);
            if (!rtn && isCreated == true)
            {
                Directory.CreateDirectory(dir);
                return true;
            }
            return rtn;
        }
        #endregion

    }
}
