/*
 * Fills the account panel each time it is enabled: hero icon, level, nickname, guild, experience
 * bar and percentage, and the upgrade red dot. It also subscribes the name and red-dot refreshes
 * to the shop's close callback, and removes them again on disable.
 */
using UnityEngine;

public class UIAccount : MonoBehaviour
{
	public UIHeroInfo UnitIcon;
	public UILabel LbLevel;
	public UILabel LbName;
	public UILabel LbGuild;

	public UIBasicSprite ExpSlider;
	public UILabel LbExpPer;
	
	public UISprite SpRedDot;
	
	void OnEnable()
	{
		Utility.Game.sharedSB.Length = 0;
		
		UnitIcon.SetData(Singleton<AccountInfo>.instance.GetSharedHeroInfo(), false);

		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(Utility.Game.stringLevel);
		Utility.Game.sharedSB.Append(Singleton<AccountInfo>.instance.account.Level.ToString());
		LbLevel.text = Utility.Game.sharedSB.ToString();

		Utility.Game.sharedSB.Length = 0;

		UpdateName();
		UpdateRedDot();

		ResAccountExp resExp = Singleton<ResourceManager>.instance.GetResAccountExp(Singleton<AccountInfo>.instance.account.Level);
		ResAccountExp resNextLevelExp = Singleton<ResourceManager>.instance.GetResAccountExp( Singleton<AccountInfo>.instance.account.Level + 1 );
		
		// At the highest level there is no next row, so the current total is used. The span is
		// then 0, and the divisor falls back to 1.
		int nextLevelExpAccrue = (resNextLevelExp != null) ? resNextLevelExp.ExpAccrue : resExp.ExpAccrue;
		float currentExp = Singleton<AccountInfo>.instance.account.Exp - resExp.ExpAccrue;
		float divisor = nextLevelExpAccrue - resExp.ExpAccrue <= 0 ? 1 : nextLevelExpAccrue - resExp.ExpAccrue;
		// With a current-level total of 1000, a next-level total of 1500 and 1240 experience, this
		// gives 240 / 500 × 100 = 48. The floor then gives 0.48, which the P0 format shows as a
		// whole percent.
		float per = (currentExp / divisor) * 100f;
		per = Mathf.Floor(per) / 100f;

		ExpSlider.fillAmount = per;

		Utility.Game.sharedSB.AppendFormat("{0:P0}", per);
		LbExpPer.text = Utility.Game.sharedSB.ToString();
		Utility.Game.sharedSB.Length = 0;
		
		// These handlers are added on every enable and removed in `OnDisable`, so they never stack
		// up.
		Popup_Shop.callbackClosed += UpdateName;
		Popup_Shop.callbackClosed += UpdateRedDot;
	}
	
	void OnDisable()
	{
		Popup_Shop.callbackClosed -= UpdateName;
		Popup_Shop.callbackClosed -= UpdateRedDot;
	}
	
	public void UpdateName()
	{
		LbName.text = Singleton<AccountInfo>.instance.account.Nickname;
		// The guild name shows only when the guild id is positive. Otherwise the label is empty.
		LbGuild.text = Singleton<AccountInfo>.instance.guild.uid > 0 ? Singleton<AccountInfo>.instance.guild.name : string.Empty;
	}
	
	public void OnClickAccountEnchant()
	{
		Popup_AccountEnchant.instance.OpenWindow();
	}
	
	public void UpdateRedDot()
	{
		// 상점 계정 스킬 구매 가능 여부에 따라 출력
		int nextEnchantPrice = Singleton<AccountInfo>.instance.AccountEnchant.GetMaxPrice_OnNextLevel();
		
		// The red dot shows when the account's score points cover the highest price at the next
		// enchant level.
		bool possibleToUpgrade = (nextEnchantPrice <= Singleton<AccountInfo>.instance.account.AccountScorePoint);
		
		SpRedDot.cachedGameObject.SetActive(possibleToUpgrade);
	}
}
