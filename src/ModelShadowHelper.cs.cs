using UnityEngine;

/**
 * Helper script to call OnPreCull and OnPostRender from model shadow
 * object as it is not attached to camera.
 */
[AddComponentMenu("")]
public class ModelShadowHelper : MonoBehaviour {

    // called before camera culling
    void OnPreCull() {
        // Unity sends these events only to scripts on a camera, so this object's parent must carry
        // ModelShadow.
        ModelShadow modelShadow = (ModelShadow) transform.parent.GetComponent(typeof(ModelShadow));
        modelShadow.OnPreCull();
    }

    // called after camera has finished rendering
    void OnPostRender() {
        ModelShadow modelShadow = (ModelShadow) transform.parent.GetComponent(typeof(ModelShadow));
        modelShadow.OnPostRender();
    }

}
