using UnityEngine;

/// <summary>
/// The heroes banned from the arena cup this week, shown on the cup party screen.
/// </summary>
public class UIArenaCupBanHeroList : MonoBehaviour
{
	public UIHeroInfo uiBanHero1;
	public UIHeroInfo uiBanHero2;

	public void Refresh()
	{
		int hero1, hero2;
		Singleton<AccountInfo>.instance.ArenaCup.GetThisWeekBanPick(out hero1, out hero2);
		Show(uiBanHero1, hero1);
		Show(uiBanHero2, hero2);
	}

	static void Show(UIHeroInfo ui, int heroIndex)
	{
		bool has = heroIndex > 0 && Singleton<ResourceManager>.instance.GetResCreature(heroIndex) != null;
		ui.cachedGameObject.SetActive(has);
		if (!has) return;
		ui.SetData(heroIndex);
		ui.SetBanHero(true);
	}
}
