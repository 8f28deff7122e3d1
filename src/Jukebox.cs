/*
 * Plays songs from the selected playlist through the SoundSource on the same object, moving on
 * when each clip's length has elapsed and following the music options. Awake caches the
 * SoundSource. Start chooses the first song, subscribes to OptionsChanged, applies the saved music
 * volume, and then plays or stops. Update compares level time with NextSongTime, which each
 * Play(int) sets from the value PlaySound returns. Enabling the component resumes music only after
 * Start has run; disabling it always stops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(SoundSource))]
public class Jukebox : MonoBehaviour
{
    [Serializable]
    public class PlaylistDef
    {
        public List<AudioClip> Playlist;
    }

    public List<PlaylistDef> Playlists;
    public bool PlayOnAwake = true;
    public bool Repeat = true;
    public bool RandomStart = true;

    private SoundSource Audio;
    private int CurrentPlaylist;
    private int CurrentSong;
    private float NextSongTime;
    private bool StartCalled;

    public bool isPlaying { get; private set; }

    public int currentPlaylist
    {
        get { return CurrentPlaylist; }
    }

    public float volume
    {
        get { return Audio.volume; }
    }

    public float originalVolume
    {
        get { return Audio.originalVolume; }
    }

    private List<AudioClip> playlist
    {
        // This is null when there are no playlists; otherwise CurrentPlaylist indexes Playlists.
        get { return Playlists.Count > 0 ? Playlists[CurrentPlaylist].Playlist : null; }
    }

    private int firstSong
    {
        // The integer Range excludes its upper bound, so the start is in [0, Count). An empty
        // playlist gives 0.
        get { return RandomStart && playlist != null ? UnityEngine.Random.Range(0, playlist.Count) : 0; }
    }

    void Awake()
    {
        Audio = GetComponent<SoundSource>();
    }

    void Start()
    {
        StartCalled = true;
        isPlaying = false;
        CurrentSong = firstSong;
        NextSongTime = 0f;

        Options.Instance.OptionsChanged += OptionsChanged;

        Audio.SetGlobalVolume(Options.Instance.VolumeMusic);

        if (!Options.Instance.EnableMusic)
        {
            Stop();
        }
        else if (PlayOnAwake)
        {
            Play();
        }
    }

    void OnDestroy()
    {
        if (Options.Instance != null)
        {
            Options.Instance.OptionsChanged -= OptionsChanged;
        }
    }

    private void OnEnable()
    {
        // On first activation, OnEnable runs before Start; this guard leaves that first
        // play-or-stop decision to Start.
        if (!StartCalled)
        {
            return;
        }

        if (Options.Instance.EnableMusic)
        {
            Play();
        }
    }

    private void OnDisable()
    {
        Stop();
    }

    void Update()
    {
        if (playlist == null || playlist.Count == 0 || !isPlaying)
        {
            return;
        }

        // When the clip ends, the index rolls over. With 3 songs, index 2 becomes 0, and 0 > 2 is
        // false, so playback stops unless Repeat is set.
        if (NextSongTime <= Time.timeSinceLevelLoad)
        {
            int PrevSong = CurrentSong;
            CurrentSong = RollOver(CurrentSong, playlist.Count - 1);
            if (Repeat || CurrentSong > PrevSong)
            {
                isPlaying = Play(CurrentSong);
            }
            else
            {
                Stop();
            }
        }
    }

    private void OptionsChanged(Options options)
    {
        if (options.EnableMusic)
        {
            Play();
        }
        else
        {
            Stop();
        }

        Audio.SetGlobalVolume(options.VolumeMusic);
    }

    public void Play(bool resume = true)
    {
        // With resume true, the current song is replayed from its beginning. With resume false,
        // playback restarts at firstSong, which is random when RandomStart is set.
        if (!resume)
        {
            CurrentSong = firstSong;
        }
        isPlaying = Play(CurrentSong);
    }

    private bool Play(int index)
    {
        if (index < 0 || playlist == null || index >= playlist.Count)
        {
            return false;
        }

        CurrentSong = index;
        // The value PlaySound returns is added to level time as the clip's duration in seconds.
        NextSongTime = Time.timeSinceLevelLoad + Audio.PlaySound(playlist[CurrentSong], false);
        return true;
    }

    public void Stop(float fadeOutTime = 0.25f)
    {
        isPlaying = false;
        Audio.FadeOutSound(fadeOutTime);
    }

    public bool SetActivePlaylist(int index)
    {
        if (index < 0 || index >= Playlists.Count)
        {
            return false;
        }

        CurrentPlaylist = index;
        // A playlist switch while playing restarts at the first song of the new list. When
        // stopped, CurrentSong is kept; if it is out of range for the new list, the next Play
        // returns false and isPlaying stays false.
        if (isPlaying)
        {
            Play(false);
        }

        return true;
    }

    /// <summary>
    /// Advances to the next index and wraps past maxValue; for example, RollOver(4, 4) returns 0.
    /// </summary>
    private int RollOver(int value, int maxValue)
    {
        value += 1;
        return value > maxValue ? 0 : value;
    }

    public void SetVolume(float targetVolume, float changeTime)
    {
        Audio.SetVolume(targetVolume, changeTime);
    }

    public void SetDefaultVolume(float changeTime)
    {
        SetVolume(Audio.originalVolume, changeTime);
    }
}
