namespace Cloud
{
    /// <summary>
    /// Result of a cloud request: the HTTP status that the service answered, or the transport
    /// failure.
    /// </summary>
    public enum E_HttpResultCode
    {
        None = 0,
        OK = 200,
        BadRequest = 400,
        RequestTimeout = 408,
        ServiceUnavailable = 503,
    }
}
