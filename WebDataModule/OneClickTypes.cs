/*
 * Connection types, error states and JSON shapes of the waiting-room board (receipt) server used by
 * OneClickConnector.
 */
using System.Collections.Generic;

namespace WebDataModule
{
    public enum OneClickConnectType
    {
        ConnectWebServer,
        SearchByDate,
        SearchPatientByChartID,
        SearchPatient
    }

    public enum ServerErrorType
    {
        None,
        ConnectionFailed
    }

    /// <summary>
    /// One patient of the keyword search; pntuid is the chart number.
    /// </summary>
    public class OneClickPatientData
    {
        public string pntuid { get; set; }
        public string pntname { get; set; }
    }

    /// <summary>
    /// One entry of a date's receipt list.
    /// </summary>
    public class OneClickReceiptPatientData
    {
        public string pntuid { get; set; }
        public string pntname { get; set; }
        public string sdate { get; set; }
    }

    /// <summary>
    /// The Return member of a keyword search answer.
    /// </summary>
    public class OneClickPatientDataResult
    {
        public List<OneClickPatientData> ReturnObject { get; set; }
    }
}
