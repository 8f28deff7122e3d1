using System;

using UnityEngine;

/// <summary>
/// Settings for current offers in shop
/// </summary>
[Serializable]
public class ShopSettings
{
    /// <summary>
    /// Describes product offer
    /// </summary>
    [Serializable]
    public struct ProductOffer
    {
        /// <summary>
        /// InAppPurchase package name
        /// </summary>
        public string PackageName;

        /// <summary>
        /// Amount of discount in percents
        /// </summary>
        public float Sale;

        /// <summary>
        /// Text ID on server (see TextDatabase.asset)
        /// </summary>
        [LocalizedTextID()]
        public int TextId;

        /// <summary>
        /// Offer expiration date
        /// </summary>
        public string Expires;


        /// <summary>
        /// Offer expiration date as <see cref="DateTime"/>
        /// </summary>
        public DateTime ExpiresDate
        {
            // The date is parsed on first access and cached in the struct. Reading through
            // Offers[i] caches into the array element, while a copied local caches only in the
            // copy.
            get
            {
                // An empty Expires yields default(DateTime). DateTime.Parse uses the current
                // culture and throws FormatException on text it cannot read.
                if (m_ExpiresDate == default(DateTime) && !string.IsNullOrEmpty(Expires))
                    m_ExpiresDate = DateTime.Parse(Expires);
                return m_ExpiresDate;
            }
        }

        /// @cond private
        DateTime m_ExpiresDate;
        /// @endcond
    }

    /// <summary>
    /// Current offers
    /// </summary>
    public ProductOffer[] Offers;

    /// <summary>
    /// Package name sort order
    /// </summary>
    public string[] SortOrderByPackageName;

    /// <summary>
    /// Construct default instance
    /// </summary>
    public ShopSettings()
    {
        // Offers and SortOrderByPackageName start as empty arrays rather than null, so callers can
        // iterate without a null check.
        Offers = new ProductOffer[0];
        SortOrderByPackageName = new string[0];
    }
}
