/*
 * Common base for a single border step that PhotoBorderBase runs while the step is enabled.
 */
using UnityEngine;

public abstract class PhotoBorderProcedureBase : MonoBehaviour {

	public abstract void ProcessBorder();

}
