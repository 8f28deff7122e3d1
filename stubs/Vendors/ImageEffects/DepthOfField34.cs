// Stand-in for Unity's Standard Assets depth-of-field effect: keeps its focal point; the plain renderer blurs nothing.
using UnityEngine;

public class DepthOfField34 : MonoBehaviour
{
	public float focalPoint;
}
