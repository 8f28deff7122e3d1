/*
 * Paint product record that adds no fields and reports its type as Paint.
 */
using UnityEngine;
using System;

[Serializable]
public sealed class PaintInfo : ProductInfo
{
	public override E_ProductType ProductType { 
		get { return E_ProductType.Paint; } 
	}
	
	public PaintInfo()
	{
	}


	public PaintInfo(PaintInfo source) : base(source)
	{
	}
}
