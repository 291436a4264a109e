/*
 * Shows one death knight contract slot, built from a UIDeathKnightControl. SetData stores the
 * control and calls Refresh, which reads it on every call. Refresh shows either a level-1 preview
 * taken from resource data or the owned hero's own info, sets the contract button, and passes the
 * control on to the level info panel. ClearData collapses the slot and drops the control, so
 * Refresh needs another SetData first. ToggleExpandSlot switches the slot between an expanded and
 * a collapsed state, setting the background height and the icon flip together.
 */
using UnityEngine;

public class UIDeathKnight_Evolution : MonoBehaviour {
	// Cache
	protected GameObject mGo;
	[HideInInspector]
	public new GameObject cachedGameObject { get { if (mGo == null) { mGo = gameObject; } return mGo; } }

	[SerializeField]
	private UIHeroInfo			uiHeroInfo;
	[SerializeField]
	private UILabel				LbHeroName;
	[SerializeField]
	private UIButton			BtContract;
	[SerializeField]
	private UISprite			SpExpandIcon;
	[SerializeField]
	private UISprite			SpDisableHeroInfoBG;
	[SerializeField]
	private UIDeathKnight_LevelInfo		uiLevelInfo;
	[SerializeField]
	private GameObject			GmExpandSlot;
	[SerializeField]
	private UISprite			SpSlotBG;
	[SerializeField]
	private UISprite			SpAlreadyDeathKnight;

	private UIDeathKnightControl uiDeathKnightControl = null;

	/// <summary>
	/// Values assigned to SpSlotBG.height: 515 when the expand slot is open, 170 when it is
	/// collapsed.
	/// </summary>
	private readonly int expandSize = 515;
	private readonly int minimizeSize = 170;

	public void SetData(UIDeathKnightControl InDeathKnightControl) {
		uiDeathKnightControl = InDeathKnightControl;
		Refresh();
	}

	public void ClearData() {
		ResetExpandSlot();
		uiDeathKnightControl = null;
	}

	public void Refresh() {
		// 아이템 기본 데이터 업데이트;
		ResCreature ResDeathKnightCreature = Singleton<ResourceManager>.instance.GetResDeathKnightCharInfo(uiDeathKnightControl.iGroupIndex);

		// A missing hero, or one with DeathKnightLevel of 0 or below, counts as not yet a death
		// knight, so the name is formatted for level 1.
		if (uiDeathKnightControl.mRefHeroInfo == null || uiDeathKnightControl.mRefHeroInfo.DeathKnightLevel <= 0) {
			uiHeroInfo.SetData(ResDeathKnightCreature.Index, Utility.Game.HeroMaxLevel[5], 1, 6, false, false, true);
			LbHeroName.text = Utility.Game.GetDeathKnightNameFormatString(ResDeathKnightCreature, 1);

			// Checking activeSelf first avoids calling SetActive when the state already matches.
			if (SpAlreadyDeathKnight.cachedGameObject.activeSelf == true)
				SpAlreadyDeathKnight.cachedGameObject.SetActive(false);
			if (SpDisableHeroInfoBG.cachedGameObject.activeSelf == false)
				SpDisableHeroInfoBG.cachedGameObject.SetActive(true);
		}
		else {
			uiHeroInfo.SetData(uiDeathKnightControl.mRefHeroInfo, false, false);
			LbHeroName.text = Utility.Game.GetDeathKnightNameFormatString(ResDeathKnightCreature, uiDeathKnightControl.mRefHeroInfo.DeathKnightLevel);

			if (SpAlreadyDeathKnight.cachedGameObject.activeSelf == false)
				SpAlreadyDeathKnight.cachedGameObject.SetActive(true);
			if (SpDisableHeroInfoBG.cachedGameObject.activeSelf == true)
				SpDisableHeroInfoBG.cachedGameObject.SetActive(false);
		}
		
		// There are three cases. With no hero, the button is disabled and skill info stays
		// viewable. For a hero that is already a death knight, the button is disabled and skill
		// info is blocked. Otherwise the button is enabled and the price slots check counts.
		bool isCheckCounting = false;
		if (uiDeathKnightControl.mRefHeroInfo == null) {
			BtContract.SetState(UIButtonColor.State.Disabled, true);
			BtContract.isEnabled = false;
			isCheckCounting = false;
			uiLevelInfo.bEnabedSkillInfoView = true;
		}
		else if (uiDeathKnightControl.mRefHeroInfo.DeathKnightLevel > 0) {
			BtContract.SetState(UIButtonColor.State.Disabled, true);
			BtContract.isEnabled = false;
			isCheckCounting = false;
			uiLevelInfo.bEnabedSkillInfoView = false;
		}
		else {
			BtContract.SetState(UIButtonColor.State.Normal, true);
			BtContract.isEnabled = true;
			isCheckCounting = true;
			uiLevelInfo.bEnabedSkillInfoView = true;
		}

		// The level info panel always describes level 1, whatever level the hero currently has.
		uiLevelInfo.SetData(uiDeathKnightControl, isCheckCounting, uiDeathKnightControl.iGroupIndex, 1);
	}

	private void ResetExpandSlot() {
		// A vertical flip marks the collapsed state, matching the pairing used in
		// ToggleExpandSlot.
		SpExpandIcon.flip = UIBasicSprite.Flip.Vertically;

		if (GmExpandSlot.activeSelf)
			GmExpandSlot.SetActive(false);
		SpSlotBG.height = minimizeSize;
	}

	public void ToggleExpandSlot() {
		// The new state is the opposite of GmExpandSlot's current state. For example, a hidden
		// slot becomes expanded with height 515 and an unflipped icon.
		bool isExpand = !GmExpandSlot.activeSelf;
		if (isExpand) {
			SpSlotBG.height = expandSize;
			SpExpandIcon.flip = UIBasicSprite.Flip.Nothing;
		}
		else {
			SpSlotBG.height = minimizeSize;
			SpExpandIcon.flip = UIBasicSprite.Flip.Vertically;
		}

		if (GmExpandSlot.activeSelf != isExpand) {
			GmExpandSlot.SetActive(isExpand);
		}
	}
}
