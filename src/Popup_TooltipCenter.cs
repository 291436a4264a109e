/*
 * Shows a single-label tooltip at a fixed spot and queues new texts while one is showing.
 * ShowTooltip sizes the label to its text, opens the window and starts WaitHide. When the fade
 * ends, Hide takes the next saved text and shows it, and closes the window only when the queue is
 * empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Popup_TooltipCenter : Singleton_AssetUI<Popup_TooltipCenter>
{
	public UILabel LbText1;
	public UIPanel panel;

	public float appearSpeed = 10f;
	
	private float fTargetAlpha;
	private float fCurrentAlpha;

	private int iWidth;

	private IEnumerator WaitCoroutine;

	public static bool bActiveTooltip = false;

    /// <summary>
    /// Upper limit on label width; text wider than this is shrunk to fit rather than wrapped onto
    /// more lines.
    /// </summary>
    private int ExternMaxTextWidth = 800;

    struct SaveData
    {
        public SaveData(string text, int width, float hidetime)
        {
            this.strText = text;
            this.iWidth = width;
            this.fHideTime = hidetime;
        }
        public string strText;
        public int iWidth;
        public float fHideTime;
    }

    private Queue<SaveData> SaveToolTip = new Queue<SaveData>();

	public override void Init()
	{
		base.Init();
		
		iWidth = LbText1.width;
		panel.alpha = 0f;
	}

	public override void OnEnable()
	{
	}

	public override void OnDisable()
	{
	}
	
	public void ShowTooltip(string text1, int width = 0, float fHideTime = 1.3f, bool bPush = true)
	{
		// With bPush true, a call made while a tooltip is active is saved and shown later, in
		// arrival order.
		if( bPush == true && bActiveTooltip == true )
        {
			SaveToolTip.Enqueue(new SaveData(text1, width, fHideTime));
			return;
		}
		
		if(WaitCoroutine != null)
		{
			StopCoroutine(WaitCoroutine);
		}
		
		fTargetAlpha = 0;
		fCurrentAlpha = 0;
		panel.alpha = 0f;
		
		if (!string.IsNullOrEmpty(text1))
		{
			fTargetAlpha = 1f;
			
            // Widening the label to the screen maximum first lets printedSize measure the text
            // without the old width limiting it.
            LbText1.width = Utility.Screen.max_width;
            LbText1.text = text1;
            int textWidth = Mathf.RoundToInt(LbText1.printedSize.x * 1.3f);
            // E.g. a printed width of 300 gives 390 and ResizeHeight; 700 gives 910, which is
            // capped to 800 with ShrinkContent; the final width is never below 200.
            int nWidth = Mathf.Min(ExternMaxTextWidth, textWidth);
            
            if(textWidth != nWidth)
            {
                if(LbText1.overflowMethod != UILabel.Overflow.ShrinkContent)
                {
                    LbText1.overflowMethod = UILabel.Overflow.ShrinkContent;
                }
            }
            else
            {
                if (LbText1.overflowMethod != UILabel.Overflow.ResizeHeight)
                {
                    LbText1.overflowMethod = UILabel.Overflow.ResizeHeight;
                }
            }
            LbText1.width = Mathf.Max(200, nWidth);

			bActiveTooltip = true;
			
			OpenWindow();
		}
		else
		{
			fTargetAlpha = 0f;
		}
		
		// The hide timer also runs for empty text, so Hide still moves on to the next queued
		// tooltip.
		if (fHideTime > 0f)
		{
			WaitCoroutine = WaitHide(fHideTime);
			StartCoroutine(WaitCoroutine);
		}
	}

	void Update()
	{
		if (fCurrentAlpha != fTargetAlpha)
		{
			float realDeltaTime = RealTime.deltaTime;
			
			fCurrentAlpha = Mathf.Lerp(fCurrentAlpha, fTargetAlpha, realDeltaTime * appearSpeed);
			if (Mathf.Abs(fCurrentAlpha - fTargetAlpha) < 0.001f)
			{
				fCurrentAlpha = fTargetAlpha;
			}
			panel.alpha = fCurrentAlpha * fCurrentAlpha;
			
			Vector3 vDstScale = Vector3.one * (1.5f - fCurrentAlpha * 0.5f);
			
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

		// A queued tooltip shows at once because bActiveTooltip was just cleared, and the window
		// stays open.
		if( ShowSaveData() ) return;
		
		CloseWindow(false, true, true);
	}

	public void HideAll()
	{
		// Clearing the queue first makes Hide close the window instead of showing a saved tooltip.
		SaveToolTip.Clear();
		Hide();
	}

    private bool ShowSaveData()
    {
		if (SaveToolTip.Count <= 0) return false;
		
		SaveData _data = SaveToolTip.Dequeue();
		ShowTooltip(_data.strText, _data.iWidth, _data.fHideTime);

		return true;
    }
}
