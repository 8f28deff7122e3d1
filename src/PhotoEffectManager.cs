/*
 * Keeps the registered effects and borders in two lists, each sorted by id after every add or
 * remove. That order lets the editor use list positions as selection indexes and take the first
 * entry as the lowest-id default. Entries are matched by object name when registering and
 * unregistering, and by id when looking up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PhotoEffectManager {

	#region PRIVATE MEMBERS

	private List<ItemPhotoEffect>	m_PhotoEffects = new List<ItemPhotoEffect>();
	private List<ItemPhotoBorder>	m_PhotoBorders = new List<ItemPhotoBorder>();

	#endregion

	#region PUBLIC MEMBERS

	public List<ItemPhotoEffect> photoEffects { 
		get{ return m_PhotoEffects; } 
	}

	public List<ItemPhotoBorder> photoBorders { 
		get{ return m_PhotoBorders; } 
	}

	/// <summary>
	/// A name already present rejects the effect and returns false, even if its id differs. On
	/// success the list is sorted again so that positions follow ids.
	/// </summary>
	public bool RegisterPhotoEffect(PhotoEffectBase photoEffect) {
		bool result = false;
		if (m_PhotoEffects.Find (p => p.photoEffect.name == photoEffect.name) == null) {
			this.m_PhotoEffects.Add(new ItemPhotoEffect (photoEffect));
			this.m_PhotoEffects.Sort ((ItemPhotoEffect p1, ItemPhotoEffect p2) => p1.photoEffect.id.CompareTo (p2.photoEffect.id));
			result = true;	
		}
		return result;
	}

	/// <summary>
	/// Removes the entry with the same name, if any, and returns whether one was removed.
	/// </summary>
	public bool UnregisterPhotoEffect(PhotoEffectBase photoEffect) {
		bool result = false;
		ItemPhotoEffect itemPhotoEffect = m_PhotoEffects.Find (p => p.photoEffect.name == photoEffect.name);
		if ( itemPhotoEffect != null) {
			m_PhotoEffects.Remove(itemPhotoEffect);
			result = true;
			this.m_PhotoEffects.Sort ((ItemPhotoEffect p1, ItemPhotoEffect p2) => p1.photoEffect.id.CompareTo (p2.photoEffect.id));
		}
		return result;
	}

	/// <summary>
	/// Returns the first entry with this id, or null when none matches.
	/// </summary>
	public ItemPhotoEffect FindPhotoEffect(int id) {
		return m_PhotoEffects.Find (p => p.photoEffect.id == id);
	}

	/// <summary>
	/// Duplicates are judged by name, not id; for example, registering borders with ids 3, 1 and 2
	/// leaves them in the order 1, 2, 3, so index 0 is id 1.
	/// </summary>
	public bool RegisterPhotoBorder(PhotoBorderBase photoBorder) {
		bool result = false;
		if (m_PhotoBorders.Find (p => p.photoBorder.name == photoBorder.name) == null) {
			m_PhotoBorders.Add(new ItemPhotoBorder (photoBorder));
			result = true;
			this.m_PhotoBorders.Sort ((ItemPhotoBorder p1, ItemPhotoBorder p2) => p1.photoBorder.id.CompareTo (p2.photoBorder.id));
		}
		return result;
	}

	/// <summary>
	/// Matches by name, so a different object that shares the name removes the registered entry.
	/// </summary>
	public bool UnregisterPhotoBorder(PhotoBorderBase photoBorder) {
		bool result = false;
		ItemPhotoBorder itemPhotoBorder = m_PhotoBorders.Find (p => p.photoBorder.name == photoBorder.name);
		if (itemPhotoBorder != null) {
			m_PhotoBorders.Remove(itemPhotoBorder);
			result = true;
			this.m_PhotoBorders.Sort ((ItemPhotoBorder p1, ItemPhotoBorder p2) => p1.photoBorder.id.CompareTo (p2.photoBorder.id));
		}
		return result;
	}

	/// <summary>
	/// Returns the first entry with this id, or null when none matches.
	/// </summary>
	public ItemPhotoBorder FindPhotoBorder(int id) {
		return m_PhotoBorders.Find (p => p.photoBorder.id == id);
	}

	#endregion

}
