using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds by name: effects on numbered channels (a new sound on a channel replaces
/// the one playing there), the music and the two looping ambients on sources of their own. The
/// music follows the player's music setting; effects and ambients follow the sound setting.
/// </summary>
public class AudioManager : SingletonBehaviour<AudioManager>
{
    /// <summary>
    /// Callers use channels 0 to 10.
    /// </summary>
    public const int CHANNEL_COUNT = 11;

    /// <summary>
    /// Distance in tiles at which a distance sound fades to nothing; it falls off linearly.
    /// </summary>
    public const float HEARING_DISTANCE = 16f;

    public const string MENU_MUSIC = "menu-music";
    public const string TITLE_AMBIENT = "title-ambient";
    public const string HEARTBEAT_AMBIENT = "heartbeat";

    [SerializeField]
    private List<AudioClip> m_clips;

    [SerializeField]
    private AudioSource m_musicSource;
    [SerializeField]
    private AudioSource m_titleAmbientSource;
    [SerializeField]
    private AudioSource m_heartbeatSource;

    private Dictionary<string, AudioClip> m_clipsByName;
    private AudioSource[] m_channels;

    private bool m_playMusic = true;
    private bool m_playSound = true;

    protected override void Awake()
    {
        base.Awake();

        m_clipsByName = new Dictionary<string, AudioClip>();
        foreach (AudioClip l_clip in m_clips)
        {
            m_clipsByName[l_clip.name] = l_clip;
        }

        m_channels = new AudioSource[CHANNEL_COUNT];
        for (int l_i = 0; l_i < CHANNEL_COUNT; l_i++)
        {
            m_channels[l_i] = gameObject.AddComponent<AudioSource>();
        }
    }

    //----------------------------------------------
    // Public Functions
    //----------------------------------------------
    public void play(string p_name, int p_channel = 0)
    {
        playOnChannel(p_name, p_channel, 1f);
    }

    /// <summary>
    /// Plays at p_volume next to the listener, quieter the farther the source is, not at all from
    /// HEARING_DISTANCE on.
    /// </summary>
    public void playDistanceSound(string p_name, Vector2 p_listener, Vector2 p_source, int p_channel = 0, float p_volume = 1f)
    {
        float l_distance = Vector2.Distance(p_listener, p_source);
        float l_volume = p_volume * Mathf.Clamp01(1f - l_distance / HEARING_DISTANCE);

        if (l_volume > 0)
            playOnChannel(p_name, p_channel, l_volume);
    }

    public void setMusicVolume(float p_volume)
    {
        m_musicSource.volume = p_volume;
    }

    public void setPlayMusic(bool p_playMusic)
    {
        m_playMusic = p_playMusic;
        resume(m_musicSource, m_playMusic);
    }

    public void setPlaySound(bool p_playSound)
    {
        m_playSound = p_playSound;
        resume(m_titleAmbientSource, m_playSound);
        resume(m_heartbeatSource, m_playSound);

        if (!m_playSound)
        {
            foreach (AudioSource l_channel in m_channels)
            {
                l_channel.Stop();
            }
        }
    }

    public bool isPlayingMusic()
    {
        return m_playMusic;
    }

    public bool isPlayingSound()
    {
        return m_playSound;
    }

    public void playMenuMusic()
    {
        playLoop(m_musicSource, MENU_MUSIC, m_playMusic);
    }

    public void playTitleAmbient()
    {
        playLoop(m_titleAmbientSource, TITLE_AMBIENT, m_playSound);
    }

    public void stopTitleAmbient()
    {
        stopLoop(m_titleAmbientSource);
    }

    public void playHeartbeatAmbient()
    {
        playLoop(m_heartbeatSource, HEARTBEAT_AMBIENT, m_playSound);
    }

    public void stopHeartbeatAmbient()
    {
        stopLoop(m_heartbeatSource);
    }

    //----------------------------------------------
    // Private Functions
    //----------------------------------------------
    private void playOnChannel(string p_name, int p_channel, float p_volume)
    {
        if (!m_playSound)
            return;

        AudioSource l_source = m_channels[p_channel];
        l_source.clip = getClip(p_name);
        l_source.volume = p_volume;
        l_source.Play();
    }

    /// <summary>
    /// A loop that is already playing goes on undisturbed; one whose setting is off only keeps its
    /// clip, to start when the setting is turned on.
    /// </summary>
    private void playLoop(AudioSource p_source, string p_name, bool p_enabled)
    {
        AudioClip l_clip = getClip(p_name);
        if (p_source.clip == l_clip && p_source.isPlaying)
            return;

        p_source.clip = l_clip;
        p_source.loop = true;
        if (p_enabled)
            p_source.Play();
    }

    private void stopLoop(AudioSource p_source)
    {
        p_source.Stop();
        p_source.clip = null;
    }

    /// <summary>
    /// A setting turned on restarts the loop its source holds; turned off, it stops it.
    /// </summary>
    private void resume(AudioSource p_source, bool p_enabled)
    {
        if (!p_enabled)
            p_source.Stop();
        else if (p_source.clip != null && !p_source.isPlaying)
            p_source.Play();
    }

    private AudioClip getClip(string p_name)
    {
        AudioClip l_clip;
        if (!m_clipsByName.TryGetValue(p_name, out l_clip))
            Debug.LogWarning("AudioManager: no clip named " + p_name);

        return l_clip;
    }
}
