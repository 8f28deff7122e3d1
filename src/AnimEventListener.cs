using UnityEngine;

// On the kit's animated root: the sounds its animations play come from the audio sources below it.
public class AnimEventListener : MonoBehaviour
{
	public void StopAllSounds()
	{
		AudioSource[] sources = GetComponentsInChildren<AudioSource>(true);
		for (int i = 0; i < sources.Length; i++)
		{
			sources[i].Stop();
		}
	}
}
