/*
 * Connection types of the imaging web server; WebConnectUtility.GetConnectStr maps each one to its
 * REST path.
 */
namespace WebDataModule
{
    /// <summary>
    /// GetConnectStr turns each member into a URL pattern with a {0} slot for the caller's key, and
    /// throws NotImplementedException for any value outside these members, such as a cast 999.
    /// Members take implicit numbers from 0 upward, so inserting one renumbers every later member.
    /// </summary>
    public enum ConnectType
    {
        ConnectWebServer,
        CreatePatient,
        SearchPatientAll,
        SearchPatientByStudyUID,
        SearchPatientByID,
        SearchPatientByChart,
        SearchPatientByName,
        CreateStudy,
        SearchStudy,
        SearchStudyByPatienUID,
        SearchStudyByStudyUID,
        SearchStudyBySeriesUID,
        DeleteStudy,
        CreateSeries,
        SearchSeries,
        SearchSeriesBySeriesUID,
        SearchSeriesByStudyUID,
        ModifySeries,
        ModifySeries2,
        DeleteSeries,
        SearchInstance,
        DownloadInstanceJPG,
        DownloadInstance,
        DownloadInstanceConfig,
        UploadInstanceConfig,
        UploadInstance,
        UploadInstanceImageMax,
        UploadInstanceThumbnail,
        DeleteInstance,
        CheckPassword,
        GetClinicInfo,
        GetServerVersion
    }
}
