/*
 * Fetches loading screen images by URL, one at a time, in a single coroutine. It serves widgets
 * waiting to show an image before URLs only queued ahead. A finished download is written to a file
 * under the cache folder and kept in memory by URL, so later requests for the same URL are
 * answered at once. Run starts the coroutine only when none is running.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loading screen images: downloads them ahead by URL (the loading ads) into the cache folder and
/// hands UIDownloadLoadingImageTexture widgets their texture.
/// </summary>
public class DownloadLoadingImageManager : Singleton<DownloadLoadingImageManager>
{
	readonly List<UIDownloadLoadingImageTexture> waiting = new List<UIDownloadLoadingImageTexture>();
	readonly List<string> precache = new List<string>();
	readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
	bool isDownloading = false;

	string CacheFolder { get { return Path.Combine(Application.persistentDataPath, "LoadingImage"); } }

	public void AddDownloadTexture(UIDownloadLoadingImageTexture tex)
	{
		Texture cached;
		// An image already in memory is set at once and the widget is never queued.
		if (textures.TryGetValue(tex.url, out cached)) { tex.mainTexture = cached; return; }
		if (!waiting.Contains(tex)) waiting.Add(tex);
		Run();
	}

	/// <summary>Downloads an image into the cache before any widget shows it.</summary>
	public void AddDownloadTexture(string url)
	{
		// A URL that is empty, already loaded or already queued is not added again.
		if (!string.IsNullOrEmpty(url) && !textures.ContainsKey(url) && !precache.Contains(url))
			precache.Add(url);
		Run();
	}

	public void RemoveDownloadTexture(UIDownloadLoadingImageTexture tex)
	{
		waiting.Remove(tex);
	}

	/// <summary>Drops the images kept in memory (the files stay).</summary>
	public void Clear()
	{
		textures.Clear();
	}

	public void DeleteCachedImages()
	{
		textures.Clear();
		if (Directory.Exists(CacheFolder))
			Directory.Delete(CacheFolder, true);
	}

	void Run()
	{
		if (!isDownloading && (waiting.Count > 0 || precache.Count > 0))
			StartCoroutine(CoDownload());
	}

	IEnumerator CoDownload()
	{
		isDownloading = true;
		while (waiting.Count > 0 || precache.Count > 0)
		{
			// Waiting widgets go before queued URLs.
			string url = waiting.Count > 0 ? waiting[0].url : precache[0];
			// Drops the URL from the ahead queue too, so it is not fetched twice.
			precache.Remove(url);
			string file = Path.Combine(CacheFolder, ((uint)url.GetHashCode()).ToString("x8"));
			// An existing cache file counts as success with no download.
			bool ok = File.Exists(file);
			if (!ok)
			{
				using (WWW www = new WWW(url))
				{
					yield return www;
					ok = string.IsNullOrEmpty(www.error);
					if (ok)
					{
						Directory.CreateDirectory(CacheFolder);
						File.WriteAllBytes(file, www.bytes);
					}
					else
						Debug.LogWarning("DownloadLoadingImage " + url + " : " + www.error);
				}
			}
			Texture texture = null;
			if (ok)
			{
				texture = new Texture();
				texture.name = url;
				textures[url] = texture;
			}
			// Walks backwards so RemoveAt keeps the indexes valid. Every widget for this URL, and
			// any destroyed (null) widget, leaves the list, even when the download failed and no
			// texture is set.
			for (int i = waiting.Count - 1; i >= 0; --i)
			{
				if (waiting[i] != null && waiting[i].url != url) continue;
				if (waiting[i] != null && texture != null) waiting[i].mainTexture = texture;
				waiting.RemoveAt(i);
			}
		}
		isDownloading = false;
	}
}
