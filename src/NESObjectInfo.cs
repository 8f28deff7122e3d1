/*
 * Serializable record that groups one GameObject's NESEventInfo entries; isValid fails on a null
 * object, a null list or an empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class NESObjectInfo
{
	public GameObject m_InObject;
	public List<NESEventInfo> m_Events = new List<NESEventInfo>();
	
	public bool isValid
	{
		get
		{
			if (m_InObject == null ||
				m_Events == null ||
				m_Events.Count == 0)
			{
				return false;
			}
			
			return true;
		}
	}
}
