using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

// Contains serialized information about each item in the product index

public class ProductIndex : MonoBehaviour
{
	public List<ModelInfo> m_ModelInfo;
	public List<BargainInfo> m_BargainInfo;
	public List<StickerInfo> m_StickerInfo;
	public List<PaintInfo> m_PaintInfo;

	/// <summary>
	/// Lazy getters guarantee a non-null list even when Unity left the serialized field unset.
	/// </summary>
	public List<ModelInfo> modelInfo
	{
		get
		{
			if (m_ModelInfo == null)
				m_ModelInfo = new List<ModelInfo>();
			return m_ModelInfo;
		}
	}

	public List<BargainInfo> bargainInfo
	{
		get
		{
			if (m_BargainInfo == null)
				m_BargainInfo = new List<BargainInfo>();
			return m_BargainInfo;
		}
	}

	public List<StickerInfo> stickerInfo
	{
		get
		{
			if (m_StickerInfo == null)
				m_StickerInfo = new List<StickerInfo>();
			return m_StickerInfo;
		}
	}

	public List<PaintInfo> paintInfo
	{
		get
		{
			if (m_PaintInfo == null)
				m_PaintInfo = new List<PaintInfo>();
			return m_PaintInfo;
		}
	}

	public string BargainInfoToJson()
	{
		return ProductInfoListToJson(bargainInfo);
	}

	public string ModelInfoToJson()
	{
		return ProductInfoListToJson(modelInfo);
	}

	public string PaintInfoToJson()
	{
		return ProductInfoListToJson(paintInfo);
	}
	
	public string StickerInfoToJson()
	{
		return ProductInfoListToJson(stickerInfo);
	}
	
	static string ProductInfoListToJson<T>(IList<T> productInfos) where T : ProductInfo
	{
		// NOTE: LitJson can't serialize references to UnityEngine.Object,
		// so the box art textures are saved off before serializing and restored afterwards

		Dictionary<T, Texture2D> savedBoxArts = new Dictionary<T, Texture2D>();

		for (int i = 0; i < productInfos.Count; i++)
		{
			// Dictionary keys compare by reference here, so the same info object listed twice
			// throws ArgumentException before anything is nulled or serialized.
			savedBoxArts.Add(productInfos[i], productInfos[i].BoxArt);
			// Cleared so JsonMapper sees no Texture2D reference; if ToJson throws, the textures
			// stay null because there is no finally block.
			productInfos[i].BoxArt = null;
		}
		
		string json = JsonMapper.ToJson(productInfos);

		// Restores each texture to the same object it was taken from, so list order does not
		// matter.
		foreach (KeyValuePair<T, Texture2D> kvp in savedBoxArts)
		{
			kvp.Key.BoxArt = kvp.Value;
		}
		
		return json;
	}
}

// This doesn't need to be another monobehavior. It just contains the overall index version

public sealed class ProductIndexVersion
{
	public int m_Version;
	public int m_CompatibleRevMin; // the min rev number this version of the package is compatible with
	public int m_CompatibleRevMax; // the max rev number this version of the package is compatible with

	public ProductIndexVersion()
	{
	}

	/// <summary>
	/// Copies the three ints, so the new instance shares nothing with the source.
	/// </summary>
	public ProductIndexVersion(ProductIndexVersion piv) : this(piv.m_Version, piv.m_CompatibleRevMin, piv.m_CompatibleRevMax){}

	public ProductIndexVersion(int version, int compatibleRevMin, int compatibleRevMax)
	{
		m_Version  = version;
		m_CompatibleRevMin = compatibleRevMin;
		m_CompatibleRevMax = compatibleRevMax;
	}
	
	public string ToJson(bool pretty_print = false)
	{
		var writer = new LitJson.JsonWriter { PrettyPrint = pretty_print };
		LitJson.JsonMapper.ToJson(this, writer);
		string json = writer.ToString();
		return json;
	}

	/// <summary>
	/// Empty or null input yields version 0 with rev range -1..-1 rather than a parse error.
	/// </summary>
	public static ProductIndexVersion FromJson(string json_data)
	{
		if (string.IsNullOrEmpty(json_data))
			return new ProductIndexVersion(0, -1, -1);
		
		ProductIndexVersion data = LitJson.JsonMapper.ToObject<ProductIndexVersion>(json_data);
		return data;
	}

	public override string ToString () {
		return "Version=" + m_Version + 
			", CompatibleRevMin=" + m_CompatibleRevMin + 
				", CompatibleRevMax=" + m_CompatibleRevMax;
	}
}
