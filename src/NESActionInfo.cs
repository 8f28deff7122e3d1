using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

// One action of an event: a method marked [NESAction] on a component, with its argument (an
// object, or a text converted to the parameter's type).
[Serializable]
public class NESActionInfo
{
	public Component m_OutComponent;
	public string m_Action;
	public string m_Argument;
	public UnityEngine.Object m_ObjectArgument;

	public void Invoke()
	{
		MethodInfo method = m_OutComponent.GetType().GetMethod(m_Action, BindingFlags.Public | BindingFlags.Instance);
		if (method == null || !method.IsDefined(typeof(NESActionAttribute), true))
		{
			Debug.LogError("NES: " + m_OutComponent.GetType().Name + " has no action " + m_Action);
			return;
		}

		ParameterInfo[] parameters = method.GetParameters();
		object[] arguments = new object[parameters.Length];
		if (parameters.Length > 0)
		{
			Type type = parameters[0].ParameterType;
			arguments[0] = typeof(UnityEngine.Object).IsAssignableFrom(type)
				? m_ObjectArgument
				: Convert.ChangeType(m_Argument, type, CultureInfo.InvariantCulture);
		}
		method.Invoke(m_OutComponent, arguments);
	}
}
