/*
 * Shows the real-time notices queued in ChatManager one at a time. The panel fades in while a
 * notice shows for noticeTime seconds, then fades out. When the fade-out ends the cycle starts
 * over with the next notice, and the window closes once the queue is empty. The instance survives
 * scene loads.
 */
using UnityEngine;

public class Popup_RealTimeNotice : Singleton_AssetUI<Popup_RealTimeNotice> {

    public UIPanel panel;
    public UISprite background;
    public UILabel LbText;
    
    public float deltaTime = 0f;
    public bool isShow = false;

    public float noticeTime = 5f;
    public float alphaValue = 2f;
	
    protected override void Awake() {
        // The first instance becomes the singleton and is kept across scene loads. A later
        // duplicate destroys only its own component, not its GameObject.
        if (Singleton_AssetUI<Popup_RealTimeNotice>.s_Instance == null)
        {
            Singleton_AssetUI<Popup_RealTimeNotice>.s_Instance = this.gameObject.GetComponent<Popup_RealTimeNotice>();
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            if (Singleton_AssetUI<Popup_RealTimeNotice>.s_Instance != this) {
                Destroy(this);
            }
        }
    }

    public override void Init()
    {
        base.Init();
        panel.alpha = 0f;
    }

    /// <summary>
    /// The empty OnEnable and OnDisable overrides replace the base behaviour and do nothing.
    /// </summary>
    public override void OnEnable()
    {

    }

    public override void OnDisable()
    {

    }

	void Update ()
    {
        // In the visible phase, alpha rises by alphaValue per second of real time, and the next
        // notice is dequeued once, on the first frame of each cycle.
        if (noticeTime > deltaTime)
        {
            deltaTime += RealTime.deltaTime;
            panel.alpha += alphaValue *RealTime.deltaTime;
            if (!isShow)
            {
                LbText.text = Singleton<ChatManager>.instance.realtimeNoticeQueue.Dequeue();
                isShow = true;
            }
        }
        else
        {
            // In the fade-out phase, reaching zero alpha resets the timer, so the next frame
            // starts a new cycle. The window closes only if nothing is left in the queue.
            panel.alpha -= alphaValue *RealTime.deltaTime;

            if (panel.alpha <= 0f)
            {
				deltaTime = 0f;
                panel.alpha = 0f;
                if (isShow)
                {
					isShow = false;
                    if (Singleton<ChatManager>.instance.realtimeNoticeQueue.Count == 0)
                    {
                        this.CloseWindow(false);
                    }
                }
            }
        }
    }
}
