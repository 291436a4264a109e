using UnityEngine;

/// <summary>
/// Asks to summon once more with a spell book: its price, and for a soul stone summon the soul
/// stones it takes from the hero.
/// </summary>
public class PopupMessagebox_Summon : PopupMessageboxBase<PopupMessagebox_Summon>
{
	public UILabel LbBookCount;
	public GameObject goSoulStone;
	public UILabel LbSoulStone;

	/// <summary>
	/// A soul stone summon (iHeroIndex set) passes the soul stones and then the price; any other
	/// passes the price and 0.
	/// </summary>
	public void OpenPopup(ResSpellsBook book, int iFirst, int iSecond, ResultDelegate dele, int iHeroIndex = 0)
	{
		bool bSoulStone = iHeroIndex > 0;
		goSoulStone.SetActive(bSoulStone);
		if (bSoulStone)
			LbSoulStone.text = iFirst.ToString();
		LbBookCount.text = book.HasCount.ToString();

		ResItem item = Singleton<ResourceManager>.instance.GetResItem(book.ItemIndex);
		string title = item != null ? item.Name : string.Empty;
		costType = book.ConsumeType;
		iCost = bSoulStone ? iSecond : iFirst;
		Show(MessageBoxType.MBT_Both, dele, title, Localization.Get(LocKeys.Summon_OnceMore), null, null, true);
	}
}
