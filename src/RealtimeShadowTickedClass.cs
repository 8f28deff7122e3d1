using UnityEngine;

public class RealtimeShadowTickedClass : MonoBehaviour
{
    /// <summary>
    /// Reset to false on Start; Update reads it but does nothing with it.
    /// </summary>
    public static bool Run { get; set; }
	
	// Use this for initialization
	void Start ()
    {
        Run = false;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (Run)
        {

        }
	}
}
