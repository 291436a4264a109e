using UnityEngine;

/// <summary>
/// Arena cup party slots: the normal slots, refusing heroes banned this week (-2).
/// </summary>
public class UIAllySlots_ArenaCup : UIAllySlots_Normal
{
	private static readonly string prefab_UIAllySlots_ArenaCup = "UIAllySlots_ArenaCup";

	/// <summary>-2 when the hero (owned, or by HeroIndex) is banned this week and not being tapped again (isRecover).</summary>
	public override int CheckBanHero(HeroInfo hInfo, long OwnerUID, int HeroIndex, int HeroGrade, int HeroLevel, int HeroDeathKnightLevel, bool isRecover)
	{
		if (isRecover)
			return -1;
		ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(hInfo != null ? hInfo.heroIndex : HeroIndex);
		if (res == null)
			return -1;
		int ban1, ban2;
		Singleton<AccountInfo>.instance.ArenaCup.GetThisWeekBanPick(out ban1, out ban2);
		if (res.UpgradeID != ban1 && res.UpgradeID != ban2)
			return -1;
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, string.Empty, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Arenabanpick_to_defparty_));
		return -2;
	}

	public static new UIAllySlots_ArenaCup CreateComponent(Transform parent)
	{
		GameObject gObj = Object.Instantiate(ResourceManager.LoadData<Object>(AssetBundleNames.UIArenaCup, prefab_UIAllySlots_ArenaCup, ResourceManager.StringKeys.ext, false)) as GameObject;
		Transform trans = gObj.transform;
		trans.parent = parent;
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
		return gObj.GetComponent<UIAllySlots_ArenaCup>();
	}
}
