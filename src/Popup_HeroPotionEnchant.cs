/*
 * Keeps a potion count between zero and the number of potions held and shows it alongside that
 * total. It sends the enchant request for the hero's uid, and the popup closes with a confirmed
 * result only on a successful reply.
 */
using UnityEngine;

/// <summary>
/// Levels a hero with experience potions: the player picks how many of the held potions to use and
/// the enchant request is sent with that count.
/// </summary>
public class Popup_HeroPotionEnchant : Singleton_AssetUI<Popup_HeroPotionEnchant>
{
	public UIHeroInfo uiHeroInfo;
	public UILabel LbHeroName;
	public UILabel LbUseCount;
	public UILabel LbHaveCount;
	public UIButton BtEnchant;

	HeroInfo hInfo;
	int useCount;

	public void OpenPopup(HeroInfo InHero, ResultDelegate resultDele = null)
	{
		hInfo = InHero;
		uiHeroInfo.SetData(hInfo);
		LbHeroName.text = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex).Name;
		// Starts at 1 when any potion is held, otherwise at 0, which disables the enchant button.
		useCount = Mathf.Min(1, Singleton<AccountInfo>.instance.account.ExpPotion);
		UpdateCount();
		OpenWindow(resultDele);
	}

	void UpdateCount()
	{
		LbUseCount.text = Utility.Game.GetMoneyFormatString(useCount);
		LbHaveCount.text = Utility.Game.GetMoneyFormatString(Singleton<AccountInfo>.instance.account.ExpPotion);
		BtEnchant.isEnabled = useCount > 0;
	}

	public void OnClickPlus() { ChangeCount(1); }
	public void OnClickMinus() { ChangeCount(-1); }
	public void OnClickMax() { ChangeCount(Singleton<AccountInfo>.instance.account.ExpPotion); }

	void ChangeCount(int delta)
	{
		// The count is clamped to the range from 0 to the potions held. Max adds the held count,
		// so with 5 held and 3 chosen the sum is 8, which clamps to 5.
		useCount = Mathf.Clamp(useCount + delta, 0, Singleton<AccountInfo>.instance.account.ExpPotion);
		UpdateCount();
	}

	public void OnClickEnchant()
	{
		// The count and the account's price check are both checked again before sending.
		if (useCount <= 0 || !Singleton<AccountInfo>.instance.CheckEnoughPrice(eConsumeType.HeroExpDrug, useCount))
			return;
		NetWork_HeroEnchantWithExpPotion packet = (NetWork_HeroEnchantWithExpPotion)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HEROENCHANTWITHEXPPOTION, NetAck_Enchant);
		packet.Send(hInfo.uid, useCount);
	}

	void NetAck_Enchant(ErrorCode Code)
	{
		// On failure the popup stays open with the chosen count.
		if (Code == ErrorCode.SUCCESS)
			CloseWindow(true);
	}

	public void OnClickClose()
	{
		CloseWindow();
	}
}
