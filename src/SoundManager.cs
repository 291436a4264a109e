/*
 * Loads a sound prefab by key, instantiates it under this object, plays its AudioSource and tracks
 * the play in a list with its type, so volume changes reach sounds already playing. Update
 * destroys each play whose source has stopped or whose object is gone, and ClearType and Clear end
 * plays early. Voice sounds follow VoiceVolume and every other type follows SpeakerVolume.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays effect, UI and voice sounds by key; each plays on its own object that is removed when
/// it ends. Effects and voices have their own volume settings.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	/// <summary>
	/// Used only when the asset bundle lookup returns null; key "Hit" then loads
	/// "Prefabs/Sound/Hit".
	/// </summary>
	static readonly string Path = "Prefabs/Sound/";

	/// <summary>
	/// One started sound; its type chooses which volume it gets when the settings change later.
	/// </summary>
	class Playing
	{
		public eSoundType type;
		public GameObject go;
		public AudioSource source;
	}

	readonly List<Playing> ListPlaying = new List<Playing>();
	float SpeakerVolume = 1f;
	float VoiceVolume = 1f;

	/// <summary>
	/// Clamped to 0..1, so setting 1.5 stores 1, then every tracked source is updated at once.
	/// </summary>
	public float speakerVolume { get { return SpeakerVolume; } set { SpeakerVolume = Mathf.Clamp01(value); UpdateVolumes(); } }
	public float voiceVolume { get { return VoiceVolume; } set { VoiceVolume = Mathf.Clamp01(value); UpdateVolumes(); } }

	protected override void Awake()
	{
		if (s_Instance == null)
		{
			s_Instance = gameObject.GetComponent<SoundManager>();
			DontDestroyOnLoad(gameObject);
		}
		else if (s_Instance != this)
		{
			// A later duplicate removes only this component, not its GameObject.
			Destroy(this);
		}
	}

	float VolumeOf(eSoundType type)
	{
		return type == eSoundType.SoundsVoice ? VoiceVolume : SpeakerVolume;
	}

	void UpdateVolumes()
	{
		for (int i = 0; i < ListPlaying.Count; ++i)
			ListPlaying[i].source.volume = VolumeOf(ListPlaying[i].type);
	}

	static Object LoadSound(string key)
	{
		Object obj = ResourceManager.LoadData<Object>(AssetBundleNames.Effect, key, ResourceManager.StringKeys.ext, true);
		if (obj == null)
			obj = Resources.Load(Utility.Game.AppendString(Path, key));
		return obj;
	}

	/// <summary>Plays a sound, at the owner's place when the owner is a GameObject.</summary>
	public void Active(Object owner, string key, eSoundType type = eSoundType.Sounds)
	{
		// A muted channel skips loading, so a sound started at volume 0 is never tracked and stays
		// silent even if the volume is raised afterwards.
		if (string.IsNullOrEmpty(key) || VolumeOf(type) <= 0f)
			return;
		Object obj = LoadSound(key);
		if (obj == null)
			return;
		GameObject go = Instantiate(obj) as GameObject;
		if (go == null)
			return;
		AudioSource source = go.GetComponent<AudioSource>();
		if (source == null)
			source = go.AddComponent<AudioSource>();
		GameObject ownerGo = owner as GameObject;
		// The manager is kept across scene loads, so its child sounds are too; a non-GameObject
		// owner leaves the sound at the prefab's own position.
		go.transform.parent = transform;
		if (ownerGo != null)
			go.transform.position = ownerGo.transform.position;
		source.volume = VolumeOf(type);
		source.Play();
		ListPlaying.Add(new Playing { type = type, go = go, source = source });
	}

	/// <summary>The length of a sound in seconds, 0 when it is not found.</summary>
	public float GetSoundTime(string key)
	{
		// Reads the loaded prefab without instantiating it.
		GameObject go = LoadSound(key) as GameObject;
		AudioSource source = go != null ? go.GetComponent<AudioSource>() : null;
		return source != null && source.clip != null ? source.clip.length : 0f;
	}

	void Update()
	{
		// Walks backward so RemoveAt does not skip the next entry; a null go means the object was
		// destroyed elsewhere.
		for (int i = ListPlaying.Count - 1; i >= 0; --i)
		{
			if (ListPlaying[i].go != null && ListPlaying[i].source.isPlaying)
				continue;
			if (ListPlaying[i].go != null)
				Destroy(ListPlaying[i].go);
			ListPlaying.RemoveAt(i);
		}
	}

	public void ClearType(eSoundType type)
	{
		for (int i = ListPlaying.Count - 1; i >= 0; --i)
		{
			if (ListPlaying[i].type != type)
				continue;
			if (ListPlaying[i].go != null)
				Destroy(ListPlaying[i].go);
			ListPlaying.RemoveAt(i);
		}
	}

	public void Clear()
	{
		for (int i = 0; i < ListPlaying.Count; ++i)
			if (ListPlaying[i].go != null)
				Destroy(ListPlaying[i].go);
		ListPlaying.Clear();
	}
}
