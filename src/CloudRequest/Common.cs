using Cloud;

namespace CloudRequest
{
    /// <summary>
    /// Requests about the player and the service
    /// </summary>
    public class Common
    {
        /// <summary>
        /// The region of the player, as the service sees it ("country")
        /// </summary>
        public static object RegionInfo()
        {
            return new { action = "getRegionInfo", productId = CloudTelrotro.Config.ProductID, version = CloudTelrotro.Config.AppVersion, method = Send.Method.Get };
        }
    }
}
