/*
 * Inspector-only holder of three flags, three object references and a camera, with no behaviour.
 */
using UnityEngine;

public class FPSDebug : MonoBehaviour 
{
    public bool backgrnd = false;
    public bool shadow = false;
    public bool gamegui = false;

    public GameObject backgroundObj;
    public GameObject ShadowObj;
    public GameObject gameguiObj;

    public Camera mainCamera;
}
