/*
 * Plays the clips in audioClips by index through child AudioSources named "Audio:{index}", which
 * GetAudioSource finds or creates and caches in AUDIO_SOURCE. Indexes are clamped before use, so a
 * negative one maps to 0 and one past the end maps to the last clip. Play does nothing while
 * _SoundOff is set, and it throttles repeat calls per index through AUDIO_CALL_TIME and delayTime.
 * The methods ending in All act on every AudioSource under this object, and ResumeAll plays
 * entries of autoPlayList as loops. Update runs on the first frame after enabling: it destroys all
 * children, applies the sound-off state and disables itself.
 */
using System.Collections;
using System.Collections.Generic;
using IceEngine.Utils;
using UnityEngine;

[ExecuteInEditMode,AddComponentMenu("IceEngine/Audio/IceAudio")]
public class IceAudio : MonoBehaviour
{
	private const string DEFAULT_ROOT = "Audio";
	private const string PATTERN_NAME = "Audio:{0}";
	private const string PATTERN_PATH = "{0}/{1}";
	private AudioSource[] AUDIO_SOURCE;
	/// <summary>
	/// Time of the last accepted Play for each index; float.MinValue lets the first call pass any
	/// ordinary delayTime check.
	/// </summary>
	private float[] AUDIO_CALL_TIME;
	public string AUDIO_ROOT = "Audio";
	public int[] autoPlayList;
	public int autoPlayNum = 1;
	public AudioClip[] audioClips;
	/// <summary>
	/// Starts true, so Play returns null until this is cleared, either directly or through
	/// SoundOff.
	/// </summary>
	public bool _SoundOff = true;

	/// <summary>
	/// Both arrays are sized from audioClips.Length on the first call only; on later calls the
	/// cached slots are kept.
	/// </summary>
	private void Init()
	{
		if(AUDIO_SOURCE == null)
		{
			int len = audioClips.Length;
			AUDIO_SOURCE = new AudioSource[len];
			AUDIO_CALL_TIME = new float[len];
			for(int i=0; i < len; i++){
				AUDIO_CALL_TIME[i] = float.MinValue;
			}
		}
	}


    void Update()
    {

        // Child sources are destroyed, then the sound-off state is applied once, and the component
        // turns itself off. Destroy waits for the end of the frame, so each child is detached first.
        while(transform.GetChildCount() > 0){
            Transform child = transform.GetChild(0);
            child.parent = null;
            GameObject.Destroy(child.gameObject);
        }
        if(_SoundOff){
            PauseAll();
        }else{
            ResumeAll();
        }
        enabled = false;
    }

	/// <summary>
	/// Only a source that is playing is stopped, detached and destroyed. The slot is cleared either
	/// way, so an idle child stays in place and GetAudioSource finds it again by name.
	/// </summary>
	public virtual void Remove (int name){//移除AudioSource组件
		AudioSource src = GetAudioSource (name);
		if (src != null && src.isPlaying) {
			src.Stop ();
			src.transform.parent = null;
			GameObject.Destroy(src.gameObject);
		}
		AUDIO_SOURCE [name] =null;
	}
	public virtual void Stop (int name){//调用AudioSource组件的stop
		AudioSource src = GetAudioSource (name);
		if (src != null) {
			src.Stop();
		}
	}
	public virtual void Pause (int name){
		AudioSource src = GetAudioSource (name);
		if (src != null) {
			src.Pause ();
		}
	}

	public virtual void Mute (int name,bool value){
		AudioSource src = GetAudioSource (name);
		if (src != null) {
			src.mute = value;
		}
	}
	public virtual void StopAll (){
		AudioSource[] sources = gameObject.GetComponentsInChildren<AudioSource> ();
		foreach (AudioSource source in sources) {
			source.Stop();
		}
	}
	public virtual void PauseAll (){
		AudioSource[] sources = gameObject.GetComponentsInChildren<AudioSource> ();
		foreach (AudioSource source in sources) {
			source.Pause();
		}	
	}
	public virtual void MuteAll (bool value=true){
		AudioSource[] sources = gameObject.GetComponentsInChildren<AudioSource> ();
		foreach (AudioSource source in sources) {
			source.mute = value;
		}	
	}
	public virtual void ResumeAll (float volume = 1f){
		// With an empty autoPlayList this returns before pausing, so current playback is left as
		// it is.
		if(autoPlayList.Length < 1){
			return;
		}
		PauseAll ();

		if (autoPlayNum > 0 && autoPlayList.Length > 0) {
			
			// autoPlayNum is capped to the list length and written back; for example, a list of
			// two entries with autoPlayNum 3 leaves autoPlayNum at 2.
			autoPlayNum = autoPlayNum <= autoPlayList.Length ? autoPlayNum : autoPlayList.Length;
			IList<int> slt = ArrayUtil.Select<int> (autoPlayList, autoPlayNum);
			foreach (int i in slt) {
				Play(i,true,volume);
			}
		}
	}

	public virtual void ClearAll (){
		StopAll ();
		if (AUDIO_SOURCE == null) {
			return;
		}
		// Slots are not cleared here, but destroyed components compare equal to null in Unity, so
		// GetAudioSource rebuilds them later.
		foreach (AudioSource source in AUDIO_SOURCE) {
			if (source != null) {
				GameObject.Destroy(source.gameObject);
			}
		}
	}

	public virtual AudioSource Play(int name, bool loop = false, float volume = 1F,float pitch = 1F, AudioRolloffMode mode = AudioRolloffMode.Linear,float delayTime = 0F)
    {

		int len = audioClips.Length;
		if(len <= 0)
			return null;

        Init();
		// Clamp example with three clips: 7 becomes 2 and -1 becomes 0.
		name = name >= 0 ? (name < len ? name : len - 1) : 0;


        float time = Time.realtimeSinceStartup;
        // Example: with delayTime 0.5, the last accepted call at 10.0 and now at 10.3, the gap of
        // 0.3 is less than 0.5, so the call returns null and the timestamp is left unchanged.
        if (_SoundOff == true || time - AUDIO_CALL_TIME[name] < delayTime)
        {
            return null;
        }

        // The time is stored before the source lookup, so a call whose lookup fails still counts
        // as a call.
        AUDIO_CALL_TIME[name] = time;

        if (loop)
        {
            // A looped play first stops and destroys any playing source for the index, so it
            // starts from a fresh child.
            Remove(name);
        }

     
        //play
        AudioSource src = GetAudioSource(name, true);
        // GetAudioSource returns null when the clip is missing: nothing plays.
        if (src == null)
        {
            return null;
        }
        if (src.isPlaying)
        {
            // A looped source that is still playing is returned as it is; a one-shot is stopped
            // and restarted from the beginning.
            if (loop)
            {
                return src;
            }
            src.Stop();
        }

        PlaySrc(src, loop, volume, pitch, mode);
        
        return src;
    }


    public void PlaySoundAtPoint(int name, Vector3 position, float volume)
    {
        AudioClip clip = GetAudioClip(name);
        if (clip != null)
        {
            // PlayClipAtPoint plays through a temporary source of its own, so this skips
            // _SoundOff, the delay check and the child cache.
            AudioSource.PlayClipAtPoint(clip, position, volume);
        }
    }

    private static void PlaySrc(AudioSource src, bool loop, float volume, float pitch, AudioRolloffMode mode)
    {
        src.loop = loop;
        src.pitch = pitch;
        src.rolloffMode = mode;
        src.playOnAwake = false;
        src.volume = volume;
        src.Play();
    }

    public bool SoundOff{
        set{
            // Setting the current value does nothing; a change either pauses everything or runs
            // ResumeAll at volume 1.
            if(_SoundOff == value){
                return;
            }
            _SoundOff = value;
            if (value)
            {
                PauseAll();
            }
            else
            {
                ResumeAll();
            }
        }get{
            return _SoundOff;
        }
    }

    public void SetVolume(int name, float volume)
    {
        AudioSource src = GetAudioSource(name);
        if (src != null)
        {
            src.volume = volume;
        }
    }

    public float GetVolume(int name)
    {
        AudioSource src = GetAudioSource(name);
        if (src != null)
        {
            return src.volume;
        }
        return 0f;
    }

    public virtual void SetVolumeAll(float value)
    {
        AudioSource[] sources = gameObject.GetComponentsInChildren<AudioSource>();
        foreach (AudioSource source in sources)
        {
            source.volume = value;
        }
    }

    public AudioSource GetAudioSource(int name, bool autoCreate = false)
    {
        int len = audioClips.Length;
        Init();
        name = name >= 0 ? (name < len ? name : len - 1) : 0;

        string entryName = string.Format(PATTERN_NAME, name);

        // Lookup order: the cached slot, then a direct child found by name, then a new child when
        // autoCreate is set.
        AudioSource src = AUDIO_SOURCE[name];
        if (src != null)
        {
            return src;
        }
        
        Transform trans = transform.Find(entryName);
        if (trans != null)
        {
            src = trans.GetComponent<AudioSource>();
            AUDIO_SOURCE[name] = src;
        }
        
        if (src == null){
            if (autoCreate)
            {
                GameObject go = new GameObject(entryName);
                go.SetActive(true);
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                src = go.AddComponent<AudioSource>();
                src.clip = GetAudioClip(name);
                // A source is cached only when it received a clip; otherwise the method returns
                // null.
                if(src.clip != null){
                    AUDIO_SOURCE[name] = src;
                }else{
                    src = null;
                }
            }
        }

        return src;
    }

    public AudioClip GetAudioClip(int name)
    {
		int len = audioClips.Length;
		if(len < 1){
			return null;
		}
        return audioClips[name >= 0 ? (name < len ? name : len - 1) : 0];
    }

    public bool IsPlaying(int name)
    {
        AudioSource src = GetAudioSource(name);
        return src == null ? false : src.isPlaying;
    }

    public AudioSource[] GetAllAudioSources()
    {
        return transform.GetComponentsInChildren<AudioSource>();
    }
}
