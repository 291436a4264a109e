/*
 * Places a two-label tooltip at the last touch point, keeps it on screen, and fades and scales it
 * in. ShowTooltip resets the state, sets the text and width, and starts CorNextFrame, which
 * positions the window one frame later. Update then eases alpha toward 1 while shrinking the scale
 * from 1.5 to 1. WaitHide fades the tooltip out after a delay and calls Hide.
 */
using UnityEngine;
using System.Collections;

public class Popup_Tooltip : Singleton_AssetUI<Popup_Tooltip>
{
	public UILabel LbText1;
	public UILabel LbText2;
	
	public UISprite background;
	public UIPanel panel;
    public static bool bActiveTooltip = false;

	public float appearSpeed = 10f;
	Vector3 mSize = Vector3.zero;
	
	private float fTargetAlpha;
	private float fCurrentAlpha;

	private Vector3 mPos;
	private Camera uiCamera;

	private IEnumerator WaitCoroutine;

	/// <summary>
	/// The label width captured at Init, used when ShowTooltip is given a width of 0.
	/// </summary>
	int iWidth;
	
	public override void Init()
	{
		base.Init();
		
		mPos = cachedTransform.localPosition;
		iWidth = LbText1.width;
		
		panel.alpha = 0f;
	}

	protected override void AttachCamera()
	{
		base.AttachCamera();
		if (cachedTransform.parent != null)
		{
			uiCamera = cachedTransform.parent.GetComponent<Camera>();
		}
	}

	public override void OnEnable()
	{
	}

	public override void OnDisable()
	{
	}

    public void ShowTooltip(string text1,  string text2, int width = 0, float fHideTime = 4f)
	{
		// Stopping the earlier hide timer keeps an old tooltip's timeout from closing the new one.
		if(WaitCoroutine != null)
		{
			StopCoroutine(WaitCoroutine);
		}

		WaitCoroutine = null;
		bActiveTooltip = false;

		fTargetAlpha = 0;
		fCurrentAlpha = 0;
		panel.alpha = 0f;
		
		// An empty first text leaves the tooltip reset to transparent and does not open it.
		if (string.IsNullOrEmpty(text1))
		{
			return;
		}
		
		if (width == 0)
		{
			width = iWidth;
		}

		LbText1.width = LbText2.width = width;
		LbText1.text = text1;
        LbText2.text = text2;

		//UICamera.lastTouchPosition 으로 변경(아이콘 툴팁의 경우 오브젝트가 선택되면 LastKeyPress Position이 정가운데로 바뀌는 오류발생)
		mPos = UICamera.lastTouchPosition;

		bActiveTooltip = true;
		
		cachedGameObject.SetActive(false);
		OpenWindow();
		
		// Positioning waits a frame, so the background size it reads comes after the new text and
		// width were set.
		StartCoroutine(CorNextFrame());
        
		if (fHideTime > 0f)
		{
			WaitCoroutine = WaitHide(fHideTime);
			StartCoroutine(WaitCoroutine);
		}
	}
	
	IEnumerator CorNextFrame()
	{
		yield return null;

		fTargetAlpha = 1f;
		
		mSize.x = background.width / 2;
		mSize.y = background.height / 2;
		
		if (uiCamera != null)
		{
			// Figure out the screen position of the cursor
			
			mPos.x = Mathf.Clamp01(mPos.x / Screen.width);
			// Converted to viewport units from 0 to 1 so the clamp below works in the same space.
			mPos.y = Mathf.Clamp01(mPos.y / Screen.height);
			
			// Figure out the bounds of the worldspace showing up on screen
			
			float activeSize = uiCamera.orthographicSize / cachedTransform.parent.lossyScale.y;
			float ratio = Screen.height * 0.5f / activeSize;
			// max is the background's half size in viewport units; e.g. with a 720-high screen and
			// activeSize 360 the ratio is 1, so a half width of 100 on a 1280-wide screen gives
			// max.x of about 0.078 and x stays between 0.078 and 0.922.
			Vector2 max = new Vector2(ratio * mSize.x / Screen.width, ratio * mSize.y / Screen.height);
			
			mPos.x = Mathf.Min(mPos.x, 1f - max.x);
			mPos.x = Mathf.Max(mPos.x, max.x);
			mPos.y = Mathf.Min(mPos.y, 1f - max.y);
			mPos.y = Mathf.Max(mPos.y, max.y);

			cachedTransform.position = uiCamera.ViewportToWorldPoint(mPos);

			mPos = cachedTransform.localPosition;
			mPos.x = Mathf.Round(mPos.x);
			mPos.y = Mathf.Round(mPos.y);
			
			// The rounded local position is then offset by the background's own local y.
			mPos.y -= background.cachedTransform.localPosition.y;
			cachedTransform.localPosition = mPos;
		}
		else
		{
			// Absolute coordinates
			
			if (mPos.x + mSize.x > Screen.width)
			{
				mPos.x = Screen.width - mSize.x;
			}
			if (mPos.y - mSize.y < 0f)
			{
				mPos.y = mSize.y;
			}
			
			mPos.x -= Screen.width * 0.5f;
			mPos.y -= Screen.height * 0.5f;
		}
	}

	void Update()
	{
		if (fCurrentAlpha != fTargetAlpha)
		{
			float realDeltaTime = RealTime.deltaTime;
			// Alpha eases by a real-time step and snaps once within 0.001 so this block stops
			// running; the panel shows the square, e.g. 0.5 shows as 0.25 with scale 1.25.
			fCurrentAlpha = Mathf.Lerp(fCurrentAlpha, fTargetAlpha, realDeltaTime * appearSpeed);
			if (Mathf.Abs(fCurrentAlpha - fTargetAlpha) < 0.001f)
			{
				fCurrentAlpha = fTargetAlpha;
			}
			panel.alpha = fCurrentAlpha * fCurrentAlpha;

			Vector3 v1 = mSize * 0.25f;
			v1.y = -v1.y;

			Vector3 vDstScale = Vector3.one * (1.5f - fCurrentAlpha * 0.5f);
			Vector3 vPos = Vector3.Lerp(mPos - v1, mPos, fCurrentAlpha);
			mPos.z = -500;

			cachedTransform.localPosition = vPos;
			cachedTransform.localScale = vDstScale;
		}
	}

    IEnumerator WaitHide(float t)
    {
		yield return new WaitForSeconds(t);
		
		float CurAlpha = panel.alpha;
		t = 0f;
        while (true)
        {
			t += Time.deltaTime;
			
			// After the delay, fades from the current panel alpha to 0 over one second of scaled
			// time, then hides.
			panel.alpha = Mathf.Lerp(CurAlpha, 0f, t/1f);
			
			if (t > 1f)
			{
				Hide();
				yield break;
			}
			yield return null;
        }

    }

	
	public void Hide()
    {
		bActiveTooltip = false;
        WaitCoroutine = null;
        CloseWindow(false, true, true);
    }
}
