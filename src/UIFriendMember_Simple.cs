/*
 * Drives one row of the simple friend list pooled by Popup_SimpleFriends. SetData shows the hero
 * and a level-and-name label, and the visit button opens the player's profile.
 */
using UnityEngine;

public class UIFriendMember_Simple : MonoBehaviour
{
	[HideInInspector] public GameObject cachedGameObject;

	public static readonly string prefab_UIFriendMember_Simple = "UIFriendMember_Simple";
	
	[HideInInspector] public FriendInfo_Simple fInfo;

	public UIHeroInfo uiHeroInfo;
	public UILabel LbName;

	void Awake()
	{
		cachedGameObject = this.gameObject;
	}

	public void SetData( FriendInfo_Simple data )
	{
		fInfo = data;

		uiHeroInfo.SetData(fInfo.heroIndex, fInfo.heroLevel, fInfo.heroDeathKnightLevel, fInfo.heroGrade);
		
		LbName.text = Utility.Game.GetLvNameFormat(fInfo.AccountLevel, fInfo.nickName);
	}

	public void OnClickVisit()
	{
		// Arena and raid ranks are passed as 0, so the profile shows the league-0 arena badge and
		// hides the raid badge.
		Popup_VisitUser.instance.OpenPopup( fInfo.uid, fInfo.db_index, fInfo.nickName, fInfo.AccountLevel, fInfo.heroIndex,
		                                    fInfo.heroGrade, fInfo.heroLevel, fInfo.heroDeathKnightLevel, 0, 0 );
	}
	
	public static UnityEngine.Object GetPrefab_UIFriendMember_Simple()
	{
		UnityEngine.Object prefab_ = ResourceManager.LoadData<UnityEngine.Object>( AssetBundleNames.UIFriend, prefab_UIFriendMember_Simple );
		return prefab_;
	}

}
