/*
 * An NGUI texture filled from a URL through DownloadTextureManager. It registers while enabled
 * with a nonempty URL and unregisters on disable and destroy. The texture it holds at Awake is
 * kept as the default, shown for an empty URL or a null texture.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/UIDownloadTexture")]
public class UIDownloadTexture : UITexture
{
	[HideInInspector, SerializeField]
	private string mURL;
	private Texture DefaultTexture;

    [SerializeField]
    public bool bCacheSave = true;

    public override Texture mainTexture
    {
        get
        {
            return base.mainTexture;
        }
        set
        {
            // A null texture falls back to the default so the widget keeps an image.
            if (value == null)
                base.mainTexture = DefaultTexture;
            else
                base.mainTexture = value;
        }
    }
    public string url
    {
        get
        {
            return mURL;
        }
        set
        {
            mURL = value;
            // Setting a URL registers with the manager straight away; clearing it restores the
            // default.
            if (!string.IsNullOrEmpty(mURL))
            {
                Singleton<DownloadTextureManager>.instance.AddDownloadTexture(this);
            }
            else
            {
                mainTexture = DefaultTexture;
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // The texture set on the component before any download becomes the fallback.
        DefaultTexture = mainTexture;
    }

	protected override void OnEnable()
	{
		base.OnEnable();
		if( !string.IsNullOrEmpty( mURL) )
			Singleton<DownloadTextureManager>.instance.AddDownloadTexture( this );
	}
	void OnDestroy()
	{
		if( !string.IsNullOrEmpty( mURL) )
			Singleton<DownloadTextureManager>.instance.RemoveDownloadTexture( this );
	}
    protected override void OnDisable()
    {
        base.OnDisable();
        // Registration lasts only while enabled; OnEnable adds it back.
        if (!string.IsNullOrEmpty(mURL))
            Singleton<DownloadTextureManager>.instance.RemoveDownloadTexture(this);
    }
}
