namespace Cloud
{
    /// <summary>
    /// The cloud services a configuration can address (Config.URL_Base).
    /// </summary>
    public enum ServiceType
    {
        Real,
        Development,
        Test,
        Localhost,
    }
}
