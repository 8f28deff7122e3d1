/*
 * Base type that PhotoEffectBase collects from its GameObject; subclasses implement ProcessEffect.
 */
using UnityEngine;

public abstract class PhotoEffectProcedureBase : MonoBehaviour
{
	public abstract void ProcessEffect();
}
