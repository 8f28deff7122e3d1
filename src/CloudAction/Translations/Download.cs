namespace CloudAction.Translations
{
    /// <summary>
    /// На основе данных из ответа заполняет свойст Records значениями 
    /// (Индекс и Текст), если CRС локальных данных и полученных отличаются.
    /// </summary>
    /// <remarks>
    /// Request : {Kind, CRC}
    /// Response: [{CRC, Texts[{Index, Text}]}]
    /// </remarks>
    public class Download : Simple
    {
        public readonly string Kind; // выбор данных

        /// <summary>
        /// Загрузка записей перевода
        /// с ожиданием ответа перед продолжением
        /// выполнения кода.
        /// </summary>
        /// <param name="kind"> Вид загружаемых записей </param>
        /// <param name="crc"> CRC32 локального списка записей </param>
        /// <param name="timeout"> Максимальное время ожидания ответа </param>
        /// <param name="maxSendTimes"> Количество попыток отправки запроса </param>
        /// <param name="appVersion"> Версия приложения (для выборки данных) </param>
        public Download(string kind, long crc, float timeout = -1, int maxSendTimes = 5, string appVersion = null)
            : base(timeout, maxSendTimes)
        {
            Kind = kind;
            CRC = crc;
            m_AppVersion = appVersion;
        }

        /// <summary>
        /// CRC32 для списка записей
        /// </summary>
        public long CRC { get; private set; }

        /// <summary>
        ///  Полученный список записей, если они были получены
        /// </summary>
        public TextDatabase.Record[] Records { get; private set; }

        private string m_AppVersion;// выбор данных(режим)

        protected override object HttpData
        {
            get { return CloudRequest.Translations.GetTranslation(Kind, CRC, m_AppVersion); }
        }

        protected override void OnSuccess()
        {
            // The CRC from the response replaces the local one, so after success CRC describes the
            // server copy even when no texts came back.
            CRC = (long)ResultData.TryGet("CRC", LitJson.JsonType.Long);

            // A missing "Texts" key leaves Records null, which callers can read as "local data is
            // current".
            var textsJData = ResultData.HasValue("Texts") ? ResultData["Texts"] : null;

            if (textsJData != null)
            {
                // The array is sized from the entry count so each key/value pair fills one slot in
                // iteration order.
                Records = new TextDatabase.Record[textsJData.Count];
                var i = 0;

                foreach (var pair in textsJData)
                {
                    // Each key must be a decimal integer; int.Parse throws on any other key and
                    // aborts filling the array.
                    Records[i] = new TextDatabase.Record { Index = int.Parse(pair.Key), Text = (string)pair.Value };
                    i++;
                }
            }
        }
    }
}
