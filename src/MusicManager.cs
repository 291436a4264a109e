/*
 * Plays background music tracks that fade in and out. Each Music instance owns an instantiated
 * prefab with an AudioSource, whose volume is the track's fade level times the speaker volume.
 * MusicManager keeps a list of tracks and ticks them every 0.1 seconds from a coroutine started in
 * OnEnable, destroying and removing each track whose Tick returns false. PlayMusic reuses a listed
 * track of the same name or loads a new one and fades it in. StopMusic and StopAllMusic start
 * fade-outs that end in the track's removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Music
{
	public readonly string Name;
	
	private GameObject MusicObject;
	private AudioSource MusicSource;
	
	private bool bIsFadeOut;
	private float FadeTime;
	private float EndTime;
	private float SpeakerVolume;
	private float Volume;
	
	private float ReturnTime; // 이 시간에 반납한다는 개념
	
	private static readonly string Path = "Prefabs/Music/";
	public static readonly string BGM_Battle	= "BGM_Battle";
	public static readonly int iBattleBGMKind = 5;

	public static readonly string BGM_Lobby 	= "BGM_Lobby1";
	public static readonly string BGM_BattleResult_Victory = "BGM_BattleResult_Victory";
	public static readonly string BGM_BattleResult_Defeat = "BGM_BattleResult_Defeat";
	public static readonly string BGM_Stove_Enchant = "BGM_Stove_Enchant";
	public static readonly string BGM_Summon_Effect = "BGM_Summon_Effect";
	public static readonly string BGM_DestinyTemple = "BGM_DestinyDice_Enter";
	
	/// <summary>
	/// Looks in the music asset bundle first and falls back to Resources under Path; returns null
	/// when neither has the name.
	/// </summary>
	public static UnityEngine.Object GetMusicObject( string szMusicName )
	{
		UnityEngine.Object resourceObj = ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.Music, szMusicName, ResourceManager.StringKeys.ext, true);
		 
		if(resourceObj == null)
		{
			resourceObj = Resources.Load(Utility.Game.AppendString(Path, szMusicName));
		}
		
		return resourceObj;
	}
	
	public Music(String szName)
	{
		Name = szName;
		
		UnityEngine.Object obj = GetMusicObject(szName);
		this.MusicObject = UnityEngine.Object.Instantiate(obj) as GameObject;
		this.MusicSource = this.MusicObject.GetComponent<AudioSource>();
		UnityEngine.Object.DontDestroyOnLoad( this.MusicObject );
		ReturnTime = 0.0f;
	}

	/// <summary>
	/// Takes an already loaded resource, which lets MusicManager check for null before constructing
	/// the track.
	/// </summary>
	public Music(String szName, UnityEngine.Object resourceObj)
	{
		Name = szName;
		
		UnityEngine.Object obj = resourceObj;
		this.MusicObject = UnityEngine.Object.Instantiate(obj) as GameObject;
		this.MusicSource = this.MusicObject.GetComponent<AudioSource>();
		UnityEngine.Object.DontDestroyOnLoad( this.MusicObject );
		ReturnTime = 0.0f;
	}

	public void PlayMusic(bool bMute)
	{
		this.MusicSource.mute = bMute;
		this.MusicSource.PlayOneShot(this.MusicSource.clip);
	}

	public void StopMusic()
	{
		this.MusicSource.Stop();
	}
	
	public void Mute(bool bMute)
	{
		MusicSource.mute = bMute;
	}
	
	public void SetSpeakerVolume(float fVolume)
	{
		SpeakerVolume = fVolume;
		// The source volume is always the product of the two values; a Volume of 0.5 with a
		// speaker volume of 0.8 gives 0.4.
		MusicSource.volume = Volume * SpeakerVolume;
	}
	
	public void SetVolume(float fVolume)
	{
		Volume = fVolume;
		MusicSource.volume = Volume * SpeakerVolume;
	}
	
	public float GetVolume()
	{
		return MusicSource.volume;
	}
	
	public void Clear()
	{
		UnityEngine.Object.DestroyImmediate(this.MusicObject);
	}
	
	/// <summary>
	/// Resets ReturnTime, cancelling a pending removal of a finished track. A track that is already
	/// playing keeps its source playing and only has the fade timer restarted; otherwise it starts
	/// from silence.
	/// </summary>
	public void FadeIn(float fFadeTime, float fSpeakerVolume, bool bMute)
	{
		SpeakerVolume = fSpeakerVolume;
		FadeTime = fFadeTime;
		EndTime = Time.time + fFadeTime;
		bIsFadeOut = false;
		ReturnTime = 0.0f;
		
		if(this.MusicSource.isPlaying)
			return;
		
		Volume = 0;
		MusicSource.volume = 0;
		MusicSource.Play();
		MusicSource.mute = bMute;
	}
	
	public void FadeOut(float fFadeTime)
	{
		FadeTime = fFadeTime;
		EndTime = Time.time + fFadeTime;
		bIsFadeOut = true;
	}
	
	public bool Tick()
	{
		// A positive EndTime means a fade is running; rate is the fraction of FadeTime still
		// remaining, clamped to 0..1.
		if (EndTime > 0)
		{			
			float v = this.Volume;
			
			float rate = 0;
			if (Time.time > this.EndTime)
			{
				rate = 0;
			}
			else
			{
				// With a FadeTime of 2 and 0.5 s elapsed, rate is 1.5 / 2 = 0.75, so a fade-out
				// sets Volume to 0.75 and a fade-in turns it into 0.25.
				rate = (this.EndTime - Time.time) / this.FadeTime;
			}
			
			rate = Mathf.Clamp(rate, 0, 1);
			
			if (bIsFadeOut)
			{
				if (rate <= 0)
				{
					MusicSource.Stop();
					// A finished fade-out stops the source and returns false, which makes
					// MusicManager destroy the track.
					return false;
				}
			}
			else
			{
				rate = 1 - rate;
			}
			
			this.Volume = rate;
			v = this.Volume * this.SpeakerVolume;
			
			this.MusicSource.volume = v;
			
			// Zeroing EndTime ends a completed fade-in, so later ticks leave Volume untouched.
			if (!bIsFadeOut && Volume >= 1)
			{
				EndTime = 0;
			}
		}
		
		if(ReturnTime > 0)
		{
			if( ReturnTime < Time.time )
			{
				ReturnTime = 0.0f;
				
				return false;
			}
		}
		else if( this.MusicSource.loop == false && !MusicSource.isPlaying)
		{
			// A non-looping track that has stopped gets a removal time one second ahead, and Tick
			// returns false once that time passes.
			ReturnTime = Time.time + 1.0f;
		}
				
		return true;
	}	
}

public class MusicManager:Singleton<MusicManager>
{
	private bool Mute;
	
	private float SpeakerVolume = 1f;
	private float Volume = 1f;
	
	public string lastMusicName;
	
    private List<Music> ListMusic = new List<Music>();
	private string strLobbyBGM = string.Empty;
	
	public MusicManager()
	{
		
	}
	
	public float speakerVolume{
		get {
		    return SpeakerVolume;
		}
		set {
			SetSpeakerVolume(value);
		}
	}
	
	/// <summary>
	/// The first instance persists across scenes; a later duplicate removes only its own component,
	/// not its GameObject.
	/// </summary>
	protected override void Awake() 
	{
		if (s_Instance == null) 
		{
			s_Instance = gameObject.GetComponent<MusicManager>();
			DontDestroyOnLoad(gameObject);
		} 
		else if (s_Instance != this) 
		{
			Destroy(this);
		}
	}
	
	public override void Init()
	{
		speakerVolume = ConfigManager.instance.GetWantedFloat(ConfigType.CT_BGMVolume);
	}
	
	public void OnEnable()
	{
		StartCoroutine(StartTick());
	}
	
	private void Tick()
	{
		int i = 0;
		while (i < this.ListMusic.Count)
		{
			if (!this.ListMusic[i].Tick())
			{
				this.ListMusic[i].Clear();
				this.ListMusic.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}	
	}
	
	
	private IEnumerator StartTick()
	{
		while(true)
		{
			Tick();
			
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	
	private void SetMute(bool b)
	{
		// Skipped when the value is unchanged, so tracks are not re-muted on every volume change.
		if (Mute == b) return;
		Mute = b;
		for (int i = 0; i < this.ListMusic.Count; i++)
		{
			this.ListMusic[i].Mute(this.Mute);
		}
	}
	
	private void SetSpeakerVolume(float fVolume)
	{
		SpeakerVolume = Mathf.Clamp01(fVolume);

		for (int i = 0; i < this.ListMusic.Count; i++)
		{
			this.ListMusic[i].SetSpeakerVolume(this.SpeakerVolume);
		}
		// A speaker volume of zero or less mutes every track.
		SetMute(SpeakerVolume <= 0);
		
	}
	
	public void SetVolume(float fVolume)
	{
		Volume = fVolume;
		
		for (int i = 0; i < this.ListMusic.Count; i++)
		{			
			this.ListMusic[i].SetVolume(fVolume);
		}
	}
	
	/// <summary>
	/// Only the first track with a matching name fades out, and it is removed once the fade
	/// completes.
	/// </summary>
	public void StopMusic(string strName, float fFadeTime)
	{
		for (int i = 0; i < this.ListMusic.Count; i++)
		{
			if (this.ListMusic[i].Name.Equals(strName))
			{
				this.ListMusic[i].FadeOut(fFadeTime);
				break;
			}
		}
	}
	
	public void StopAllMusic(float fFadeTime = 1f)
	{
		for (int i = 0; i < this.ListMusic.Count; i++)
		{
			this.ListMusic[i].FadeOut(fFadeTime);
		}
	}

	public void SetLobbyBGM( string InBGM )
	{
		strLobbyBGM = InBGM;
	}

	/// <summary>
	/// Falls back to BGM_Lobby unless SetLobbyBGM has stored a non-empty name.
	/// </summary>
	public bool PlayLobbyBGM()
	{
		string bgmName = Music.BGM_Lobby;

		if(string.IsNullOrEmpty(strLobbyBGM) == false)
		{
			bgmName = strLobbyBGM;
		}

		return PlayMusic(bgmName);
	}
	
	public bool PlayMusic(string strName, float fFadeTime = 1f)
	{
		if(string.IsNullOrEmpty(strName))
			return false;
		
		// Recorded before loading, so it names the request even when loading fails;
		// MoviePlayerManager resumes this name after a movie.
		lastMusicName = strName;
		
		for (int i = 0; i < this.ListMusic.Count; i++)
		{
			if (this.ListMusic[i].Name.Equals(strName))
			{
				// A matching track, even one that is fading out, is switched to a fade-in, which
				// also cancels its pending removal.
				this.ListMusic[i].FadeIn(fFadeTime, this.SpeakerVolume, this.Mute);
				return true;
			}
		}
		
		UnityEngine.Object obj = Music.GetMusicObject( strName );
		if(obj == null)
		{
			return false;
		}
		
		this.ListMusic.Add(new Music(strName, obj));
		this.ListMusic[this.ListMusic.Count-1].FadeIn(fFadeTime, this.SpeakerVolume, this.Mute);
		
		return true;
	}
}
