/*
 * A battle UI panel that shows up to three friend-unit portraits and an auto-summon toggle.
 * UpdateHeroData mirrors the game controller's friend units into the slots, and the toggle click
 * is sent to ancestors by SendMessageUpwards.
 */
using UnityEngine;

public class AutoSummonGuild : MonoBehaviour
{
	[SerializeField]
	private UIButton BtToggleSummon;

	[SerializeField]
	private UILabel LbToggleSummon;

	[SerializeField]
	private UISprite[] MemberIcon = new UISprite[3];

	[SerializeField]
	private UISprite[] MemberBG = new UISprite[3];

	public static readonly string prefab_AutoSummonGuild = "AutoSummonGuild";

	public void UpdateHeroData()
	{
		// Without a game controller nothing is touched, so the slots keep whatever they last
		// showed.
		if (GameController.gc == null)
		{
			return;
		}
		// Slot i always mirrors ListFriendUnit[i], and slots past the unit count are hidden; with
		// two friend units the third background is deactivated. The loop runs over MemberBG, so
		// MemberIcon needs at least as many entries.
		for (int i = 0; i < MemberBG.Length; i++)
		{
			if (GameController.gc.ListFriendUnit.Count <= i)
			{
				MemberBG[i].cachedGameObject.SetActive(value: false);
				continue;
			}
			ResCreature res_Creature = GameController.gc.ListFriendUnit[i].res_Creature;
			MemberBG[i].cachedGameObject.SetActive(value: true);
			// The slot background depends on the creature's constellation, and the icon on its own
			// icon name.
			MemberBG[i].spriteName = Utility.Game.GetHeroSlotOfSprite(res_Creature.Constellation);
			MemberIcon[i].spriteName = res_Creature.IconName;
		}
	}

	public void UpdateAutoSummon(bool isAuto)
	{
		BtToggleSummon.normalSprite = (isAuto ? Popup_AutoSkills.strAutoSkillOn : Popup_AutoSkills.strAutoSkillOff);
		LbToggleSummon.text = (isAuto ? "ON" : "OFF");
	}

	public void OnClickAutoSummon()
	{
		SendMessageUpwards("OnClickAutoSummonRaid");
	}

	public static Object GetPrefab_AutoSummonGuild()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UIBattle, prefab_AutoSummonGuild);
	}
}
