/*
 * A full-screen story slideshow. OpenWindow runs a fade out and in; FadeIn stops music and opens
 * the base window. Start builds one page toggle per content entry, copies voice objects and starts
 * AutoView, which shows each page and steps forward after its time and voice. PageView swaps
 * background sprites, plays the voice and sets the text scroll speed, which Update applies along
 * with the background fade. A skip, or the end in auto mode, fades out, hides the popup, stops the
 * voice, restores the last music, calls the result delegate and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class StoryTellingContent
{
	/// <summary>
	/// Set by Start from the copied voiceObject; it stays null for a page without a voice.
	/// </summary>
	public AudioSource audioSource;
	public GameObject voiceObject;
	public string spriteName = "Story1";
	/// <summary>
	/// Page time in seconds. Start raises it to the voice clip length when the clip is longer, so 5
	/// with a 7.2 s clip becomes 7.2.
	/// </summary>
	public float autoSeconds = 5.0f;
	public string localizeKey = string.Empty;
}

public class Popup_StoryTelling : SingletonUiInterface
{
	public List<StoryTellingContent> contents = new List<StoryTellingContent>();
	
	/// <summary>
	/// Index into both contents and PageToggles. A PrevPage of -1 means no page has been shown yet,
	/// so the first PageView hides the second background.
	/// </summary>
	int CurrentPage = 0;
	int PrevPage = -1;
	List<UIToggle> PageToggles = new List<UIToggle>();

	public GameObject PageToggleItem;
	public GameObject ForwardNBack;
	/// <summary>
	/// Index 0 shows the current page. Index 1 shows the previous page and is faded from alpha 1 to
	/// 0 by Update.
	/// </summary>
	public UISprite[] Backgrounds = new UISprite[2];
	public UILabel StoryText;
	public UIGrid uiGrid;
	public GameObject SkipButton;

	/// <summary>
	/// The text's start position. Start replaces it with the label's scene position, and each page
	/// resets the text back to it.
	/// </summary>
	Vector3 vDefaultText = new Vector3(0f, -300f, 0f);
	bool bAutoView = true;
	float fPageScrollSpeed = 1f;

	protected static Popup_StoryTelling s_Instance = null;
	public static Popup_StoryTelling instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(Popup_StoryTelling)) as Popup_StoryTelling;
			}
			if (s_Instance == null)
			{
                GameObject prefab = Resources.Load<GameObject>(Utility.Game.AppendString(Singleton_StringKeys.Path_Prefabs, typeof(Popup_StoryTelling).Name));
				GameObject go = Instantiate(prefab) as GameObject;
				s_Instance = go.GetComponent(typeof(Popup_StoryTelling)) as Popup_StoryTelling;
				s_Instance.Init();
			}			
			return s_Instance;
		}
	}

	public void OnDestroy()
	{
		s_Instance = null;
		// The voice copies that Start made go with the popup.
		for (int i = 0; i < contents.Count; ++i)
		{
			if (contents[i].audioSource != null)
				Destroy(contents[i].audioSource.gameObject);
		}
	}

	protected virtual void Awake()
	{
		if (s_Instance == null) s_Instance = cachedGameObject.GetComponent<Popup_StoryTelling>();
		else if (s_Instance != this) GameObject.Destroy(this);
	}

	public override void CloseWindow (bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		if(!bConfirm)
			return;        
		// Completing the fade takes the place of the base CloseWindow, so this popup closes
		// through Faded.
		ScreenChanger.GetScreenChanger().FadeOut(1.0f, completed_FadeOut);
	}

    void completed_FadeOut ()
    {
		// Faded runs before the result delegate, so the caller sees the popup already hidden and
		// the music restarted.
		Faded();
		if (resultDelegate != null) {
			resultDelegate(true);
		}
    }

    void Faded ()
    {
        cachedGameObject.SetActive(false);
        PageStop();
		Singleton<MusicManager>.instance.PlayMusic(Singleton<MusicManager>.instance.lastMusicName, 1.0f);
		// Let go as a popup closed without bLive is, so the next open makes it afresh and its Start
		// plays the story again from the first page.
		Destroy(cachedGameObject);
    }
	void FadeIn()
	{
		Singleton<MusicManager>.instance.StopAllMusic(1.0f);
		// The window opens only here, in the fade's callback, with the delegate that OpenWindow
		// saved.
		base.OpenWindow(openResult);
	}
    public override void Init ()
    {
        base.Init ();
        // The popup stays hidden after Init until FadeIn opens it.
        base.gameObject.SetActive(false);
    }

	bool IsCanSkip()
	{
		// A missing skip button counts as skippable, so in auto mode the story closes after its
		// last page.
		if (SkipButton != null)
			return SkipButton.activeSelf;
		else
			return true;
	}
	public void ShowSkipButton()
	{
		// In manual mode a skip request closes at once; in auto mode it only reveals the button.
		if (bAutoView)
		{
			if(SkipButton != null)
				SkipButton.SetActive(true);
		}
		else
		{
			OnClickSkip();
		}
	}
	
    public void OnClickSkip()
	{
        CloseWindow(true);
	}

	public static bool isOpen = false;
    ResultDelegate openResult = null;
	public override void OpenWindow(ResultDelegate resultDele)
	{
        openResult = resultDele;
		ScreenChanger.GetScreenChanger().FadeOutIn(null, null, 1.0f, 0.5f, null, FadeIn);

	}

	public override void OnEnable() {
		base.OnEnable();
		// Follows the enabled state, so other code can test whether a story is on screen.
		Popup_StoryTelling.isOpen = true;
    }

	public override void OnDisable() {
        base.OnDisable();
        Popup_StoryTelling.isOpen = false;
	}
	void Start ()
	{
        if(SkipButton != null)
            SkipButton.SetActive(false);
		CurrentPage = 0;
		bAutoView = true;
		PageToggles.Clear();
		// Old page toggles are removed in reverse order so removals don't shift the indices still
		// to be visited.
		for (int i = uiGrid.transform.childCount - 1; i >= 0; --i)
		{
			GameObject.DestroyImmediate(uiGrid.transform.GetChild(i).gameObject, cachedGameObject);
		}

		// A page toggle is created for every content, so PageToggles matches contents.
		for (int i = 0; i < contents.Count; ++i)
		{
			GameObject go = Instantiate(PageToggleItem, Vector3.zero, Quaternion.identity) as GameObject;
			go.transform.parent = uiGrid.transform;
			go.transform.localScale = Vector3.one;
			PageToggles.Add(go.GetComponent<UIToggle>());
			if (contents[i].voiceObject == null)
				continue;
			GameObject obj = Instantiate(contents[i].voiceObject, Vector3.zero, Quaternion.identity) as GameObject;
			if (obj == null) continue;
			contents[i].audioSource = obj.GetComponent<AudioSource>();
			if (contents[i].audioSource != null && contents[i].audioSource.clip != null)
			{
				float fClipLen = contents[i].audioSource.clip.length;
				if( fClipLen > contents[i].autoSeconds)
					contents[i].autoSeconds = fClipLen;
			}
		}
		uiGrid.repositionNow = true;

		if (Backgrounds[0] != null)
		{
			Backgrounds[0].spriteName = string.Empty;
			Backgrounds[0].color = Color.white;
		}
		if (Backgrounds[1] != null)
		{
			Backgrounds[1].spriteName = string.Empty;
			Backgrounds[1].color = Color.white;
		}
		if (StoryText != null)
		{
			StoryText.text = string.Empty;
			vDefaultText = StoryText.transform.localPosition;
		}

		if (bAutoView)
		{		
			StartCoroutine(AutoView());
		}
		else
		{
			SetManualView();
		}
	}

	IEnumerator AutoView()
	{
		// The first page is shown one frame after Start.
		yield return null;
		if (contents.Count > 0)
		{
			PageView();			
			// GoForward wraps CurrentPage back to 0, so the loop keeps running until a close
			// deactivates and destroys the object.
			while (CurrentPage < contents.Count)
			{
				// Waits the page time, then keeps waiting while the voice is still playing.
				yield return new WaitForSeconds( contents[CurrentPage].autoSeconds );
				StoryTellingContent content = contents[CurrentPage];
				if (content.audioSource != null)
				{					
					while(content.audioSource.isPlaying)
					{
						yield return null;
					}
				}
				GoForward();
			}

		}		   
	}

	void SetManualView()
	{
		if (!bAutoView) return;
		bAutoView = false;
	}

	bool bFadeOutBG1 = false;

	void PageView()
	{
		if (Backgrounds[0] != null)
		{
			Backgrounds[0].spriteName = contents[CurrentPage].spriteName;
		}
		if (PrevPage >= 0)
		{
			// The previous page's sprite is set to full alpha on the second background and flagged
			// to fade in Update.
			Backgrounds[1].spriteName = contents[PrevPage].spriteName;
			Backgrounds[1].alpha = 1.0f;
			bFadeOutBG1 = true;
		}

		else
		{			
			Backgrounds[1].alpha = 0.0f;
		}

		// Pages without a voice scroll over 30 seconds; voiced pages scroll over their
		// autoSeconds.
		float fTov = 30f;
		StoryTellingContent content = contents[CurrentPage];
		if (content.audioSource != null)
		{
			content.audioSource.loop = false;
			content.audioSource.enabled=true;
			// The voice volume follows the background-music volume setting.
			content.audioSource.volume = ConfigManager.instance.GetWantedFloat( ConfigType.CT_BGMVolume );
			content.audioSource.PlayOneShot( content.audioSource.clip);
			fTov = content.autoSeconds;
		}
		if (StoryText != null)
		{
			StoryText.transform.localPosition = vDefaultText;
			StoryText.text = Localization.Get(content.localizeKey);
			// A 400-unit-high label on a 10 s page moves (400 + 600) / 10 = 100 units per second.
			fPageScrollSpeed = (StoryText.height + 600f) / fTov;
		}
		
		PageToggles[CurrentPage].value = true;

	}

	void Update()
	{
		if (StoryText != null)
		{
			Vector3 position = StoryText.transform.localPosition;
			position.y += fPageScrollSpeed * Time.deltaTime;
			StoryText.transform.localPosition = position;
		}
		if (bFadeOutBG1 == true)
		{
			// Alpha drops by deltaTime each frame, so a fade from 1 takes about one second.
			Backgrounds[1].alpha -= Time.deltaTime;
			if (Backgrounds[1].alpha <= 0)
			{
				Backgrounds[1].alpha = 0.0f;
				bFadeOutBG1 = false;
			}
		}
	}

	void PageStop()
	{
		if (contents[CurrentPage].audioSource != null)
		{
			if( contents[CurrentPage].audioSource.isPlaying)
				contents[CurrentPage].audioSource.Stop();
		}

		// Recording the page lets the next PageView fade out from it.
		PrevPage = CurrentPage;
	}
	public void GoForward()
	{
		PageStop();
		CurrentPage++;
		// Past the last page: in auto mode with skipping allowed, the story closes. Otherwise it
		// switches to manual mode and wraps to the first page.
		if (CurrentPage >= contents.Count)
		{
			if (bAutoView)
			{
                if (IsCanSkip())
                {
                    CurrentPage = 0;
                    OnClickSkip();
                    return;
                }
                else
                {
                    SetManualView();
                    CurrentPage = 0;
                }
			}
			else
			{
				CurrentPage = 0;
			}
		}
		PageView();
	}
	public void GoBack()
	{
		PageStop();
		CurrentPage--;
		// Stepping back from the first page wraps to the last one.
		if (CurrentPage < 0)
		{
			CurrentPage = contents.Count -1;	
		}
		PageView();
	}
}
