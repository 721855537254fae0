/*
 * Keeps one IceAudio per named channel on a child object called "[AudioPlayer:name]", cached in
 * audioPlayers, along with a volume for each channel. Most public methods resolve the channel
 * through GetAudioPlayer and forward the call to that player; when the channel is empty or has no
 * player, they do nothing or return a default. OnEnable destroys child players whose channel is no
 * longer listed and creates players for the listed channels. Update runs on the first frame after
 * enabling: it drops destroyed players and applies each player's sound-off state, resuming at the
 * channel volume. A negative volume argument stands for the stored channel volume.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode, AddComponentMenu("IceEngine/Audio/IceSoundManager"), RequireComponent(typeof(AudioListener))]
public class IceSoundManager : MonoBehaviour
{

    /// <summary>
    /// Prefix that marks a child as a channel player; ClearUnusePlayers strips it, along with the
    /// closing bracket, to recover the channel name.
    /// </summary>
    private const string PATTERN_START = "[AudioPlayer:";
    private const string PATTERN_NAME = "[AudioPlayer:{0}]";

    public List<string> channels = new List<string>();
    /// <summary>
    /// Holds only channels set through SetChannelVolume; any other channel reads the default of 1.
    /// </summary>
    private readonly Dictionary<string, float> volumes = new Dictionary<string, float>();
    private readonly Dictionary<string, IceAudio> audioPlayers = new Dictionary<string, IceAudio>();

    void OnEnable()
    {
        InitAudioPlayers();
    }

    void Update()
    {
        // Keys are gathered here and removed after the loop, because a Dictionary cannot be
        // changed while it is being enumerated; a destroyed IceAudio compares equal to null in
        // Unity.
        List<string> needRemove = new List<string>();
        IceAudio audioPlayer = null;
        foreach (KeyValuePair<string, IceAudio> entry in audioPlayers)
        {
            audioPlayer = entry.Value;
            if (audioPlayer == null)
            {
                needRemove.Add(entry.Key);
                continue;
            }

            if (audioPlayer._SoundOff == true)
            {
                audioPlayer.PauseAll();
            }
            else
            {
                audioPlayer.ResumeAll(GetChannelVolume(entry.Key)); ;
            }
        }

        if (needRemove.Count > 0)
        {
            foreach (string key in needRemove)
            {
                audioPlayers.Remove(key);
            }
        }
        // Disabling stops further Updates; enabling the component again reruns OnEnable and this
        // pass.
        enabled = false;
    }

    public void InitAudioPlayers()
    {
        IceAudio audioPlayer = null;
        ClearUnusePlayers();
        foreach (string channel in channels)
        {
            // Empty names are skipped; GetAudioPlayer would reject them anyway.
            if (string.IsNullOrEmpty(channel))
            {
                continue;
            }

            // TryGetValue yields null for an absent key, so a single check covers both a missing
            // entry and a destroyed player.
            audioPlayers.TryGetValue(channel, out audioPlayer);
            if (audioPlayer == null)
            {
                audioPlayers[channel] = GetAudioPlayer(channel, true);
            }
        }
    }

    public void ClearUnusePlayers()
    {
        string itemName = null;
        string trueName = null;
        int len = 0;
        IceAudio[] iceAudios = gameObject.GetComponentsInChildren<IceAudio>();
        foreach (IceAudio iceAudio in iceAudios)
        {
            itemName = iceAudio.name;
            if (itemName.StartsWith(PATTERN_START))
            {
                len = itemName.Length;
                // Example: "[AudioPlayer:Music]" has length 19 and the prefix has length 13, so
                // Substring(13, 5) gives "Music".
                trueName = itemName.Substring(PATTERN_START.Length, len - PATTERN_START.Length - 1);

                if (!channels.Contains(trueName))
                {
                    if (audioPlayers.ContainsKey(trueName))
                    {
                        audioPlayers.Remove(trueName);
                    }
                    // Destroy takes effect at the end of the frame, while the cache entry is
                    // removed at once.
                    GameObject.Destroy(iceAudio.gameObject);
                }
            }
        }
    }

    public virtual void Remove(string channel, int name)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            audioPlayer.Remove(name);
        }
    }
    public virtual void Stop(string channel, int name)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            audioPlayer.Stop(name);
        }
    }
    public virtual void Pause(string channel, int name)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            audioPlayer.Pause(name);
            ;
        }
    }

    public virtual void Mute(string channel, int name, bool value)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            audioPlayer.Mute(name, value);
            ;
        }
    }
    public virtual void StopAll(string channel)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            audioPlayer.StopAll();
        }
    }
    public virtual void PauseAll(string channel)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            audioPlayer.PauseAll();
        }
    }
    public virtual void MuteAll(string channel, bool value = true)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            audioPlayer.MuteAll(value);
        }
    }
    public virtual void ResumeAll(string channel, float volume = -1f)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            // A negative volume means the stored channel volume, which is 1 when none was set.
            audioPlayer.ResumeAll(volume < 0f ? GetChannelVolume(channel) : volume);
        }
    }

    public virtual void ClearAll(string channel)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            audioPlayer.ClearAll();
        }
    }

    /// <summary>
    /// Returns null when the channel has no player or when IceAudio.Play declines to play.
    /// </summary>
    public virtual AudioSource Play(string channel, int name, bool loop = false, float volume = -1f, float pitch = 1F, AudioRolloffMode mode = AudioRolloffMode.Linear, float delayTime = (float)0)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            return audioPlayer.Play(name, loop, volume < 0f ? GetChannelVolume(channel) : volume, pitch, mode, delayTime);
        }
        return null;
    }

    public virtual void PlaySoundAtPoint(string channel, int name, Vector3 position, float volume)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            audioPlayer.PlaySoundAtPoint(name, position, volume);
        }
    }

    public void SetVolume(string channel, int name, float volume)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            // Negative volumes become 0; unlike SetChannelVolume, there is no upper limit here.
            audioPlayer.SetVolume(name, volume < 0f ? 0f : volume);
        }
    }

    /// <summary>
    /// channel defaults to null, which GetAudioPlayer rejects, so a call that omits it always
    /// returns defaultVolume.
    /// </summary>
    public float GetVolume(int name, string channel = null, float defaultVolume = 1f)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            return audioPlayer.GetVolume(name);
        }
        return defaultVolume;
    }

    public void SetChannelVolume(string channel, float volume)
    {
        // The volume is clamped to [0,1], both stored and given to the player.
        volumes[channel] = volume < 0f ? 0f : (volume > 1f ? 1f : volume);
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            // Applies to every AudioSource under the player, not only to later Play calls.
            audioPlayer.SetVolumeAll(volumes[channel]);
        }
    }

    public float GetChannelVolume(string channel, float defaultVolume = 1f)
    {
        if (volumes.ContainsKey(channel))
        {
            return volumes[channel];
        }
        return defaultVolume;
    }

    public bool GetChannelSoundOff(string channel, bool defaultValue = false)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            return audioPlayer._SoundOff;
        }
        return defaultValue;
    }


    /// <summary>
    /// With autoPlay set, the SoundOff property runs, and it resumes the auto-play list when sound
    /// turns back on.
    /// </summary>
    public void SetChannelSoundOff(string channel, bool value, bool autoPlay = true)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            if (autoPlay)
            {
                audioPlayer.SoundOff = value;
            }
            else
            {
                // Writing the field directly skips the resume that the SoundOff property would run;
                // switching off still pauses.
                audioPlayer._SoundOff = value;
                if (value)
                {
                    audioPlayer.PauseAll();
                }
            }
        }
    }


    public AudioSource GetAudioSource(int name, string channel)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            return audioPlayer.GetAudioSource(name);
        }
        return null;
    }

    public int[] GetChannelAutoPlayList(string channel)
    {
        IceAudio audioPlayer = GetAudioPlayer(channel);
        if (audioPlayer != null)
        {
            // Returns the player's own array, so changes made to it reach the player.
            return audioPlayer.autoPlayList;
        }
        return null;
    }

    /// <summary>
    /// Resolves in order: the cache, then a direct child found by name, then a new child when
    /// autoCreate is set. The result is cached even when it is null, and Update removes null
    /// entries when it runs.
    /// </summary>
    public IceAudio GetAudioPlayer(string channel, bool autoCreate = false)
    {
        if (string.IsNullOrEmpty(channel))
        {
            return null;
        }
        IceAudio audioPlayer = null;
        string entryName = string.Format(PATTERN_NAME, channel);

        audioPlayers.TryGetValue(channel, out audioPlayer);
        if (audioPlayer == null)
        {
            Transform trans = transform.Find(entryName);
            if (trans == null)
            {
                if (autoCreate)
                {
                    GameObject go = new GameObject(entryName);
                    go.SetActiveRecursively(true);
                    go.transform.parent = transform;
                    audioPlayer = go.AddComponent<IceAudio>();
                }
            }
            else
            {
                audioPlayer = trans.GetComponent<IceAudio>();
            }

            audioPlayers[channel] = audioPlayer;
        }
        return audioPlayer;
    }
}
