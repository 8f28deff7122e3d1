namespace CloudAction.Settings
{
    /// <summary>
    /// Загрузить настроек со облака
    /// </summary>
    /// <remarks>
    /// Request : {SETTINGS TYPE, LOCAL CRC}
    /// Response: [{SETTINGS JSON, CLOUD CRC} | {0, CLOUD CRC} ]
    /// </remarks>
    public class Fetch<T> : Simple where T : new()
    {
        /// <summary>
        /// Passed unchanged to the request; null makes the request use the configured app version.
        /// </summary>
        private string m_AppVersion;// выбор данных(режим)

        /// <summary>
        /// Загрузка настроек с ожиданием ответа перед продолжением
        /// выполнения кода
        /// </summary>
        /// <param name="cachedVersion">Кэшированная версия настроек</param>
        /// <param name="appVersion">Версия приложения (для выборки данных)
        /// (при null - версия приложения, при 1.0.0 - без учета приложения)</param>
        public Fetch(long cachedVersion, string appVersion = null)
            : this(cachedVersion, -1, 5, appVersion) { }
        /// <summary>
        /// Загрузка настроек с ожиданием ответа перед продолжением
        /// выполнения кода
        /// </summary>
        /// <param name="cachedVersion">Кэшированная версия настроек</param>
        /// <param name="timeout">Максимальное время ожидания ответа</param>
        /// <param name="maxSendTimes">Количество попыток отправки запроса</param>
        /// <param name="appVersion">Версия приложения (для выборки данных)
        /// (при null - версия приложения, при 1.0.0 - без учета приложения)</param>
        public Fetch(long cachedVersion, float timeout, int maxSendTimes, string appVersion = null)
            : base(timeout, maxSendTimes)
        {
            CachedVersion = cachedVersion;
            m_AppVersion = appVersion;
        }

        /// <summary>
        /// Полученные настройки 
        /// </summary>
        public T Settings { get; private set; }

        /// <summary>
        /// Кэшированная версия настроек
        /// </summary>
        public long CachedVersion { get; private set; }

        /// <summary>
        /// Версия загруженных настроек
        /// </summary>
        public long Version { get; private set; }

        protected override object HttpData
        {
            // The settings type is identified by the short class name of T, so renaming T changes
            // which settings the server returns.
            get { return CloudRequest.Settings.GetSettings(typeof(T).Name, CachedVersion, m_AppVersion); }
        }

        protected override void OnSuccess()
        {
            base.OnSuccess();

            // The cast throws if the response has no "Version" entry.
            Version = (long)ResultData["Version"];
            // Equal versions mean the cached copy is current, and Settings is left untouched
            // (default on a fresh instance).
            if (Version != CachedVersion)
                Settings = ResultData.HasValue("Settings") ?
                    LitJson.JsonMapper.ToObject<T>(ResultData["Settings"].ToJson()) : default(T);
        }
    }
}
