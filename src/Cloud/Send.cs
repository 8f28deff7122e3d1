namespace Cloud
{
    public static class Send
    {
        /// <summary>
        /// Whether a request reads from (Get) or writes to (Post) the service; the service checks
        /// it against the action.
        /// </summary>
        public enum Method
        {
            Get,
            Post,
        }
    }
}
