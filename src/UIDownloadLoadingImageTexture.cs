/*
 * An NGUI texture whose image comes from a URL through DownloadLoadingImageManager. It registers
 * while enabled with a nonempty URL and unregisters when disabled or destroyed. The texture it has
 * at Awake becomes its default, shown when the URL is cleared or null is assigned.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/UIDownloadLoadingImageTexture")]
public class UIDownloadLoadingImageTexture : UITexture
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
            // Assigning null shows the default texture rather than nothing.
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
            // A nonempty URL registers at once; an empty one puts the default texture back.
            if (!string.IsNullOrEmpty(mURL))
            {
                Singleton<DownloadLoadingImageManager>.instance.AddDownloadTexture(this);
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
        // Taken after base.Awake, so the texture set on the component becomes the fallback.
        DefaultTexture = mainTexture;
    }

	protected override void OnEnable()
	{
		base.OnEnable();
		if( !string.IsNullOrEmpty( mURL) )
			Singleton<DownloadLoadingImageManager>.instance.AddDownloadTexture( this );
	}
	void OnDestroy()
	{
		if( !string.IsNullOrEmpty( mURL) )
			Singleton<DownloadLoadingImageManager>.instance.RemoveDownloadTexture( this );
	}
    protected override void OnDisable()
    {
        base.OnDisable();
        // Unregisters on every disable; OnEnable registers it again with the same URL.
        if (!string.IsNullOrEmpty(mURL))
            Singleton<DownloadLoadingImageManager>.instance.RemoveDownloadTexture(this);
    }
}
