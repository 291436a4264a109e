using UnityEngine;

/// <summary>The icon of a reward item with its count.</summary>
public class RewardIcon : MonoBehaviour
{
	public UISprite SpIcon;
	public UILabel LbRewardCount;

	GameObject mGo;
	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

	/// <summary>Shows the item of a reward (or item) index; bShowCount shows its count too.</summary>
	public void SetData(int index, bool bShowCount = false)
	{
		ResItem item = Singleton<ResourceManager>.instance.GetResItem(index);
		if (item == null)
		{
			ShowOnlyRewardSprite(string.Empty);
			return;
		}
		SpIcon.spriteName = item.IconName;
		SpIcon.cachedGameObject.SetActive(true);
		LbRewardCount.text = Utility.Game.GetMultiPlyValueFormat(item.iCount);
		LbRewardCount.cachedGameObject.SetActive(bShowCount);
	}

	public void ShowOnlyRewardSprite(string spriteName)
	{
		if (!string.IsNullOrEmpty(spriteName))
			SpIcon.spriteName = spriteName;
		LbRewardCount.cachedGameObject.SetActive(false);
	}
}
