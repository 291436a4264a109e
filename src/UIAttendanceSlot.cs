/*
 * Shows one day of an attendance reward calendar. The caller sets slotDay, then calls SetData,
 * which writes the day number and follows the basic attendance entry for that day to a message and
 * then to an item. The item appears as a hero card, an equipment card or a plain icon, depending
 * on its type. Past days also get a stamp and a shadow. Static helpers load the two slot prefabs
 * from the common UI bundle.
 */
using UnityEngine;

public class UIAttendanceSlot : MonoBehaviour
{
	protected GameObject mGo;

	public static readonly string prefab_UIAttendanceSlot = "UIAttendanceSlot";
	public static readonly string prefab_UIAttendanceSlot2 = "UIAttendanceSlot2";
	public UIHeroInfo uiHeroInfo;
	public UIEquipments uiItemInfo;
	public UISprite SpShadow; //그림자
	public UISprite SpBG;
	public UISprite SpInnerBox;
	public UISprite SpDayBox;
	public UISprite SpStamp; //도장
	public UISprite SpRewardIcon; //외부 코인 아이콘
	public UISprite SpNowDaySelected;
	public UILabel LbDayCount;
	public UILabel LbStamp;
	public UILabel LbRewardCount;
	public TweenScale ts;
	public TweenColor tcSprite;
	public TweenAlpha tcLabel;
	public int slotDay;
	private int corDay;

	public eSlotState slotState = eSlotState.Past;

	public enum eSlotState
	{
		Past = 0,
		Today,
		Future
	}

	/// <summary>
	/// Stores gameObject in mGo on first read, so later reads return the stored reference.
	/// </summary>
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get {
			if (mGo == null)
			{
				mGo = gameObject;
			}
			
			return mGo;
		}
	}

	/// <summary>
	/// slotDay must be set before this call, because it drives both the label and the lookup chain
	/// from attendance entry to message to item. The method only activates objects, so anything
	/// shown by an earlier call stays active.
	/// </summary>
	public void SetData (eSlotState state)
	{
		LbDayCount.text = slotDay.ToString();

		ResAttendanceData resAttendanceData = Singleton<ResourceManager>.instance.GetResAttendanceData (ResAttendanceData.eAttendanceType.Basic, slotDay);
		ResMessage resMsg = Singleton<ResourceManager>.instance.GetResMessage (resAttendanceData.msgIndex);
		ResItem resItem = Singleton<ResourceManager>.instance.GetResItem (resMsg.iItemIndex);
		// When no item is found, the reward name label and all reward visuals are left as they
		// were.
		if (resItem != null)
		{
			LbRewardCount.cachedGameObject.SetActive(true);
			LbRewardCount.text = resItem.Name;

			if(resItem.Type == ResItem.eType.Hero)
			{
				uiHeroInfo.SetData (resItem.Index, 0, 0, 0, true, false, true);
				uiHeroInfo.cachedGameObject.SetActive(true);
			}
			else if(resItem.Type == ResItem.eType.Item)
			{
				uiItemInfo.SetData (resItem.Index, eITEMOPTION.NONE, 1, 0);
				uiItemInfo.cachedGameObject.SetActive(true);
			}
			else
			{
				SpRewardIcon.cachedGameObject.SetActive(true);
				SpRewardIcon.spriteName = resItem.IconName;
			}
		}

		// Only Past adds visuals: the stamp, its label and the shadow. Today and Future keep the
		// slot as set up above.
		switch(state)
		{
		case eSlotState.Past:
			SpStamp.cachedGameObject.SetActive(true);
			LbStamp.cachedGameObject.SetActive(true);
			SpShadow.cachedGameObject.SetActive(true);
			break;

		case eSlotState.Today:
			break;

		case eSlotState.Future:
			break;
		}
	}

	public static Object GetPrefab_UIAttendanceSlot()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, prefab_UIAttendanceSlot);
	}
	
	public static Object GetPrefab_UIAttendanceSlot2()
	{
		return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, prefab_UIAttendanceSlot2);
	}
}
