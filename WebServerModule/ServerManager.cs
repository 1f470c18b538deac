/*
 * Lazily creates one shared WebConnetor on the first Handle access or Load call; Dispose only
 * drops the reference, so the next Handle access builds a new instance.
 */
using WebDataModule;

namespace WebServerModule
{
    public static class ServerManager
    {
        static WebConnetor _handle;
        public static WebConnetor Handle
        {
            get
            {
                if (_handle == null)
                    _handle = new WebConnetor();
                return _handle;
            }
        }

        public static void Load()
        {
            if (_handle == null)
                _handle = new WebConnetor();
        }

        public static void Dispose()
        {
            if (_handle != null)
                _handle = null;
        }
    }
}
