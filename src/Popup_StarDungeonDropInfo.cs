using UnityEngine;

/// <summary>
/// What the star (constellation) dungeons drop: a localized description.
/// </summary>
public class Popup_StarDungeonDropInfo : Singleton_AssetUI<Popup_StarDungeonDropInfo>
{
	public string DescKey = "StarDungeonDropInfo";
	public UILabel LbDesc;

	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		LbDesc.text = Localization.Get(DescKey);
		base.OpenWindow(resultDele);
	}

	public void OnClickClose()
	{
		CloseWindow();
	}
}
