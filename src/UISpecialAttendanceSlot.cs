/*
 * Fills one slot of the special attendance board for a single day: a day label, the reward shown
 * as a hero, an item or an icon with a count, and marks for days already rewarded and for today.
 * For today's slot it starts a coroutine that shows the reward stamp and, the first time on that
 * slot instance, animates its scale after a 0.2 second delay.
 */
using System.Collections;
using UnityEngine;

public class UISpecialAttendanceSlot : MonoBehaviour
{
    protected GameObject mGo;
    [HideInInspector]
    public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

    public static readonly string prefab_UISpecialAttendanceSlot = "prefab_UISpecialAttendanceSlot";

    public UIHeroInfo uiHeroInfo;
    public UIEquipments uiItemInfo;
    public UILabel LbToday;
    public UILabel LbRewardItemInfo;
    public UILabel LbRewardItemCount;
    public UISprite SpRewardIcon;
    public UISprite SpRewardSlot;
    bool bFirst = true;

    public UISprite SpGetReward;
    public UISprite SpTodayNoti;

    Vector3 scale = new Vector3(3, 3, 3);
    public void SetData(ResAttendanceData InData)
    {
        ResMessage resMessage = Singleton<ResourceManager>.instance.GetResMessage(InData.msgIndex);
        // The reward item is found through the message's item index. When it is missing, only the
        // day label and the marks are set.
        ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(resMessage.iItemIndex);
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.DayFormat), InData.day);
        LbToday.text = Utility.Game.sharedSB.ToString();
        Utility.Game.sharedSB.Length = 0;

        if (resItem != null)
        {
            LbRewardItemInfo.cachedGameObject.SetActive(true);
            LbRewardItemInfo.text = resItem.Name;
            // Only the widget for the reward's type is turned on, and the others keep whatever
            // state they already had.
            if (resItem.Type == ResItem.eType.Hero)
            {
                uiHeroInfo.SetData(resItem.Index, 0, 0, 0, true, false);
                uiHeroInfo.cachedGameObject.SetActive(true);
            }
            else if(resItem.Type == ResItem.eType.Item)
			{
				uiItemInfo.SetData(resItem.Index);
                uiItemInfo.cachedGameObject.SetActive(true);
            }
            else
            {
                SpRewardIcon.cachedGameObject.SetActive(true);
                SpRewardIcon.spriteName = resItem.IconName;
                LbRewardItemCount.text = Utility.Game.GetMultiPlyValueFormat(resItem.iCount);
            }
        }

        // With attendanceToday 3, days 1 and 2 show the received mark, day 3 shows the today
        // notice and runs the stamp coroutine, and later days show neither.
        SpGetReward.cachedGameObject.SetActive(Singleton<AccountInfo>.instance.attendance.attendanceToday > InData.day ? true : false);
        SpTodayNoti.cachedGameObject.SetActive(Singleton<AccountInfo>.instance.attendance.attendanceToday == InData.day ? true : false);

        if (Singleton<AccountInfo>.instance.attendance.attendanceToday == InData.day)
        {
            StartCoroutine(CorStamp());
        }
    }

    IEnumerator CorStamp()
    {
        SpGetReward.cachedGameObject.SetActive(true);

        // bFirst belongs to the slot instance, so later SetData calls on the same slot show the
        // stamp without the tween.
        if (!bFirst)
            yield break;

        yield return new WaitForSeconds(0.2f);
        // Tweens the stamp's scale over 0.5 seconds between 2 and 1.
        TweenScale.Begin(SpGetReward.cachedGameObject, 0.5f, new Vector3(2f, 2f, 2f), Vector3.one);

        bFirst = false;
    }

    public static Object GetPrefab_UISpecialAttendanceSlot()
	{
		// Loads the slot prefab from the UICommon asset bundle.
		return ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, prefab_UISpecialAttendanceSlot, ResourceManager.StringKeys.ext);
	}
}
