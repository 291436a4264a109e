/*
 * Lets the player pick a target death knight level for the hero held by a UIDeathKnightControl and
 * shows that level's details through UIDeathKnight_LevelInfo. SetData chooses a starting target,
 * and Refresh redraws the name, level info, growth button and level label. The increase, decrease
 * and max buttons and DoNextEnchant change the target and refresh only when it moved.
 * iCurDeathKnightLevel is the floor for the decrease button. The expand slot is a separate open or
 * closed toggle on a sprite's height and flip.
 */
using UnityEngine;


public class UIDeathKnight_Enchant : MonoBehaviour
{
    #region Grobals

    protected GameObject            mGo;
    [HideInInspector]
    public new GameObject cachedGameObject
    {
        get
        {
            if (mGo == null) mGo = gameObject;
            return mGo;
        }
    }

	[SerializeField]
	private UILabel LbDeathKnightLevel;
	[SerializeField]
	private UIDeathKnight_LevelInfo uiLevelInfo;
	[SerializeField]
	private UIButton BtGrowth;
    
	[SerializeField]
	private UISprite SpExpandIcon;
	[SerializeField]
	private GameObject GmExpandSlot;
	[SerializeField]
	private UISprite SpSlotBG;

	[SerializeField]
	private UILabel LbCurDeathKnightLevel;

    private UIDeathKnightControl uiDeathKnightControl;

	/// <summary>
	/// Lowest level the decrease button may select. SetData sets it to the starting target, and
	/// DoNextEnchant sets it to the owned level.
	/// </summary>
	private int iCurDeathKnightLevel;
	private int iSelectedDeathKnightLevel;

#endregion  Grobals

	// Size consts
	private readonly int expandSize = 565;
	private readonly int minimizeSize = 170;


	#region Public Interface
	public void SetData(UIDeathKnightControl InDeathKnightControl)
	{
		uiDeathKnightControl = InDeathKnightControl;

		if( uiDeathKnightControl.mRefHeroInfo != null &&
			uiDeathKnightControl.mRefHeroInfo.DeathKnightLevel > 0 )
		{
			// The target starts one above the owned level, capped at the maximum. Example: owned
			// level 3 gives 4. Without a hero or an owned death knight it starts at 2.
			iSelectedDeathKnightLevel = Mathf.Min(Utility.Game.HeroDeathKnightMaxLevel, uiDeathKnightControl.mRefHeroInfo.DeathKnightLevel + 1);
		}
		else
		{
			iSelectedDeathKnightLevel = 2;
		}

		// The floor equals the starting target, so at first the decrease button cannot go below
		// it.
		iCurDeathKnightLevel = iSelectedDeathKnightLevel;

		Refresh();
	}
	
	public void ClearData()
	{
		ResetExpandSlot();

		uiDeathKnightControl = null;
	}
	#endregion // Public Interface

    private void DoSelectDeathKnightLevel(int InDKLevel)
    {
        int iSelectedLevel = iSelectedDeathKnightLevel;
        iSelectedDeathKnightLevel = InDKLevel;
        if (iSelectedLevel != iSelectedDeathKnightLevel) Refresh();
    }

    public void DoNextEnchant()
    {
        // After an enchant, the floor moves to the hero's new owned level. Below the maximum, the
        // target moves one step further; if the target is already at the maximum,
        // DoSelectDeathKnightLevel sees no change and skips Refresh. At the maximum owned level,
        // only a redraw happens.
        iCurDeathKnightLevel = uiDeathKnightControl.mRefHeroInfo.DeathKnightLevel;

        if (uiDeathKnightControl.mRefHeroInfo.DeathKnightLevel < Utility.Game.HeroDeathKnightMaxLevel)
        {
            int iNextLevel = Mathf.Min(Utility.Game.HeroDeathKnightMaxLevel, iSelectedDeathKnightLevel + 1);
            DoSelectDeathKnightLevel(iNextLevel);
        }
        else
        {
            Refresh();
        }
    }

    public void Refresh()
    {
        int iSkillOffset = iSelectedDeathKnightLevel - 1;
        bool bGetMaterial = false;

		ResCreature ResCharInfo = Singleton<ResourceManager>.instance.GetResDeathKnightCharInfo(uiDeathKnightControl.iGroupIndex);
		if (ResCharInfo != null)
        {
			LbDeathKnightLevel.text = Utility.Game.GetDeathKnightNameFormatString(ResCharInfo, iSelectedDeathKnightLevel);
        }

        if (uiDeathKnightControl.mRefHeroInfo != null)
        {
            // The growth button appears only when a hero exists and the target is exactly one
            // above its owned level; any other target is preview only. Example: owned level 3
            // shows the button for target 4 but not for 5.
            if (uiDeathKnightControl.mRefHeroInfo.DeathKnightLevel + 1 == iSelectedDeathKnightLevel &&
                    iSelectedDeathKnightLevel <= Utility.Game.HeroDeathKnightMaxLevel)
            {
                bGetMaterial = true;
            }
            else
            {
                bGetMaterial = false;
            }
        }
        uiLevelInfo.SetData(uiDeathKnightControl, bGetMaterial, uiDeathKnightControl.iGroupIndex, iSelectedDeathKnightLevel);
        uiLevelInfo.bEnabedSkillInfoView = true;

        if (bGetMaterial)
        {
            if (!BtGrowth.cachedGameObject.activeSelf) BtGrowth.cachedGameObject.SetActive(true);
            // Both the visual state and isEnabled follow CheckEnoughPrice, so the button looks and
            // acts disabled together.
            if (uiLevelInfo.CheckEnoughPrice())
            {
                BtGrowth.SetState(UIButtonColor.State.Normal, true);
                BtGrowth.isEnabled = true;
            }
            else
            {
                BtGrowth.SetState(UIButtonColor.State.Disabled, true);
                BtGrowth.isEnabled = false;
            }
        }
        else
        {
            if (BtGrowth.cachedGameObject.activeSelf) BtGrowth.cachedGameObject.SetActive(false);
        }

        LbCurDeathKnightLevel.text = Utility.Game.GetDeathKnightLevel(iSelectedDeathKnightLevel);
    }

    public void OnClickIncDKLevel()
    {
        int iCurLevel = iSelectedDeathKnightLevel;
        iSelectedDeathKnightLevel = Mathf.Min(Utility.Game.HeroDeathKnightMaxLevel, iSelectedDeathKnightLevel + 1);
        if (iCurLevel != iSelectedDeathKnightLevel) Refresh();
    }

    public void OnClickDecDKLevel()
    {
        int iCurLevel = iSelectedDeathKnightLevel;
        // Decreasing stops at iCurDeathKnightLevel rather than at 1.
        iSelectedDeathKnightLevel = Mathf.Max(iCurDeathKnightLevel, iSelectedDeathKnightLevel - 1);
        if (iCurLevel != iSelectedDeathKnightLevel) Refresh();
    }

    public void OnClickMaxDKLevel()
    {
        int iCurLevel = iSelectedDeathKnightLevel;
        iSelectedDeathKnightLevel = Utility.Game.HeroDeathKnightMaxLevel;
        if (iCurLevel != iSelectedDeathKnightLevel) Refresh();
    }
    
	
	private void ResetExpandSlot()
	{
	    SpExpandIcon.flip = UIBasicSprite.Flip.Vertically;
	    if (GmExpandSlot.activeSelf)
	        GmExpandSlot.SetActive(false);
	    SpSlotBG.height = minimizeSize;
	}
	
	public void ToggleExpandSlot()
	{
	    // The new state is the inverse of the slot's current active state, and the height and icon
	    // flip follow it. The collapsed values match the ones ResetExpandSlot sets.
	    bool isActive = !GmExpandSlot.activeSelf;
	    if (isActive)
	    {
	        SpSlotBG.height = expandSize;
	        SpExpandIcon.flip = UIBasicSprite.Flip.Nothing;
	    }
	    else
	    {
	        SpSlotBG.height = minimizeSize;
	        SpExpandIcon.flip = UIBasicSprite.Flip.Vertically;
	    }
	    
	    if (GmExpandSlot.activeSelf != isActive)
	        GmExpandSlot.SetActive(isActive);
	}
}
