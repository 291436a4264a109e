using UnityEngine;

/// <summary>
/// A hero's story from the pictorial book: the hero's line and the two story pages of its group.
/// </summary>
public class Popup_HeroStory : Singleton_AssetUI<Popup_HeroStory>
{
	public UIHeroInfo uiHeroInfo;
	public UILabel LbName;
	public UILabel LbSpeech;
	public UILabel LbStory01;
	public UILabel LbStory02;

	public void OpenPopup(int heroIndex)
	{
		ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(heroIndex);
		if (res == null) return;
		uiHeroInfo.SetData(heroIndex);
		LbName.text = res.Name;
		ResHeroStory story;
		bool has = Singleton<ResourceManager>.instance.GetDicHeroStory().TryGetValue(res.GroupID, out story);
		LbSpeech.text = has ? story.speech : string.Empty;
		LbStory01.text = has ? story.story01 : string.Empty;
		LbStory02.text = has ? story.story02 : string.Empty;
		OpenWindow();
	}

	public void OnClickClose()
	{
		CloseWindow();
	}
}
