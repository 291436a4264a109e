/*
 * Shows one row for a hero that could become a death knight. Refresh shows the row only when the
 * hero is missing or has DeathKnightLevel of 0 or below, and fills it through UpdateHeroData. In
 * either case it repositions ControlTable and changes the padding of the optional move-on-click
 * component. UpdateHeroData takes its display data from the creature resource derived from the
 * group index, not from the hero. Its status text, colour, evolution marker and disabled
 * background depend on whether the hero exists and whether DeathKnightCtrl allows evolution.
 */
using UnityEngine;

public class UIDeathKnight_Hero : MonoBehaviour {
	// Cache
	protected GameObject mGo;
	[HideInInspector]
	public new GameObject cachedGameObject { get { if (mGo == null) { mGo = gameObject; } return mGo; } }

	[SerializeField]
	private UIHeroInfo					uiHeroInfo;
	[SerializeField]
	private UILabel						LbHeroName;
	[SerializeField]
	private UILabel						LbStatus;
	[SerializeField]
	private UISprite					SpCanEvolution;
	[SerializeField]
	private UISprite					SpDisableHeroInfoBG;
	[SerializeField]
	private UITable						ControlTable;

	[SerializeField]
	private UICustomMoveOnClick			uiEnchantMoveOnClick;

	public void Refresh(DeathKnightCtrl InDeathKnightCtrl, HeroInfo InInfo, int InGroupIndex) {
		// 소환 가능여부;
		if (InInfo == null || InInfo.DeathKnightLevel <= 0) {
			if (cachedGameObject.activeSelf == false) cachedGameObject.SetActive(true);
			// The padding depends on visibility: 145 when the row is shown and 220 when it is
			// hidden.
			if (uiEnchantMoveOnClick != null) uiEnchantMoveOnClick.SetPadding(new Vector3(0, 145, 0));

			UpdateHeroData(InDeathKnightCtrl, InInfo, InGroupIndex);
			// Repositioning after the row is activated lets the table lay out with this row
			// included.
			ControlTable.Reposition();
		}
		else {
			// When the hero already has a death knight level the row is hidden, and the table
			// closes the gap.
			if (cachedGameObject.activeSelf) cachedGameObject.SetActive(false);
			ControlTable.Reposition();
			if (uiEnchantMoveOnClick != null) uiEnchantMoveOnClick.SetPadding(new Vector3(0, 220, 0));
		}
	}

	private void UpdateHeroData(DeathKnightCtrl InDeathKnightCtrl, HeroInfo InInfo, int InGroupIndex) {
		// 아이템 기본 데이터 업데이트;
		ResCreature ResDeathKnightCreature = Singleton<ResourceManager>.instance.GetResCreature(HeroInfo.AwakeConvertToHeroIndex(InGroupIndex, 3));

		// The icon comes from the creature that AwakeConvertToHeroIndex gives for the group with
		// value 3, not from InInfo, so it appears even without a hero.
		uiHeroInfo.SetData(ResDeathKnightCreature.Index, Utility.Game.HeroMaxLevel[5], 0, 6, false, false, true);
		LbHeroName.text = ResDeathKnightCreature.Name;

		// 상태;
		bool isExecute = false;
		// isExecute drives the disabled background and activeEvolution drives the evolution
		// marker. Both start false, so any branch that does not set them hides both sprites.
		bool activeEvolution = false;
		// 없는 경우;
		if (InInfo == null) {
			if (LbStatus.cachedGameObject.activeSelf == false)
				LbStatus.cachedGameObject.SetActive(true);
			LbStatus.text = Localization.Get(LocKeys.LocNoExistHero);
			LbStatus.color = new Color32(130, 127, 127, 255);
			// A hero that is not owned is shown with the disabled background.
			isExecute = true;
		}
		// 환생한 상태;
		else if (InInfo.DeathKnightLevel <= 0) {
			if (LbStatus.cachedGameObject.activeSelf == false)
				LbStatus.cachedGameObject.SetActive(true);

			// 각성 가능;
			if (InDeathKnightCtrl.CanEvolution(InInfo)) {
				// Only in this case, where DeathKnightCtrl.CanEvolution accepts the hero, is the
				// evolution marker shown and the background left enabled.
				activeEvolution = true;
				LbStatus.text = Localization.Get(LocKeys.LocExistHero);
				LbStatus.color = new Color32(222, 169, 112, 255);
			}
			// 각성 불가;
			else {
				// An owned hero that cannot evolve also gets the disabled background.
				isExecute = true;
				LbStatus.text = Localization.Get(LocKeys.LocNoGrowHero);
				LbStatus.color = new Color32(112, 191, 49, 255);
			}
		}
		else {
			if (LbStatus.cachedGameObject.activeSelf) LbStatus.cachedGameObject.SetActive(false);
		}

		// The sprites are toggled only when their current state differs from the computed flag.
		if (SpCanEvolution.cachedGameObject.activeSelf != activeEvolution)
			SpCanEvolution.cachedGameObject.SetActive(activeEvolution);

		if (SpDisableHeroInfoBG.cachedGameObject.activeSelf != isExecute)
			SpDisableHeroInfoBG.cachedGameObject.SetActive(isExecute);
	}
}
