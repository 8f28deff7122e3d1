/*
 * Keeps photo records for each model as a JSON list stored through GameSave under the model name.
 * Load and LoadAll parse stored JSON into fresh instances. Callers then add, replace or remove
 * records by Guid and call Save to sort and write the list back. ItemData is a struct, so records
 * returned by GetNewItem or GetExistingItem are copies, and edits reach the list only through
 * UpdateItem.
 */
using UnityEngine;
using System;

public sealed class PhotoMeta
{
	//
	// Fields/Consts
	//
	public const string DATE_TIME_FORMAT = "yyyy/MM/dd HH:mm:ss.ff";
	
	private readonly string m_ModelName;
	
	[SerializeField]
	private FastList<ItemData> m_Items = new FastList<ItemData>();
	
	//
	// Properties
	//
	public string ModelName { get { return m_ModelName; } }
	
	//
	// Constructor
	//
	private PhotoMeta( string modelName )
	{
		m_ModelName = modelName;
	}
	
	//
	// Model
	//
	public static PhotoMeta Load( string modelName )
	{
		PhotoMeta photoMeta = new PhotoMeta( modelName );
		string meta = GameSave.LoadPhotoMeta( modelName );
		photoMeta.m_Items = LitJson.JsonMapper.ToObject< FastList< ItemData > >( meta );
	
		return photoMeta;
	}
	
	public static PhotoMeta[] LoadAll()
	{
		string[] modelNames;
		string[] metas;
		GameSave.LoadPhotoMetas( out modelNames, out metas );
		
		// Names and JSON are paired by position, so metas needs at least as many entries as
		// modelNames.
		PhotoMeta[] photoMetas = new PhotoMeta[ modelNames.Length ];
		for ( int i = 0, len = modelNames.Length; i < len; ++i )
		{
			PhotoMeta photoMeta = new PhotoMeta( modelNames[i] );
			photoMeta.m_Items = LitJson.JsonMapper.ToObject< FastList< ItemData > >( metas[i] );
			photoMetas[ i ] = photoMeta;
		}
		
		return photoMetas;
	}
	
	public void Save()
	{
		// Newest first: DATE_TIME_FORMAT uses zero-padded fields from year down to hundredths, so
		// reverse ordinal order is reverse chronological order.
		m_Items.Sort( ( x, y ) => string.CompareOrdinal( y.DateTime, x.DateTime ) );
		string meta = LitJson.JsonMapper.ToJson( m_Items );
		GameSave.SavePhotoMeta( m_ModelName, meta );
	}
	
	public ItemData GetNewItem()
	{
		ItemData itemData = new ItemData();
		itemData.Guid = System.Guid.NewGuid().ToString();
		// Local time in DATE_TIME_FORMAT, which the ordering in Save relies on.
		itemData.DateTime = DateTime.Now.ToString( DATE_TIME_FORMAT );
		m_Items.Add( itemData );
		return itemData;
	}
	
	public void DeleteItem( ItemData itemData )
	{
		// Records match by Guid; an unknown Guid leaves the list unchanged, and the same holds in
		// UpdateItem.
		int index = m_Items.FindIndex( p => p.Guid == itemData.Guid );
		if ( index != -1 )
		{
			m_Items.RemoveAt( index );
		}
	}
	
	public void UpdateItem( ItemData itemData )
	{
		int index = m_Items.FindIndex( p => p.Guid == itemData.Guid );
		if ( index != -1 )
		{
			m_Items[ index ] = itemData;
		}
	}
	
	public int ItemsCount()
	{
		return m_Items.Count;
	}
	
	public ItemData GetExistingItem( int itemIndex )
	{
		// An out-of-range index yields a default record with null strings and zero ids.
		return itemIndex >= 0 && itemIndex < m_Items.Count ? m_Items[ itemIndex ] : default(ItemData);
	}
	
	//
	// Structs
	//
	public struct ItemData
	{
		public string Guid;
		public string DateTime;
		public int EffectId;
		public int BorderId;
	}
}
