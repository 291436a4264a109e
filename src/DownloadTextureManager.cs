using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloads the images of UIDownloadTexture widgets by URL, one at a time, and hands each its
/// texture; images are kept by URL (and, for bCacheSave widgets, as files under the cache folder).
/// </summary>
public class DownloadTextureManager : Singleton<DownloadTextureManager>
{
	protected readonly List<UIDownloadTexture> waiting = new List<UIDownloadTexture>();
	protected readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
	protected bool isDownloading = false;

	protected virtual string CacheFolder { get { return Path.Combine(Application.persistentDataPath, "DownloadTexture"); } }

	public void AddDownloadTexture(UIDownloadTexture tex)
	{
		Texture cached;
		if (textures.TryGetValue(tex.url, out cached)) { tex.mainTexture = cached; return; }
		if (!waiting.Contains(tex)) waiting.Add(tex);
		if (!isDownloading) StartCoroutine(CoDownload());
	}

	public void RemoveDownloadTexture(UIDownloadTexture tex)
	{
		waiting.Remove(tex);
	}

	IEnumerator CoDownload()
	{
		isDownloading = true;
		while (waiting.Count > 0)
		{
			UIDownloadTexture tex = waiting[0];
			string url = tex.url;
			Texture texture = null;
			yield return StartCoroutine(CoFetch(url, tex.bCacheSave, t => texture = t));
			for (int i = waiting.Count - 1; i >= 0; --i)
			{
				if (waiting[i] == null || waiting[i].url != url) continue;
				if (texture != null) waiting[i].mainTexture = texture;
				waiting.RemoveAt(i);
			}
			waiting.Remove(tex);
		}
		isDownloading = false;
	}

	/// <summary>Reads the image from the cache file when saved before, else downloads it.</summary>
	protected IEnumerator CoFetch(string url, bool bCacheSave, System.Action<Texture> done)
	{
		string file = Path.Combine(CacheFolder, ((uint)url.GetHashCode()).ToString("x8"));
		byte[] bytes = null;
		if (File.Exists(file))
			bytes = File.ReadAllBytes(file);
		else
		{
			using (WWW www = new WWW(url))
			{
				yield return www;
				if (string.IsNullOrEmpty(www.error))
				{
					bytes = www.bytes;
					if (bCacheSave)
					{
						Directory.CreateDirectory(CacheFolder);
						File.WriteAllBytes(file, bytes);
					}
				}
				else
					Debug.LogWarning("DownloadTexture " + url + " : " + www.error);
			}
		}
		Texture texture = null;
		if (bytes != null)
		{
			texture = new Texture();
			texture.name = url;
			textures[url] = texture;
		}
		done(texture);
	}
}
