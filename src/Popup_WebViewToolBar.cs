/*
 * A toolbar over a UniWebView whose back, forward, stop and reload buttons drive the view and
 * follow its load events. OpenToolBar attaches to a view and returns the bar height in screen
 * pixels.
 */
using UnityEngine;

public class Popup_WebViewToolBar : Singleton_AssetUI<Popup_WebViewToolBar>
{
    public UIButton BtBack;
    public UIButton BtForward;
    public UIButton BtStop;
    public UIButton BtReload;

    private UniWebView WebView = null;

    // 타이틀 바 높이. 1280 해상도 기준 픽셀 값이다.
    public int iTopMargin = 30;

	// singleton----------
	public static bool IsInstantiate() { return s_Instance != null; }
	// -------------------

    public override void OnEnable()
    {
     
    }

    public override void OnDisable()
    {
        
    }

    public int OpenToolBar(UniWebView InWebView)
    {
        if (InWebView == null)
        {
            CloseWindow();
            return iTopMargin;
        }

        // Subscribing only for a different view avoids adding the same handlers twice when
        // reopened with the same view.
        if (WebView != InWebView)
        {
            InWebView.OnLoadComplete += OnLoadComplete;
            InWebView.OnLoadBegin += OnLoadBegin;
        }

        WebView = InWebView;

        OpenWindow();
        UpdateButtons(true);

        // Scales the margin from the reference height; e.g. if max_height were 1280 and the
        // current height 720, 30 gives 16 with integer division.
        return iTopMargin * Utility.Screen.currentHeight / Utility.Screen.max_height;
    }
    
    void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        UpdateButtons(true);
    }

    void OnLoadBegin(UniWebView webView, string loadingUrl)
    {
        UpdateButtons(false);
    }

    void UpdateButtons(bool bLoadComplete)
    {
        BtBack.isEnabled = WebView.CanGoBack() ? true : false;
        BtForward.isEnabled = WebView.CanGoForward() ? true : false;
        // While a page is loading only Stop shows; once it has loaded only Reload shows.
        BtStop.cachedGameObject.SetActive(!bLoadComplete);
        BtReload.cachedGameObject.SetActive(bLoadComplete);
    }
    
    public void OnClick_Back()
    {
        WebView.GoBack();
    }   

    public void OnClick_Forward()
    {
        WebView.GoForward();
    }   

    public void OnClick_Stop()
    {
        WebView.Stop();
    }   

    public void OnClick_Reload()
    {
        WebView.Reload();
    }

    public void OnClick_Close()
    {
        Singleton<WebViewHandler>.instance.CloseWebView(false);
    }
}
