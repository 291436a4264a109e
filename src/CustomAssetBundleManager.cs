using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads and keeps the game's asset bundles by name from the patch base URL. A bundle here is
/// the downloaded file's bytes; the game's assets themselves come from Resources placeholders.
/// </summary>
public class CustomAssetBundleManager : Singleton<CustomAssetBundleManager>
{
	public class LoadedAssetBundle
	{
		public string name;
		public byte[] bytes;
	}

	/// <summary>Bundles are fetched by URL and kept in memory (the cache path), not unpacked from a zip.</summary>
	public static bool isUseUnityCache = true;
	/// <summary>Scene name -> bundle holding it, from the bundle version list.</summary>
	public static Dictionary<string, string> IncludedScenesInBundle = new Dictionary<string, string>();

	public bool isReady = false;
	public Dictionary<string, WWW> downloadingWWWs = new Dictionary<string, WWW>();

	readonly Dictionary<string, LoadedAssetBundle> loadedBundles = new Dictionary<string, LoadedAssetBundle>();
	readonly Dictionary<string, string> downloadingErrors = new Dictionary<string, string>();
	string baseUrl = string.Empty;
	string platformName = string.Empty;

	public IEnumerator Initialize(string url, string platform)
	{
		baseUrl = url.EndsWith("/") || url.EndsWith("\\") ? url : url + "/";
		platformName = platform;
		yield break;
	}

	/// <summary>True when the bundle is already loaded; otherwise its download starts and false is returned.</summary>
	public bool DownloadAssetBundle(string name, uint crc)
	{
		if (loadedBundles.ContainsKey(name))
			return true;
		StartDownload(name);
		return false;
	}

	public void LoadAssetBundle(string name, bool isLoadingAssetBundleManifest)
	{
		if (!loadedBundles.ContainsKey(name))
			StartDownload(name);
	}

	public IEnumerator LoadEncryptedAssetBundle(string name)
	{
		if (loadedBundles.ContainsKey(name))
			yield break;
		StartDownload(name);
		WWW www;
		if (downloadingWWWs.TryGetValue(name, out www))
			yield return www;
		string error;
		while (GetLoadedAssetBundle(name, out error) == null && string.IsNullOrEmpty(error))
			yield return null;
	}

	/// <summary>The bundle once loaded, else null; error tells a failed download.</summary>
	public LoadedAssetBundle GetLoadedAssetBundle(string name, out string error)
	{
		if (downloadingErrors.TryGetValue(name, out error))
			return null;
		error = string.Empty;
		UpdateDownload(name);
		LoadedAssetBundle bundle;
		loadedBundles.TryGetValue(name, out bundle);
		if (bundle == null && downloadingErrors.TryGetValue(name, out error))
			return null;
		return bundle;
	}

	void StartDownload(string name)
	{
		if (downloadingWWWs.ContainsKey(name))
			return;
		downloadingErrors.Remove(name);
		downloadingWWWs.Add(name, new WWW(baseUrl + name));
	}

	void UpdateDownload(string name)
	{
		WWW www;
		if (!downloadingWWWs.TryGetValue(name, out www) || !www.isDone)
			return;
		downloadingWWWs.Remove(name);
		if (!string.IsNullOrEmpty(www.error))
			downloadingErrors[name] = www.error;
		else
			loadedBundles[name] = new LoadedAssetBundle { name = name, bytes = www.bytes };
		www.Dispose();
	}
}
