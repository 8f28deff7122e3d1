/*
 * Model product record: it extends ProductInfo with four featured-model ids, a difficulty, a
 * sharing hash tag, a store identifier, inspiration image strings, an about link and an
 * expert-mode flag, and reports its type as Model.
 */
using UnityEngine;
using System;

[Serializable]
public sealed class ModelInfo : ProductInfo
{
	// Models that are "featured" in Browse and Search
	public int           Feature1Id;
	public int           Feature2Id;
	public int           Feature3Id;
	public int           Feature4Id;

	public E_Difficulty  Difficulty;

	public string   	 HashTag;	// for sharing

	public string 		AmazonASIN;

	public string[] InspirationImages;

	public string  AboutURL;
	
	public bool   ExpertModeEnabled;

	public ModelInfo()
	{
	}

	/// <summary>
	/// Copies every field after the base copy; InspirationImages shares the source's array rather
	/// than copying it.
	/// </summary>
	public ModelInfo(ModelInfo source) : base(source)
	{
		Feature1Id                  = source.Feature1Id;
		Feature2Id                  = source.Feature2Id;
		Feature3Id                  = source.Feature3Id;
		Feature4Id                  = source.Feature4Id;
        Difficulty                  = source.Difficulty;
        HashTag                     = source.HashTag;
        AmazonASIN                  = source.AmazonASIN;
        InspirationImages           = source.InspirationImages;
        AboutURL                    = source.AboutURL;
	    ExpertModeEnabled           = source.ExpertModeEnabled;
	}

    public override E_ProductType ProductType { 
		get 
		{ 
			return E_ProductType.Model;
		}
	}
}
