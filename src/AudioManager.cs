/*
 * Plays named music and sound-effect clips through one singleton that persists across scene loads.
 * Awake keeps the first instance, destroys any later copy, then gives every configured Sound its
 * own AudioSource on this object. It also indexes all of those Sounds by name in one shared
 * dictionary. The play, stop and volume calls look sounds up in that dictionary or walk the
 * arrays, so they depend on Awake having already run.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [System.Serializable]
    public class Sound
    {
        public string name;
        public AudioClip clip;

        [Range(0f, 1f)]
        public float volume = 1f;

        [Range(.1f, 3f)]
        public float pitch = 1f;

        public bool loop;

        [HideInInspector]
        public AudioSource source;
    }

    public Sound[] musicTracks;
    public Sound[] soundEffects;

    private static AudioManager _instance;
    /// <summary>
    /// Returns the live instance. It searches the scene first and only creates a fresh
    /// "AudioManager" object when none exists.
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AudioManager>();

                if (_instance == null)
                {
                    GameObject go = new GameObject("AudioManager");
                    _instance = go.AddComponent<AudioManager>();
                }
            }
            return _instance;
        }
    }

    private Dictionary<string, Sound> soundDictionary = new Dictionary<string, Sound>();

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);

        InitializeSounds();
    }

    private void InitializeSounds()
    {
        foreach (Sound s in musicTracks)
        {
            InitializeSound(s);
        }

        foreach (Sound s in soundEffects)
        {
            InitializeSound(s);
        }
    }

    private void InitializeSound(Sound s)
    {
        // Set up AudioSource for each sound
        s.source = gameObject.AddComponent<AudioSource>();
        s.source.clip = s.clip;
        s.source.volume = s.volume;
        s.source.pitch = s.pitch;
        s.source.loop = s.loop;

        // Add sound to the dictionary
        soundDictionary[s.name] = s;
    }

    public void PlayMusic(string name)
    {
        PlaySound(name, isMusic: true);
    }

    public void StopMusic(string name)
    {
        StopSound(name);
    }

    public void PlaySoundEffect(string name)
    {
        PlaySound(name, isMusic: false);
    }

    private void PlaySound(string name, bool isMusic)
    {
        if (!soundDictionary.TryGetValue(name, out Sound sound))
        {
            Debug.LogWarning("Sound: " + name + " not found!");
            return;
        }

        // Play the sound
        if (isMusic)
        {
            // Play restarts the sound's own source and honours its loop flag. PlayOneShot below
            // instead lets several copies of the same effect overlap.
            sound.source.Play();
        }
        else
        {
            sound.source.PlayOneShot(sound.clip);
        }
    }

    private void StopSound(string name)
    {
        if (!soundDictionary.TryGetValue(name, out Sound sound))
        {
            Debug.LogWarning("Sound: " + name + " not found!");
            return;
        }

        // Stop the music
        sound.source.Stop();
    }

    public void SetMusicVolume(float volume)
    {
        SetVolume(musicTracks, volume);
    }

    public void SetSoundEffectsVolume(float volume)
    {
        SetVolume(soundEffects, volume);
    }

    private void SetVolume(Sound[] sounds, float volume)
    {
        foreach (Sound s in sounds)
        {
            // Sets an absolute volume, replacing each sound's configured volume rather than
            // scaling it. For example, 0.5 turns both a 1.0 sound and a 0.4 sound into 0.5.
            s.source.volume = volume;
        }
    }
}
