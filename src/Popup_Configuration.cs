/*
 * Graphics settings popup built from groups of toggles for resolution, graphics quality, water
 * quality and glow. Opening syncs the toggles to GraphicQualityManager.wantedGraphicQuality and to
 * the saved resolution, first locking the two top quality levels when MRT is unsupported. The
 * change handlers turn toggle state into numbers, applying water and glow at once. Closing saves
 * quality and resolution, then shows a restart notice when either differs from what is applied,
 * resuming paused game time only after that notice is dismissed.
 */
using UnityEngine;

using UnityStandardAssets.Water;

using Utility;

/// <summary>
/// 유저가 설정하는 그래픽 설정과 관련된 Class 입니다.
/// </summary>
public class Popup_Configuration : Singleton_AssetUI<Popup_Configuration>
{
    public UIToggle Resolution_High;
    public UIToggle Resolution_Medium;
    public UIToggle Resolution_Low;

	public UIToggle GraphicsQuality_VeryHigh;
    public UIToggle GraphicsQuality_High;
	public UIToggle GraphicsQuality_Medium;
	public UIToggle GraphicsQuality_Low;

	public UIToggle WaterQuality_High;
	public UIToggle WaterQuality_Medium;
	public UIToggle WaterQuality_Low;

	public UIToggle GlowOn;
	public UIToggle GlowOff;

	/// <summary>
	/// 3 is high, 2 medium and 1 low. It is read from PlayerPrefs on open and saved on close.
	/// </summary>
	private int wantedResolution;

	public override void Init ()
	{
		base.Init ();
	}//end Init

    public void OnChangeResolution()
    {
        // The first checked toggle wins, and if neither High nor Medium is on, Low (1) is used.
        if (Resolution_High.value)
        {
            wantedResolution = 3;
        }
        else if (Resolution_Medium.value)
        {
            wantedResolution = 2;
        }
        else
        {
            wantedResolution = 1;
        }
    }


	public void OnChangeWaterQuality()
	{
		if (WaterQuality_High.value)
		{
			// Written straight into WaterBase's static setting, so it applies immediately and is
			// not part of the save on close.
			WaterBase.waterQuality = WaterQuality.High;
		}
		else if (WaterQuality_Medium.value)
		{
			WaterBase.waterQuality = WaterQuality.Medium;
		}
		else
		{
			WaterBase.waterQuality = WaterQuality.Low;
		}
	}

	public void OnChangeGlow()
	{
		// Glow is applied at once through the manager instead of being deferred to close.
		GraphicQualityManager.Instance.SetGlow (GlowOn.value);
	}

	public void OnChangeGraphicsQuality()
	{
		if (GraphicsQuality_VeryHigh.value)
		{
			GraphicQualityManager.wantedGraphicQuality = 4;
		}
		else if (GraphicsQuality_High.value)
		{
			GraphicQualityManager.wantedGraphicQuality = 3;
		}
		else if (GraphicsQuality_Medium.value)
		{
			GraphicQualityManager.wantedGraphicQuality = 2;
		}
		else if (GraphicsQuality_Low.value)
		{
			// No else branch: with no quality toggle on, the previous wanted value stays.
			GraphicQualityManager.wantedGraphicQuality = 1;
		}
	}//end OnChangeGraphicsQuality

	public void OpenWindow (bool bTimePause, ResultDelegate resultDele = null)
	{
		// Time is paused only on request and when a GameController exists; CloseWindow resumes it
		// either directly or from the restart notice callback.
		if( bTimePause && null != GameController.gc )
		{
			GameController.gc.TimePause();
		}//end if

        OpenWindow(resultDele);
	}//end OpenWindow

    public override void OpenWindow ( ResultDelegate resultDele = null )
    {
		base.OpenWindow (resultDele);

		if (!MRT.isSupportedMRT)
		{
			//Popup의 장점 - 매번 새로운 것.. 언제든지 수정 가능하다.
			GraphicsQuality_VeryHigh.Set (false);
		    GraphicsQuality_High.Set(false);
			GraphicsQuality_VeryHigh.enabled = false;//toggle -> 사용limit
			UISprite tempSprite = GraphicsQuality_VeryHigh.gameObject.GetComponentInChildren<UISprite>();
			UILabel tempLabel = GraphicsQuality_VeryHigh.gameObject.GetComponentInChildren<UILabel>();
			if (null != tempSprite)
			{
				tempSprite.color = Color.gray;
			}
			if (null != tempLabel)
			{
				tempLabel.color = Color.gray;
			}
			UIButton button = GraphicsQuality_VeryHigh.gameObject.GetComponent<UIButton>();
			if (null != button)
			{
				button.enabled = false;//이게 막혀있을때 toggle이 동작을 하지 않는다.
			}

			GraphicsQuality_High.enabled = false;//toggle -> 사용limit
			tempSprite = GraphicsQuality_High.gameObject.GetComponentInChildren<UISprite>();
			tempLabel = GraphicsQuality_High.gameObject.GetComponentInChildren<UILabel>();
			if (null != tempSprite)
			{
				tempSprite.color = Color.gray;
			}
			if (null != tempLabel)
			{
				tempLabel.color = Color.gray;
			}
			button = GraphicsQuality_High.gameObject.GetComponent<UIButton>();
			if (null != button)
			{
				button.enabled = false;//이게 막혀있을때 toggle이 동작을 하지 않는다.
			}

			// Clamps a level that is no longer allowed, e.g. a saved 4 becomes 2, so Medium is
			// selected below.
			if (GraphicQualityManager.wantedGraphicQuality >= 3)
			{
				GraphicQualityManager.wantedGraphicQuality = 2;
			}
		}//end if


		// Any value other than 4, 3 or 2 selects Low.
		if (GraphicQualityManager.wantedGraphicQuality == 4)
		{
			GraphicsQuality_VeryHigh.Set(true);
		}
	    else if (GraphicQualityManager.wantedGraphicQuality == 3)
	    {
			GraphicsQuality_High.Set(true);
		}
		else if (GraphicQualityManager.wantedGraphicQuality == 2)
		{
			GraphicsQuality_Medium.Set(true);
		}
		else
		{
			GraphicsQuality_Low.Set(true);
		}

		// Without a saved key the field keeps its last value, which is 0 on first use and maps to
		// Low below.
		if( PlayerPrefs.HasKey(GraphicQualityManager.StringKeys.ResolutionQuality))
		{
			wantedResolution = PlayerPrefs.GetInt( GraphicQualityManager.StringKeys.ResolutionQuality );
		}//end if
		// E.g. 3 selects High, 2 Medium, and 1 or 0 Low.
		if (wantedResolution > 2)
		{
			Resolution_High.Set(true);
		}
		else if (wantedResolution > 1)
		{
			Resolution_Medium.Set(true);
		}
		else
		{
			Resolution_Low.Set(true);
		}
	}//end function

	void Callback_MessageBox( bool b )
	{
		// Runs when the restart notice is dismissed and resumes the time paused on open.
		if( null != GameController.gc )
		{
			GameController.gc.TimeResume();
		}//end if
	}//end function

	public override void CloseWindow (bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false )
	{
		if( null != GraphicQualityManager.Instance )
		{
			// Saved before the comparison below, which still sees the previously applied quality.
			GraphicQualityManager.Instance.Save( GraphicQualityManager.wantedGraphicQuality );
		}//end if
		
		Utility.Screen.SaveResolutionQuality( wantedResolution );

		// A change that needs a restart defers the time resume to Callback_MessageBox.
		if( GraphicQualityManager.graphicQuality != GraphicQualityManager.wantedGraphicQuality || wantedResolution != Utility.Screen.ResolutionQuality )
		{
			PopupMessagebox.instance.OpenPopup( MessageBoxType.MBT_Confirm, Callback_MessageBox, Localization.Get(LocKeys.LOC_Notice) , Localization.Get( LocKeys.Config_ApplyGraphic_AfterRestart ) );
		}
		else if( null != GameController.gc )
		{
			GameController.gc.TimeResume();
		}//end function

		base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
	}//end of CloseWindow

};
