using UnityEngine;

/// <summary>
/// Opens a web page over the game (events, banners) in the platform web view; url and token are
/// set by the callers first. The page's close callback lets the caller go on.
/// </summary>
public class WebViewHandler : Singleton<WebViewHandler>
{
	public enum eWebType { Normal, RedFresca }

	public string url = string.Empty;
	public string token = string.Empty;
	public eWebType webType { get; private set; }
	public bool isOpened { get; private set; }

	UniWebView webView;
	EmptyDelegate closedCallback;

	public void LoadFromURL(eWebType type, bool bUseToolBar = true, EmptyDelegate closed = null)
	{
		webType = type;
		closedCallback = closed;
		if (webView == null)
			webView = gameObject.AddComponent<UniWebView>();
		isOpened = true;
		if (bUseToolBar)
			Singleton_AssetUI<Popup_WebViewToolBar>.instance.OpenToolBar(webView);
		Debug.Log("WebViewHandler: " + type + " " + url);
		// The platform web view is not available here: the page reports closed at once.
		CloseWebView(true);
	}

	public void CloseWebView(bool bCallback)
	{
		if (!isOpened)
			return;
		isOpened = false;
		if (Popup_WebViewToolBar.IsInstantiate())
			Singleton_AssetUI<Popup_WebViewToolBar>.instance.CloseWindow();
		EmptyDelegate cb = closedCallback;
		closedCallback = null;
		if (bCallback && cb != null)
			cb();
	}
}
