/*
 * Talks to the waiting-room board server over plain HTTP GET. A connect call stores the base
 * address and probes an echo path, and later requests build their addresses from that base through
 * WebConnectUtility.GetOneClickConnectStr. The connection flag and the last server error are
 * shared state: the two search methods clear the error, retry the probe when not connected, and
 * stop with null if the retry recorded ConnectionFailed. Responses are read as UTF-8 JSON text,
 * parsed dynamically, and then each patient is deserialized into a typed object. Failures are
 * logged and turned into null or false results instead of being thrown to the caller.
 */
using LogModule;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using WebDataModule;

namespace WebServerModule
{
    public class OneClickConnector
    {
        /// <summary>
        /// Shared instance exposed through Handle; the public constructor still allows separate
        /// instances, each with its own address and connection state.
        /// </summary>
        static readonly OneClickConnector _handle = new OneClickConnector();
        private string _serverUrl;
        private bool _isConnected;
        /// <summary>
        /// Set to ConnectionFailed only by RetryServerConnect and reset to None at the start of
        /// each search; ConnectToOneClickServer leaves it untouched.
        /// </summary>
        private ServerErrorType _serverError;

        public static OneClickConnector Handle
        {
            get { return _handle; }
        }
        public bool IsConnected
        {
            get { return _isConnected; }
        }

        public ServerErrorType ServerError
        {
            get { return _serverError; }
        }


        public OneClickConnector()
        {

        }

        public bool ConnectToOneClickServer(string hostAddress, string portNum)
        {
            // The trailing slash matters: endpoint paths are appended without a leading slash, so
            // the base address must end with one.
            this._serverUrl = string.Format("http://{0}:{1}/", hostAddress, portNum);
            // Must run before any other request, because every request address is built from
            // _serverUrl.
            this._isConnected = ConnectToServer();

            return this._isConnected;
        }
        /// <summary>
        /// 重試連線伺服器，並設定伺服器錯誤
        /// </summary>
        public void RetryServerConnect()
        {
            // Reuses the address stored by ConnectToOneClickServer; a failed probe records
            // ConnectionFailed, while a successful one leaves the current error value as it is.
            this._isConnected = this.ConnectToServer();
            if (!this._isConnected)
                this._serverError = ServerErrorType.ConnectionFailed;
        }

        public bool ConnectToServer()
        {
            bool isSucess = false;

            try
            {
                // The echo path has no placeholder, so string.Format returns it unchanged.
                string conectStr = string.Format(WebConnectUtility.GetOneClickConnectStr
                                               (this._serverUrl, OneClickConnectType.ConnectWebServer));
                if (string.IsNullOrEmpty(conectStr))
                {
                    throw new NotImplementedException("WebConnector.GetConnectStr result is empty");
                }
                HttpWebResponse response = null;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(conectStr);
                // A null proxy sends the request straight to the server without proxy discovery.
                request.Proxy = null;
                response = (HttpWebResponse)request.GetResponse();

                // Only status 200 counts as connected; GetResponse throws on most error statuses,
                // and the catch turns that into false.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    isSucess = true;
                }
                if (response != null) response.Close();
            }
            catch (Exception ex)
            {
                LogModule.Log.Error(ex);
                isSucess = false;
            }
            return isSucess;
        }

        /// <summary>
        /// 取得診間端看板接收名單
        /// </summary>
        public List<OneClickReceiptPatientData> GetPatientReceiptList(DateTime dateTime)
        {
            List<OneClickReceiptPatientData> receiptPatients = null;
            HttpWebResponse response = null;
            try
            {
                // Unlike the search methods, this does not retry the connection, so callers get
                // null until a connect call succeeds.
                if (!this.IsConnected)
                    return null;

                // The date fills the sdate query value as a four-digit year, two-digit month and
                // two-digit day joined by hyphens.
                string requestUrl = string.Format(WebConnectUtility.
                        GetOneClickConnectStr(this._serverUrl, OneClickConnectType.SearchByDate), dateTime.ToString("yyyy-MM-dd"));
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUrl);
                request.Proxy = null;
                response = (HttpWebResponse)request.GetResponse();

                //針對中文編碼處理
                dynamic dyData = JsonConvert.DeserializeObject(GetJsonData(response.GetResponseStream()));
                receiptPatients = new List<OneClickReceiptPatientData>();
                // Each element of the Result array is turned back into JSON text and deserialized
                // on its own, so one malformed entry is logged and skipped instead of discarding
                // the whole list.
                foreach (var p in dyData.Result)
                {
                    try
                    {
                        OneClickReceiptPatientData receiptPatient =
                            JsonConvert.DeserializeObject<OneClickReceiptPatientData>(Convert.ToString(p));
                        receiptPatients.Add(receiptPatient);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                }
                return receiptPatients;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // A request or parse failure yields null, which callers can tell apart from the
                // empty list returned when Result holds no entries.
                receiptPatients = null;
                return receiptPatients;
            }
            finally
            {
                // The response is closed here on every path, including the returns inside try.
                if (response != null)
                    response.Close();
            }
        }

        /// <summary>
        /// 透過病歷號、姓名取得病患資料
        /// </summary>
        public List<OneClickPatientData> SearchPatientByNameOrChartNum(string searchValue)
        {
            List<OneClickPatientData> patients = null;
            HttpWebResponse response = null;
            try
            {
                // Clearing the error first keeps a stale ConnectionFailed from an earlier call
                // from blocking this one when the connection is already up.
                this._serverError = ServerErrorType.None;
                if (!this.IsConnected)
                    this.RetryServerConnect();
                // Only a failed retry can set the error at this point, so this returns null
                // exactly when reconnecting failed.
                if (this._serverError != ServerErrorType.None)
                    return null;

                // searchValue is URL-encoded into the keyword query value.
                string requestUrl = string.Format(WebConnectUtility.
                    GetOneClickConnectStr(this._serverUrl, OneClickConnectType.SearchPatient), Uri.EscapeDataString(searchValue));

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUrl);
                request.Proxy = null;
                response = (HttpWebResponse)request.GetResponse();

                //針對中文編碼處理
                dynamic dyData = JsonConvert.DeserializeObject(GetJsonData(response.GetResponseStream()));

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // The Return member is converted to JSON text and parsed as
                    // OneClickPatientDataResult; patients stays null when there is no ReturnObject
                    // or the status is not 200.
                    string result = Convert.ToString(dyData.Return);
                    var jsonResult = JsonConvert.DeserializeObject<OneClickPatientDataResult>(result);
                    if (jsonResult != null && jsonResult.ReturnObject != null)
                    {
                        patients = new List<OneClickPatientData>();
                        patients.AddRange(jsonResult.ReturnObject);
                    }
                }
                return patients;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                patients = null;
                return patients;
            }
            finally
            {
                if (response != null)
                    response.Close();
            }
        }

        /// <summary>
        /// 透過病歷號取得病患資料
        /// </summary>
        public OneClickPatientData SearchPatientByChartNum(string chartNum)
        {
            List<OneClickPatientData> patients = null;
            HttpWebResponse response = null;
            try
            {
                this._serverError = ServerErrorType.None;
                if (!this.IsConnected)
                    this.RetryServerConnect();
                if (this._serverError != ServerErrorType.None)
                    return null;

                // Uses the same keyword query as the name search, so the server can return several
                // matches.
                string requestUrl = string.Format(WebConnectUtility.
                    GetOneClickConnectStr(this._serverUrl, OneClickConnectType.SearchPatient), Uri.EscapeDataString(chartNum));

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUrl);
                request.Proxy = null;
                response = (HttpWebResponse)request.GetResponse();

                //針對中文編碼處理
                dynamic dyData = JsonConvert.DeserializeObject(GetJsonData(response.GetResponseStream()));

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string result = Convert.ToString(dyData.Return);
                    var jsonResult = JsonConvert.DeserializeObject<OneClickPatientDataResult>(result);
                    if (jsonResult != null && jsonResult.ReturnObject != null)
                    {
                        patients = new List<OneClickPatientData>();
                        patients.AddRange(jsonResult.ReturnObject);
                    }
                    // Keeps only the patient whose pntuid equals chartNum exactly, and
                    // FirstOrDefault gives null when none match; for example, searching 123 when
                    // only 1234 comes back yields null.
                    return patients.Where(p => p.pntuid == chartNum).FirstOrDefault();
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return null;
            }
            finally
            {
                if (response != null)
                    response.Close();
            }
        }

        /// <summary>
        /// 取得Json格式數據流
        /// </summary>
        /// <param name="resStream">數據流</param>
        /// <returns></returns>
        private static string GetJsonData(Stream resStream)
        {
            try
            {
                int readByte = 0;
                byte[] buffer = new byte[1024 * 4];
                StringBuilder strBuilder = new StringBuilder();
                Decoder decoder = Encoding.UTF8.GetDecoder();
                char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
                // Reads 4096-byte blocks until Read returns 0; on 0, continue jumps to the loop
                // test, which ends the loop, so an empty block is never appended. The decoder keeps a
                // character split at a block edge until its last bytes arrive.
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
        }
    }
}
