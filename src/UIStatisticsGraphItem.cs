using UnityEngine;

/// <summary>
/// One bar of the hero statistics graph: the hero, its share in percent and a bar filled against
/// the page's best value.
/// </summary>
public class UIStatisticsGraphItem : MonoBehaviour
{
	public UIHeroInfo uiHeroInfo;
	public UILabel LbName;
	public UILabel LbValue;
	public UISprite SpScrollBar;

	GameObject mGo;
	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	int iMaxHeight = -1;

	/// <summary>Bar sprite of an item set; the sets take the graph colours in turn.</summary>
	public static string GetSprName_ItemSet(int setIndex)
	{
		return string.Format("statistics_bar_{0:00}", Mathf.Abs(setIndex) % 8 + 1);
	}

	/// <summary>bShowHero false (the ban list) leaves out the hero's card.</summary>
	public void SetData(int heroGroupId, double percentage, bool bShowHero)
	{
		int heroIndex = HeroInfo.GetHeroIndex(heroGroupId, 0);
		ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(heroIndex);
		uiHeroInfo.cachedGameObject.SetActive(bShowHero && res != null);
		if (bShowHero && res != null) uiHeroInfo.SetData(heroIndex);
		LbName.text = res != null ? res.Name : string.Empty;
		LbValue.text = string.Format("{0:f2}%", percentage);
	}

	public void SetFillAmount(float amount)
	{
		if (iMaxHeight < 0) iMaxHeight = SpScrollBar.height;
		SpScrollBar.height = Mathf.RoundToInt(iMaxHeight * Mathf.Clamp01(amount));
	}
}
