/*
 * Requests the product index, sending the cached index version and an optional app version, and on
 * success reads the returned Version. DLCVersion and the four product lists are read only when
 * Version differs from CachedVersion. When the versions match they are left unset, which is 0 and
 * null on a fresh instance.
 */
using System.Collections.Generic;

namespace CloudAction.ProductIndex
{
	public class Fetch : Simple
    {
        string m_AppVersion;

		public Fetch(long cachedVersion, float timeout = -1f, int maxSendTimes = 5, string appVersion = null) : base(timeout, maxSendTimes)
		{
			CachedVersion = cachedVersion;
            m_AppVersion = appVersion;
		}

		public long CachedVersion { get; private set;}
		public long Version { get; private set; }
        public int DLCVersion { get; private set; }
        public List<BargainInfo> BargainInfo { get; private set; }
        public List<ModelInfo> ModelInfo { get; private set; }
        public List<StickerInfo> StickerInfo { get; private set; }
        public List<PaintInfo> PaintInfo { get; private set; }

        protected override object HttpData { get { return CloudRequest.ProductIndex.GetProductIndex(CachedVersion, m_AppVersion); } }

        protected override void OnSuccess()
        {
            base.OnSuccess();

            // Version is read without a HasValue check, unlike the lists below, so the reply must
            // carry it.
            Version = (long)ResultData["Version"];

            if (Version != CachedVersion)
            {
                DLCVersion = (int)ResultData["DLCVersion"];

                // Each list is optional: an absent key gives null rather than an empty list.
                BargainInfo = ResultData.HasValue("BargainInfo") ? ResultData["BargainInfo"].GetValue<List<BargainInfo>>() : null;
                ModelInfo = ResultData.HasValue("ModelInfo") ? ResultData["ModelInfo"].GetValue<List<ModelInfo>>() : null;
                StickerInfo = ResultData.HasValue("StickerInfo") ? ResultData["StickerInfo"].GetValue<List<StickerInfo>>() : null;
                PaintInfo = ResultData.HasValue("PaintInfo") ? ResultData["PaintInfo"].GetValue<List<PaintInfo>>() : null;
            }
        }
	}
}
