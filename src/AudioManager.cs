/*
 * Plays background music and one-shot UI sounds through two AudioSources that Awake adds to this
 * GameObject, reachable through the static Instance. Music changes go through a small state
 * machine run by Update. StartTransitionMusic stores the next clip and enters Stop, which swaps in
 * and starts that clip on the next frame, and FadeIn then raises the volume over three seconds.
 * While PauseMusic has set isPopuped, Update leaves the music volume at zero until ResumeMusic
 * restores it. Both volumes persist in PlayerPrefs under the keys in Constants.
 */
using UnityEngine;

public class AudioManager:MonoBehaviour
{
    enum State
    {
        Normal,
        FadeOut,
        Stop,
        FadeIn
    }
    public static  AudioManager Instance = null;
    public AudioClip[] fixedSound;
    State state;
    AudioSource musicSource;
    AudioSource soundSource;
    /// <summary>
    /// Seconds spent in the current state. Update adds the frame time before checking it, and each
    /// state change resets it to zero.
    /// </summary>
    float time;
    float musicVolume;
    float soundVolume;
    /// <summary>
    /// True while PauseMusic has muted the music. Update and SetMusicVolume then skip volume
    /// writes, so a fade does not undo the mute.
    /// </summary>
    bool isPopuped;
    AudioClip fadeinClip;
    void Awake()
    {
        Instance = this;
        musicSource = gameObject.AddComponent<AudioSource>();
        soundSource = gameObject.AddComponent<AudioSource>();
        // Both AudioSources must exist before these reads, because GetSoundVolume also writes to
        // soundSource.
        musicVolume = GetMusicVolume ();
        musicSource.volume = musicVolume;
        soundVolume = GetSoundVolume ();
        soundSource.volume = soundVolume;
    }
    void Update()
    {
        time += Time.deltaTime;
        switch (state) 
        {
        case State.FadeOut:
            if(!isPopuped)
                musicSource.volume = (1.0f - time / 3.0f) * musicVolume;
            if (time > 2) 
            {
                time = 0;
                state = State.Stop;
                if (!isPopuped) 
                    musicSource.volume = 0;
                musicSource.Stop ();
            }
            break;
        case State.Stop:
            // Update has already added one frame's time before this check, so this branch runs on
            // the first frame after StartTransitionMusic.
            if (time > 0) 
            {
                time = 0;
                state = State.FadeIn;
                musicSource.clip = fadeinClip;
                musicSource.Play ();
            }
            break;
        case State.FadeIn:
            if (!isPopuped)
                musicSource.volume = (time / 3.0f ) * musicVolume;
            if (time > 3) 
            {
                time = 0;
                state = State.Normal;
                if (!isPopuped) 
                    musicSource.volume = musicVolume;
            }
            break;
        }
    }
    public void PlayMusic()
    {
        AudioClip clip = Packages.Instance.Current.music;
        if (clip == null) 
        {
            string path;
            if (Packages.Instance.Current.starting)
                path = Application.streamingAssetsPath + "/packages/" + Packages.Instance.Current.name;
            else
                path = Application.persistentDataPath + "/packages/" + Packages.Instance.Current.name;
            // The loaded clip is cached on the package, so later calls skip the bundle, and
            // unloading with false keeps that clip alive. If the bundle fails to load, no music
            // change starts.
            AssetBundle assetBundle = AssetBundle.LoadFromFile (path);
            if (assetBundle) 
            {
                Packages.Instance.Current.music = assetBundle.LoadAsset<AudioClip>(Packages.Instance.Current.name);
                StartTransitionMusic (Packages.Instance.Current.music, false);
                assetBundle.Unload (false);
            }
        }
        else
            StartTransitionMusic (clip, false);
    }
    public void PlaySound()
    {
        PlaySound ("button");
    }
    public void PlaySound(string name)
    {
        // Cleared first so that an unmatched name leaves no clip and the previous sound is not
        // replayed. The first clip with a matching name wins.
        soundSource.clip = null;
        for(int i =  0 ; i < fixedSound.Length; i++)
        {
            var clip = fixedSound[i];
            if(clip.name == name)
            {
                soundSource.clip = clip;
                soundSource.volume = soundVolume;
                break;
            }
        }
        if (soundSource.clip == null)
            Debug.Log ("soundSource.clip is null");
        else
            soundSource.Play ();

    }
    public void SetMusicVolume(float pMusicVolume)
    {
        musicVolume = pMusicVolume;
        // During a transition the fade reads musicVolume every frame, so the new value still takes
        // effect there.
        if (state == State.Normal && !isPopuped)
            musicSource.volume = musicVolume;
        PlayerPrefs.SetFloat (Constants.MusicVolume, pMusicVolume);
        PlayerPrefs.Save ();
    }
    public float GetMusicVolume ()
    {
        return PlayerPrefs.GetFloat (Constants.MusicVolume, 1.0f);
    }
    public void SetSoundVolume(float pSoundVolume)
    {
        soundVolume = pSoundVolume;
        soundSource.volume = soundVolume;
        PlayerPrefs.SetFloat (Constants.SoundVolume, soundSource.volume);
        PlayerPrefs.Save();

    }
    public float GetSoundVolume ()
    {
        soundSource.volume = PlayerPrefs.GetFloat (Constants.SoundVolume, 1.0f);
        this.soundVolume = soundSource.volume;

        return soundSource.volume;
    }
    public void PlayMainMusic(bool atStart = false)
    {
        foreach (var clip in fixedSound) 
        {
            if (clip.name == "menu")
            {
                // At start the menu clip plays at once and loops, skipping the one-frame stop and
                // the fade-in.
                if (!atStart)
                    StartTransitionMusic (clip, true);
                else 
                {
                    musicSource.clip = clip;
                    musicSource.loop = true;
                    musicSource.Play ();
                }

                break;
            }
        }
    }
    void StartTransitionMusic(AudioClip clip, bool onMenu)
    {
        fadeinClip = clip;
        state = State.Stop;
        time = 0;
        musicVolume = GetMusicVolume ();
    }
    public void StopMusic()
    {
        musicSource.volume = 0;
        musicSource.Stop ();

    }
    public void PauseMusic()
    {
        isPopuped = true;
        musicSource.volume = 0.0f;
    }
    public void ResumeMusic()
    {
        isPopuped = false;
        musicSource.volume = musicVolume;
    }
    public void DelayResumeMusic()
    {
        // Invoke finds the method by this name string, so renaming ResumeMusic would silently stop
        // the delayed call.
        Invoke ("ResumeMusic", 0.5f);
        Native.Instance.CrashLog ("ResumeMusic");
    }
}
