namespace Cloud
{
    /// <summary>
    /// Configuration of a game's cloud: the product it speaks for, its services' addresses and API
    /// versions, and how requests are sent.
    /// </summary>
    public abstract class Config
    {
        // the configuration's own service; the service actually used is a setting (WebService)
        public ServiceType ServiceType { get; set; }

        public string URL_Chat { get; set; }
        public string URL_Proxy { get; set; }
        public string URL_ProxyChat { get; set; }

        public string ProductID { get; set; }
        public string ProductIDShort { get; set; }

        // requests are sent gzip-compressed
        public bool UseCompression { get; set; }
        public bool SendKeepAlive { get; set; }

        public abstract string AppVersion { get; }

        public abstract string ApiVersion(ServiceType service);

        // host[:port] of the service
        public abstract string URL_Base(ServiceType service);
    }
}
