/*
 * Scene-wide player component that exposes itself through a static Instance, owns the blackboard
 * and input controllers, and plays sounds through its single AudioSource. Awake builds and
 * initializes the controllers and registers itself as the input-disabled condition provider;
 * OnDestroy deinitializes them and clears Instance. Each frame only the camera controller is
 * updated, and a playing clip's volume is kept at the sound option unless a fade is running.
 * Unique sounds are guarded by named locks held for a duration, and fades lower the volume frame
 * by frame before stopping playback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(AudioSource))]
public class Player : MonoBehaviour, IInputManagerDisabledConditionProvider
{
    /***********************************
	* Classes & Structs
	***********************************/
    public struct Funds
    {
        public float Gold;
    }

    /***********************************
	* Events
	***********************************/
    public delegate void DragBeginsDelegate(Group originalGroup, Group draggedGroup);
    public delegate void DragEndsDelegate(Group originalGroup, Group draggedGroup, bool successfullyPlaced);
    public delegate void DragSwapsDelegate(Group prevOriginalGroup, Group newDraggedGroup, Group newOriginalGroup);
    public DragBeginsDelegate DragBegins;
    public DragEndsDelegate DragEnds;
    public DragSwapsDelegate DragSwaps;

    public delegate void FundsChangedDelegate(Funds funds);
    public FundsChangedDelegate FundsChanged;

    /***********************************
	* Properties
	***********************************/
    public static Player Instance { get; private set; }

    public AudioSource Audio { get; private set; }

    public BlackBoard BlackBoard { get; private set; }

    public GuiInputController guiInputController
    {
        get;
        private set;
    }

    public ManualInputController manualInputController
    {
        get;
        private set;
    }

    public PartInputController partInputController
    {
        get;
        private set;
    }

    public CameraInputController cameraInputController
    {
        get;
        private set;
    }

    public PhotoStudioInputController photoStudioInputController
    {
        get;
        private set;
    }

    /// <summary>
    /// The setter raises FundsChanged on every assignment, even with an unchanged value. Listeners
    /// receive a copy of the Funds struct, so changes they make to it do not reach m_Funds.
    /// </summary>
    public float gold
    {
        get
        {
            return m_Funds.Gold;
        }
        set
        {
            m_Funds.Gold = value;
            if (FundsChanged != null)
                FundsChanged(m_Funds);
        }
    }

    /***********************************
	* Variables
	***********************************/
    HashSet<string> SoundLocks = new HashSet<string>();
    Funds m_Funds = new Funds();
    /// <summary>
    /// True while _FadeOutSound runs; it stops UpdateLoopSoundVolume from restoring the volume
    /// mid-fade.
    /// </summary>
    bool m_Fading;

    /***********************************
	* Methods
	***********************************/
    private void Awake()
    {
        Instance = this;

        BlackBoard = new BlackBoard(this);

        Audio = GetComponent<AudioSource>();
        Audio.spatialBlend = 0;

        guiInputController = new GuiInputController();
        manualInputController = new ManualInputController();
        partInputController = new PartInputController();
        cameraInputController = new CameraInputController();
        photoStudioInputController = new PhotoStudioInputController();

        // All five controllers are constructed before any of them is initialized.
        guiInputController.Initialize();
        photoStudioInputController.Initialize();
        manualInputController.Initialize();
        partInputController.Initialize();
        cameraInputController.Initialize();

        // Registers this component; its InputDisabledCondition below always returns false.
        InputManager.SetInputDisabledConditionProvider(this);

        // The camera desire is reset from the model's default only when both a game and its model
        // exist.
        if (Game.Instance != null && Game.Instance.Model != null)
        {
            BlackBoard.Desire.Reset(Game.Instance.Model.CameraDefault);
        }
    }

    private void Start()
    {
        Audio.volume = Options.Instance.VolumeSound;
    }

    private void OnDestroy()
    {
        guiInputController.Deinitialize();
        manualInputController.Deinitialize();
        partInputController.Deinitialize();
        cameraInputController.Deinitialize();
        photoStudioInputController.Deinitialize();

        Instance = null;
    }

    private void Update()
    {
        UpdateInput();
        UpdateLoopSoundVolume();
    }

    private bool UpdateInput()
    {
        // Only the camera controller is driven here; the flag stays false, and Update ignores the
        // result.
        bool somethingsBlockingInput = false;

        cameraInputController.Update();

        return somethingsBlockingInput;
    }

    private void UpdateLoopSoundVolume()
    {
        // While a clip plays and no fade is running, its volume follows the sound option each
        // frame, so option changes reach looped clips.
        if (!Audio.isPlaying || m_Fading)
            return;

        Audio.volume = Options.Instance.VolumeSound;
    }

    public float PlaySound(AudioClip clip, bool playLooped = false)
    {
        if (clip == null)
            return 0;

        // Volume is reset to the sound option before playing, which also restores it after a
        // finished fade.
        Audio.volume = Options.Instance.VolumeSound;

        if (playLooped)
        {
            // A looped clip replaces whatever clip the source holds; a one-shot plays over it
            // without replacing it.
            Audio.loop = true;
            Audio.clip = clip;
            Audio.Play();
        }
        else
        {
            Audio.PlayOneShot(clip);
        }

        // Returns the clip length in seconds, or 0 for a null clip.
        return clip.length;
    }

    public float PlayUniqueSound(AudioClip clip)
    {
        if (!clip)
            return 0;

        // By default the lock lasts the clip length and is keyed by the clip name, so two clips
        // sharing a name block each other.
        return PlayUniqueSound(clip, clip.length, clip.name);
    }

    public float PlayUniqueSound(AudioClip clip, float lockDuration)
    {
        if (!clip)
            return 0;

        return PlayUniqueSound(clip, lockDuration, clip.name);
    }

    public float PlayUniqueSound(AudioClip clip, string lockName)
    {
        if (!clip)
            return 0;

        return PlayUniqueSound(clip, clip.length, lockName);
    }

    public float PlayUniqueSound(AudioClip clip, float lockDuration, string lockName)
    {
        // A name already in SoundLocks blocks the call, which then plays nothing and returns 0.
        if (clip != null && !SoundLocks.Contains(lockName))
        {
            Audio.volume = Options.Instance.VolumeSound;

            // Negative durations become 0, which plays the clip without taking a lock.
            lockDuration = Mathf.Max(0, lockDuration);
            StartCoroutine(_PlayUniqueSound(clip, lockDuration, lockName));

            // The returned length is the clip's own length, not the lock duration.
            return clip.length;
        }

        return 0;
    }

    /// <summary>
    /// StartCoroutine runs this body up to its first yield at once, so the lock exists before
    /// PlayUniqueSound returns and a second call in the same frame is already blocked.
    /// </summary>
    IEnumerator _PlayUniqueSound(AudioClip clip, float lockDuration, string lockName)
    {
        Audio.PlayOneShot(clip);

        if (lockDuration > 0)
        {
            SoundLocks.Add(lockName);
            yield return new WaitForSeconds(lockDuration);
            SoundLocks.Remove(lockName);
        }
    }

    public void StopSound()
    {
        Audio.Stop();
    }

    public void FadeOutSound(float fadeOutTime)
    {
        StartCoroutine(_FadeOutSound(fadeOutTime));
    }

    IEnumerator _FadeOutSound(float fadeOutTime)
    {
        // The fade starts at the end of the current frame.
        yield return new WaitForEndOfFrame();

        // step is the volume lost per second. With fadeOutTime 2, a fade from volume 1 reaches 0
        // after about 2 seconds, and one from volume 0.5 after about 1 second.
        float step = 1.0f / fadeOutTime;
        m_Fading = true;

        while (Audio.volume > 0)
        {
            Audio.volume = Mathf.Max(0, Audio.volume - step * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        // Playback stops only once the volume reaches 0, and it stays at 0 until the next play
        // call resets it.
        Audio.Stop();
        m_Fading = false;
    }

    bool IInputManagerDisabledConditionProvider.InputDisabledCondition { get { return false; } }

    /// <summary>
    /// True while the blackboard's drag group holds a dragged group.
    /// </summary>
    public bool IsDragging { get { return BlackBoard.DragGroup.DraggedGroup != null; } }
}
