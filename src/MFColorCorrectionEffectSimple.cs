using UnityEngine;

// A colour correction on the camera's picture. The renderer is not rebuilt here, so it only keeps its
// enabled state, which the game switches off without antialiasing.
public class MFColorCorrectionEffectSimple : MonoBehaviour
{
}
