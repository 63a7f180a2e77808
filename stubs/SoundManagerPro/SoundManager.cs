// Stand-in for Sound Manager Pro's global SoundManager (Sound Manager Pro): it plays nothing, but
// keeps the master, sound-effect and music mutes that the game sets.
// Its enums are the vendored ones in 002_Assets/src/AudioEnums.cs.
using UnityEngine;

/// <summary>
/// The game's sound player, one object made on first use and kept across scenes. The master mute
/// stands apart from the sound-effect and music mutes, so unmuting it brings back the player's own
/// settings.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;

    private bool _muted;
    private bool _sfxMuted;
    private bool _musicMuted;

    private static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("SoundManager");
                _instance = go.AddComponent<SoundManager>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    /// <summary>Plays a sound effect: the stand-in has no audio output, so there is nothing to do.</summary>
    public static void PlaySFX(AudioClip clip, bool looping = false, float delay = 0f)
    {
    }

    /// <summary>Plays a clip as the music: nothing to do without audio output.</summary>
    public static void Play(AudioClip clip)
    {
    }

    /// <summary>Plays the clips one after the other as the music: nothing to do without audio output.</summary>
    public static void PlayList(AudioClip[] clips)
    {
    }

    /// <summary>Seconds that the music takes to fade from one clip to the next: no music plays here.</summary>
    public static void SetCrossDuration(float duration)
    {
    }

    /// <summary>Mutes or unmutes everything.</summary>
    public static void Mute(bool toggle)
    {
        Instance._muted = toggle;
    }

    public static bool IsMuted()
    {
        return Instance._muted;
    }

    public static void MuteSFX(bool toggle)
    {
        Instance._sfxMuted = toggle;
    }

    public static void MuteMusic(bool toggle)
    {
        Instance._musicMuted = toggle;
    }

    public static bool IsSFXMuted()
    {
        return Instance._sfxMuted;
    }

    public static bool IsMusicMuted()
    {
        return Instance._musicMuted;
    }
}
