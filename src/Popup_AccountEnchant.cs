using UnityEngine;

/// <summary>
/// Account enchant popup: the account score points and what the learnt account enchants add,
/// one line per buff class that has a value.
/// </summary>
public class Popup_AccountEnchant : Singleton_AssetUI<Popup_AccountEnchant>
{
	public UILabel LbScorePoint;
	public UILabel LbNextPrice;
	public UILabel LbEffects;

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		base.OpenWindow(resultDele);
		AccountInfo info = Singleton<AccountInfo>.instance;
		LbScorePoint.text = Utility.Game.GetMoneyFormatString(info.account.AccountScorePoint);
		LbNextPrice.text = Utility.Game.GetMoneyFormatString(info.AccountEnchant.GetMaxPrice_OnNextLevel());

		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		foreach (ResGlobalBuff.eClass type in System.Enum.GetValues(typeof(ResGlobalBuff.eClass)))
		{
			float value = info.AccountEnchant.GetValue(type);
			if (type == ResGlobalBuff.eClass.None || value == 0f)
				continue;
			if (sb.Length > 0) sb.Append('\n');
			sb.Append(Localization.Get(type.ToString())).Append(" +").Append(value);
		}
		LbEffects.text = sb.ToString();
	}

	public void OnClickClose()
	{
		CloseWindow();
	}
}
