/*
 * Deactivates its own GameObject as soon as the component awakes.
 */
using UnityEngine;

public class SocialClub : MonoBehaviour
{
	void Awake() {
    	gameObject.SetActive(false);
 	}
	void Start ()
	{
		
	}
	
	void OnDestroy() {
	}
}
