using UnityEngine;
using System.Collections.Generic;

///
///	To use NESLogicAndOr functions:
///
///	1. Drag NESLogicAndOr to destination object.
///	2. Prepare Properties names collections to "Available Names" field.
///	3. Open controller -> add item.
///	4. Drag destination object to "Affected Object" field.
///	5. Select properties name in "Name" field of controller list.
///	6. Select event trigger.
///	7. Select "Events" -> "NESLogicAndOr" -> "SetValueTrue"
///	or
///	7. Select "Events" -> "NESLogicAndOr" -> "SetValueFalse"
///	8. Use property name for subscribing events from NESLogicAndOr.
///
[NESEventAttribute(new string[]{
	"AndConditionSatisfied",
	"OrConditionSatisfied",
	"TestedVariableTrue",
	"TestedVariableFalse"})]
[AddComponentMenu("Game/NES/NesLogicAndOr")]
public class NESLogicAndOr : MonoBehaviour
{
	/// <summary>
	/// Available logic property.
	/// </summary>
	[System.Serializable]
	public class Property
	{
		public static string m_DefaultName = "[noname]";
		/// <summary>
		/// Properties left at this default name are left out of GetAvailableNames, so they cannot
		/// be picked in the controller.
		/// </summary>
		public string m_Name = m_DefaultName;
		public bool m_InitValue;
		public bool m_ActualValue;
	}
	
	public string m_TestedVariable;
	
	/// <summary>
	/// Properties collections.
	/// </summary>
	public List<NESLogicAndOr.Property> m_Properties = new List<NESLogicAndOr.Property>();
	private NESController m_Controller;

	/// <summary>
	/// Reset this instance.
	/// </summary>
	void Awake()
	{
		m_Controller = gameObject.GetFirstComponentUpward<NESController>();
		// Actual values start from the inspector's initial values each time the object wakes.
		ResetProperties();
	}

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1.0f, 1.0f, 0.0f);
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawCube(Vector3.zero, new Vector3(1.5f, 0.2f, 0.2f));
	}
	
	/// <summary>
	/// Manual Reset.
	/// </summary>
	public void Reset()
	{
		// Unity also calls Reset in the editor when the component is added or reset.
		ResetProperties();
	}

	/// <summary>
	/// Sets the value true for specified property name.
	/// </summary>
	/// <param name="inName">In name.</param>
	[NESActionAttribute(Argument1="GetAvailableNames")]
	public void SetValueTrue(string inName)
	{
		ChangeValue(inName, true);
	}

	/// <summary>
	/// Sets the value false for specified property name.
	/// </summary>
	/// <param name="inName">In name.</param>	
	[NESActionAttribute(Argument1="GetAvailableNames")]
	public void SetValueFalse(string inName)
	{
		ChangeValue(inName, false);
	}
	
	[NESActionAttribute]
	public void TestVariable()
	{
		// Find returns the first match, so with duplicate names only the first property is tested.
		Property condition = m_Properties.Find(item => (item.m_Name == m_TestedVariable));
		if (condition == null)
		{
			return;
		}
		
		if (condition.m_ActualValue)
		{
			m_Controller.SendGameEvent(this, "TestedVariableTrue");
		}
		else
		{
			m_Controller.SendGameEvent(this, "TestedVariableFalse");
		}
	}

	/// <summary>
	/// Gets the available names.
	/// </summary>
	/// <returns>The available names.</returns>
	private string[] GetAvailableNames()
	{
		List<string> list = new List<string>();
		foreach (Property property in m_Properties)
		{
			if (property.m_Name != Property.m_DefaultName)
			{
				list.Add(property.m_Name);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Changes the value.
	/// </summary>
	/// <param name="inName">In name.</param>
	/// <param name="inValue">In value.</param>
	private void ChangeValue(string inName, bool inValue)
	{
		Property condition = m_Properties.Find(item => (item.m_Name == inName));
		if (condition == null)
		{
			return;
		}
		
		// Events fire only on a real change; setting the same value twice raises nothing.
		if (condition.m_ActualValue != inValue)
		{
			condition.m_ActualValue = inValue;
			CheckCondition();
		}
	}

	/// <summary>
	/// Checks the condition.
	/// </summary>
	private void CheckCondition()
	{
		if (m_Controller == null)
		{
			return;
		}
		
		// An empty list leaves and true and or false, so it raises only AndConditionSatisfied.
		// Values {true,false} raise only Or; {true,true} raise both.
		bool and = true;
		bool or = false;
		foreach (Property property in m_Properties)
		{
			and = and && property.m_ActualValue;
			or = or || property.m_ActualValue;
		}
		
		// One change can raise both events, And before Or.
		if(and)	m_Controller.SendGameEvent(this, "AndConditionSatisfied");
		if(or) m_Controller.SendGameEvent(this, "OrConditionSatisfied");
	}
	
	public void ResetProperties()
	{
		foreach (Property property in m_Properties)
		{
			// Resetting raises no events, even when values change.
			property.m_ActualValue = property.m_InitValue;
		}
	}
}
