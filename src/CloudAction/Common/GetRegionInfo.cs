/*
 * Requests region information from the cloud; after a successful reply that has a "country" value,
 * CoutryCode holds it, and otherwise it keeps the "ZZ" set by the constructor.
 */
using UnityEngine;
using CloudAction;
using CloudAction.Common;

namespace CloudAction.Common
{
	public class GetRegionInfo : Simple
	{
		public GetRegionInfo(float timeout = -1f) : base(timeout, 5)
        {
            CoutryCode = "ZZ";
        }

        public string CoutryCode
        {
            get;
            private set;
        }
        
        protected override object HttpData { get { return CloudRequest.Common.RegionInfo(); } }

        protected override void OnSuccess()
        {
            base.OnSuccess();
            if (ResultData.HasValue("country"))
            {
                CoutryCode = (string)ResultData["country"];
            }
        }		
	}
}
