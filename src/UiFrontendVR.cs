/*
 * Moves itself under a configured parent on Awake, and shows or hides a UI root whenever the
 * CardboardManager reports VR mode entered or left.
 */
using UnityEngine;

public class UiFrontendVR : MonoBehaviour
{		
	[SerializeField]
	private Transform m_Parent;
	
	[SerializeField]
	private GameObject m_UIRoot;

	
	
	void Awake()
	{
		transform.parent = m_Parent;

		// Events are hooked only when Game.Instance already exists at Awake.
		if (Game.Instance != null)
		{
			Game.Instance.CardboardManager.VRModeEntered += OnVRModeEntered;
			Game.Instance.CardboardManager.VRModeLeft += OnVRModeLeft;
		}
	}
	
	

	void OnDestroy()
	{
		if (Game.Instance != null)
		{
			Game.Instance.CardboardManager.VRModeEntered -= OnVRModeEntered;
			Game.Instance.CardboardManager.VRModeLeft -= OnVRModeLeft;
		}
	}
	
	
	
	void OnVRModeEntered()
	{
		m_UIRoot.SetActive(true);
	}	
	
	
	
	void OnVRModeLeft()
	{
		m_UIRoot.SetActive(false);
	}	
}
