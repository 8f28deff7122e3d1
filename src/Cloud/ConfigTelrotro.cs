/*
 * Supplies the cloud client's per-game settings: the constructor fixes the product identifiers,
 * selects the Real service type and turns off compression and keep-alive, while the overrides
 * choose the API version and base address for each service type. AppVersion reads the build
 * version and falls back to an empty string when no build info instance exists.
 */
namespace Cloud
{
    /// <summary>
    /// Конфигурация Cloud для игры ...
    /// </summary>
    public class ConfigTelrotro : Config
    {
        public const string API_VERSION = "v1";

        public ConfigTelrotro()
        {
            ServiceType = ServiceType.Real;

            URL_Chat = string.Empty;
            URL_Proxy = string.Empty;
            URL_ProxyChat = string.Empty;

            ProductID = "Telrotro";
            ProductIDShort = "telrotro";

            UseCompression = false;
            SendKeepAlive = false;
        }

        public override string AppVersion
        {
            get { return BuildInfo.Instance == null ? string.Empty : BuildInfo.Version.Version(); }
        }

        public override string ApiVersion(ServiceType service)
        {
            // Only the Test service gets the dev API version; Development, Real and Localhost all
            // use API_VERSION.
            return service == ServiceType.Test ? "v1dev" : API_VERSION;
        }

        public override string URL_Base(ServiceType service)
        {
            var url = string.Empty;
            switch (service)
            {
                case ServiceType.Development:
                    url = string.Empty;
                    break;
                case ServiceType.Real:
                    url = string.Empty;
                    break;
                case ServiceType.Test:
                    url = string.Empty;
                    break;
                case ServiceType.Localhost:
                     url = "localhost:8888";
                    break;
            }
            return url;
        }
    }
}
