using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent( typeof(AudioSource) )]
public class SoundSource : MonoBehaviour {
	private AudioSource Audio;
	private HashSet<string> SoundLocks = new HashSet<string>();
	private List<Coroutine> VolumeRoutines = new List<Coroutine>();
	
	private void Awake() {
		Audio = GetComponent<AudioSource>();
		// Spatial blend 0 plays the sound as 2D, with no attenuation by distance.
		Audio.spatialBlend = 0;
		Audio.ignoreListenerPause = false;
		Audio.ignoreListenerVolume = false;
		// The inspector volume is captured once as the level that PlaySound restores and the fades
		// work from.
		originalVolume = volume;
	}
	
	public float pitch {
		get {
			return Audio.pitch;
		} set {
			Audio.pitch = value;
		}
	}
	
	public float volume {
		get {
			return Audio.volume;
		} set {
			Audio.volume = value;
		}
	}
	
	public bool isLooped {
		get {
			return Audio.loop;
		}
	}
	
	public float originalVolume {
		get;
		private set;
	}
	
	/// <summary>
	/// Check if the source is currently playing a specific clip (or anything if clip is null).
	/// </summary>
	/// <returns><c>true</c> if is playing; otherwise, <c>false</c>.</returns>
	public bool IsPlaying( AudioClip clip = null ) {
		if(clip == null) {
			return Audio.isPlaying;
		}
		return Audio.isPlaying && (Audio.clip == clip);
	}
	
	/// <summary>
	/// Plays the specified AudioClip and return its length, break current sound
	/// </summary>
	/// <returns>The sound.</returns>
	/// <param name="clip">Clip.</param>
	/// <param name="loop">If set to <c>true</c> loop.</param>
	public float PlaySound( AudioClip clip, bool loop = false ) {
		if( clip == null ) {
			return 0;
		}
		// This stops fades and volume changes; pending one-shot lock timers keep running.
		foreach( Coroutine routine in VolumeRoutines ) {
			if( routine != null ) StopCoroutine( routine );//Stop a fade in progress
		}
		VolumeRoutines.Clear();

		Audio.clip = clip;
		// Restoring the volume undoes any fade that was left half-done.
		Audio.volume = originalVolume;
		Audio.loop = loop;
		Audio.Play();

		return clip.length;
	}
	
	/// <summary>
	/// Plays the specified AudioClip one shot and return its length, do not override current sound
	/// </summary>
	/// <returns>The shot sound.</returns>
	/// <param name="clip">Clip.</param>
	public float PlayOneShotSound( AudioClip clip ) {
		if( clip == null ) {
			return 0;
		}

		Audio.PlayOneShot(clip);
		return clip.length;
	}
	
	/// <summary>
	/// Plays the specified AudioClip one shot and return its length, skip sound if the clip is already playing
	/// </summary>
	/// <returns>The shot sound.</returns>
	/// <param name="clip">Clip.</param>
	public float PlayOneShotUniqueSound( AudioClip clip ) {
		if(!clip) {
			return 0;
		}
		return PlayOneShotUniqueSound( clip, clip.length, clip.name );
	}

	/// <summary>
	/// Plays the specified AudioClip one shot and return its length, skip sound if the clip is already playing
	/// Blocks same sound in same source during period of time given
	/// </summary>
	/// <returns>The shot sound.</returns>
	/// <param name="clip">Clip.</param>
	public float PlayOneShotUniqueSound( AudioClip clip, float lockDuration ) {
		if (!clip) {
			return 0;
		}
		return PlayOneShotUniqueSound( clip, lockDuration, clip.name );
	}

	/// <summary>
	/// Plays the specified AudioClip one shot and return its length, skip sound if there is a lock for the name also given
	/// </summary>
	/// <returns>The shot sound.</returns>
	/// <param name="clip">Clip.</param>
	/// <param name="lockName">Lock name.</param>
	public float PlayOneShotUniqueSound( AudioClip clip, float lockDuration, string lockName ) {
		// Lock names are shared, so different clips played under the same name block each other
		// until the lock expires.
		if( clip != null && !SoundLocks.Contains( lockName ) ) {
			lockDuration = Mathf.Max( 0, lockDuration );
			StartCoroutine( _PlayOneShotUniqueSound( clip, lockDuration, lockName ) );
			return clip.length;
		}
		return 0;
	}
	IEnumerator _PlayOneShotUniqueSound( AudioClip clip, float lockDuration, string lockName ) {
		Audio.PlayOneShot(clip);
		// With a duration of zero no lock is taken, so the same sound can start again at once.
		if( lockDuration > 0 ) {
			SoundLocks.Add( lockName );
			yield return new WaitForSeconds( lockDuration );
			SoundLocks.Remove( lockName );
		}
	}
	
	/// <summary>
	/// Stop the current sound
	/// </summary>
	public void StopSound() {
		Audio.Stop();
	}
	
	/// <summary>
	/// Fade out the current sound
	/// </summary>
	/// <param name="fadeOutTime">Fade out time.</param>
	public void FadeOutSound( float fadeOutTime ) {
		if(!this.enabled || !gameObject.activeInHierarchy) {
			return;
		}
		VolumeRoutines.Add( StartCoroutine( _FadeOutSound( fadeOutTime ) ) );
	}
	IEnumerator _FadeOutSound( float fadeOutTime ) {
		if( fadeOutTime > 0 ) {
			float prevVolume = Audio.volume;
			// Waiting one frame lets a clip started in that frame take effect before the fade
			// starts.
			yield return new WaitForEndOfFrame(); //As sound can be sometimes changed on the frame we started
			
			// The fade is linear at 1/fadeOutTime volume per second, so it starts from the current
			// volume and ends sooner when that volume is below 1.
			float step = 1f / fadeOutTime;
			while( Audio.volume > 0 ) {
				Audio.volume = Mathf.Max( 0, Audio.volume - step * Time.deltaTime );
				yield return new WaitForEndOfFrame();
			}
			
			Audio.Stop();
			// The pre-fade volume is restored after stopping, so the next clip plays at its
			// previous level.
			Audio.volume = prevVolume;
		} else {
			Audio.Stop();
		}
	}

	/// <summary>
	/// Set the volume to the target value in a specific time (0 for instant)
	/// </summary>
	/// <param name="targetVolume">Target volume.</param>
	/// <param name="changeTime">Change time.</param>
	public void SetVolume( float targetVolume, float changeTime ) {
		if(!this.enabled || !gameObject.activeInHierarchy) {
			return;
		}
		VolumeRoutines.Add( StartCoroutine( _SetVolume( targetVolume, changeTime ) ) );
	}
	IEnumerator _SetVolume( float targetVolume, float changeTime ) {
		if( changeTime > 0 ) {
			// The volume moves at 1/changeTime per second toward the target and stops once it is
			// within one step, then snaps to the target.
			int dir = targetVolume < Audio.volume ? -1 : 1;
			float step = 1f/changeTime * dir;

			while( Mathf.Abs(Audio.volume - targetVolume) > Mathf.Abs(step * Time.deltaTime) ) {
				float vol = Audio.volume + step * Time.deltaTime;
				Audio.volume = Mathf.Clamp01(vol);
				
				yield return new WaitForEndOfFrame();
			}
		}

		Audio.volume = targetVolume;
	}

	/// <summary>
	/// Sets the main global volume.
	/// </summary>
	/// <param name="value">Value.</param>
	public void SetGlobalVolume( float value ) {
		this.volume = value;
		// Later PlaySound calls restore this value instead of the inspector volume.
		this.originalVolume = value;
	}
}
