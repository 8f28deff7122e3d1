using UnityEngine;
using System.Collections.Generic;

///
/// To use NESGameObjectUtils functions:
///	1. Drag NESGameObjectUtils to destination object.
///	2. Open controller -> add item.
///	3. Drag destination object to "Affected Object" field.
///	4. Select "ClickTrigger" -> "NESGameObjectUtils" -> "Enable"
///	5. Use checkbox parameter to "Enable" functions.
///
[AddComponentMenu("Game/NES/NES Gameobject Utils")]
public class NESGameObjectUtils : MonoBehaviour
{
	/// <summary>
	/// Disables/Enables gameobject with specified state.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	[NESActionAttribute]
	public void Enable(bool enable)
	{
		gameObject.SetActive(enable);
	}

	/// <summary>
	/// Plays gameobject animation.
	/// </summary>
	[NESActionAttribute]
	public void PlayAnim()
	{
    	if (GetComponent<Animation>() && GetComponent<Animation>().clip)
    	{
			// Speed is set back to 1 because PauseAnim leaves it at 0 and PlayAnimRev at -1, and
			// Play alone would keep either.
			GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = 1;
			GetComponent<Animation>().Play();
    	}
	}

	/// <summary>
	/// Pauses gameobject animation.
	/// </summary>
	[NESActionAttribute]
	public void PauseAnim()
	{
    	if (GetComponent<Animation>() && GetComponent<Animation>().clip)
    	{
			// Pausing sets speed to 0 instead of calling Stop, so the clip keeps its current time
			// and ResumeAnim continues from there.
			GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = 0;
    	}
	}

	/// <summary>
	/// Resumes gameobject animation.
	/// </summary>
	[NESActionAttribute]
	public void ResumeAnim()
	{
    	if (GetComponent<Animation>() && GetComponent<Animation>().clip)
    	{
			GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = 1;
    	}
	}

	/// <summary>
	/// Plays gameobject animation in reverse direction.
	/// </summary>
    [NESActionAttribute]
	public void PlayAnimRev()
	{
    	if (GetComponent<Animation>() && GetComponent<Animation>().clip)
    	{
			// A negative speed runs the default clip backwards.
			GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = -1;
			GetComponent<Animation>().Play();
    	}
	}

	/// <summary>
	/// Plays gameobject animation by name.
	/// </summary>
	/// <param name="clipName">Animation clip name.</param>
	[NESActionAttribute(Argument1 = "GetAvailableAnims")]
	public void PlaySpecificAnim(string clipName)
	{
    	if (GetComponent<Animation>() && GetComponent<Animation>()[clipName] && clipName != null)
    	{
			GetComponent<Animation>()[clipName].speed = 1;
			// StopAll halts any other clip on this Animation before the named one starts.
			GetComponent<Animation>().Play(clipName, PlayMode.StopAll);
    	}
    	else
    	{
    		Debug.LogError("PlaySpecificAnim, can't play anim: " + clipName, gameObject);
    	}
	}

	/// <summary>
	/// Gets the available anims.
	/// </summary>
	/// <returns>The available anims.</returns>
	private string[] GetAvailableAnims()
	{
		List<string> list = new List<string>();
		if (GetComponent<Animation>())
		{
			// Each AnimationState is one clip on the component, so the names list every playable
			// clip. The attribute on PlaySpecificAnim names this method as a string, so keep the
			// two in step.
			foreach (AnimationState state in GetComponent<Animation>())	list.Add(state.name);
		}
		return list.ToArray();
	}

	/// <summary>
	/// Stops gameobject animation.
	/// </summary>
	[NESActionAttribute]
	public void StopAnim()
	{
    	if (GetComponent<Animation>())
    	{
			GetComponent<Animation>().Stop();
    	}
	}

	/// <summary>
	/// Plays gameobject sound.
	/// </summary>
	[NESActionAttribute]
	public void PlaySound()
	{
    	if (GetComponent<AudioSource>())
    	{
			GetComponent<AudioSource>().Play();
    	}
	}

	/// <summary>
	/// Stops gameobject sound.
	/// </summary>
	[NESActionAttribute]
	public void StopSound()
	{
    	if (GetComponent<AudioSource>())
    	{
			GetComponent<AudioSource>().Stop();
    	}
	}

	/// <summary>
	/// Plays particle emmitter.
	/// </summary>
	[NESActionAttribute]
	public void PlayParticle()
	{
    	if (GetComponent<ParticleSystem>())
    	{
			// Stopping first makes a repeated call restart the effect rather than leave a running
			// system as it is.
			GetComponent<ParticleSystem>().Stop();
			GetComponent<ParticleSystem>().Play();
    	}
	}

	/// <summary>
	/// Stops particle emmitter.
	/// </summary>
	[NESActionAttribute]
	public void StopParticle()
	{
    	if (GetComponent<ParticleSystem>())
    	{
			GetComponent<ParticleSystem>().Stop();
    	}
	}

	/// <summary>
	/// Teleport target
	/// </summary>
	[NESActionAttribute]
	public void Teleport(Transform target)
	{
		// Only world position and rotation are copied; scale is left unchanged. The target must
		// not be null.
		transform.position = target.position;
		transform.rotation = target.rotation;
	}
}
