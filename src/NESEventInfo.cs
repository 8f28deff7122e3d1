/*
 * Serializable record that pairs a component and a named event with the NESActionInfo actions
 * attached to it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class NESEventInfo
{
	public Component m_InComponent;
	public string m_Event;
	public List<NESActionInfo> m_Actions = new List<NESActionInfo>();
	
	public bool isValid
	{
		get
		{
			// An empty action list counts as invalid too.
			if (m_InComponent == null ||
				m_Event == null ||
				m_Event == string.Empty ||
				m_Actions == null ||
				m_Actions.Count == 0)
			{
				return false;
			}
			
			return true;
		}
	}
}
