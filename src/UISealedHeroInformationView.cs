using UnityEngine;

/// <summary>
/// Details of the sealed hero picked in the sealed hero inventory.
/// </summary>
public class UISealedHeroInformationView : MonoBehaviour
{
	public UIHeroInfo uiHeroInfo;
	public UILabel LbName;
	public UILabel LbLevel;

	public void Open(HeroInfo hInfo)
	{
		if (hInfo == null) { Close(); return; }
		uiHeroInfo.SetData(hInfo);
		LbName.text = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex).Name;
		LbLevel.text = "Lv." + hInfo.level;
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}
