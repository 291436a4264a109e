// Stand-in for the UniWebView plug-in: a web view that keeps its page history and reports each page
// as loaded (nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public delegate void LoadBeginDelegate(UniWebView webView, string loadingUrl);
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);

	public event LoadBeginDelegate OnLoadBegin;
	public event LoadCompleteDelegate OnLoadComplete;

	public string url;
	public bool isShown { get; private set; }
	readonly List<string> history = new List<string>();
	int current = -1;

	public void Load() => Load(url);

	public void Load(string aUrl)
	{
		history.RemoveRange(current + 1, history.Count - current - 1);
		history.Add(aUrl);
		current = history.Count - 1;
		Open();
	}

	void Open()
	{
		url = history[current];
		OnLoadBegin?.Invoke(this, url);
		OnLoadComplete?.Invoke(this, true, null);
	}

	public void Show() => isShown = true;
	public void Hide() => isShown = false;
	public bool CanGoBack() => current > 0;
	public bool CanGoForward() => current < history.Count - 1;
	public void GoBack() { if (CanGoBack()) { current--; Open(); } }
	public void GoForward() { if (CanGoForward()) { current++; Open(); } }
	public void Reload() { if (current >= 0) Open(); }
	/// <summary>
	/// This stub's Stop has an empty body. In UniWebView, Stop halts the loading of the current
	/// page, but here each load has already completed inside Load.
	/// </summary>
	public void Stop() { }
}
