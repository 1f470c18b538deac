/*
 * The imaging web server connector that ServerManager creates, shares and drops. Its callers only
 * create it; the requests themselves go through the static WebConnectUtility.
 */
namespace WebServerModule
{
    public class WebConnetor
    {
    }
}
