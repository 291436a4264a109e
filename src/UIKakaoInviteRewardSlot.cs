/*
 * Fills one row of the invite-reward list from a ResKakaoInviteRewardData. The row shows a label
 * with the required friend count, and the reward item's icon and name, which are found through the
 * reward's ResMessage.
 */
using UnityEngine;

public class UIKaKaoInviteRewardSlot : MonoBehaviour
{
    protected GameObject mGo = null;

    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if (null == mGo) mGo = gameObject;
            return mGo;
        }
    }

    public UILabel LbInvitePer;
    public RewardIcon RewardIcon;
    public UILabel LbRewardCount;
    public UISprite SpRewardComplete;

    public void SetData(ResKakaoInviteRewardData inData)
    {
        // Setting Length to 0 empties the shared builder. Without it, the text would follow
        // whatever another caller left there.
        Utility.Game.sharedSB.Length = 0;
        Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.InviteFriendCount), inData.number);
        LbInvitePer.text = Utility.Game.sharedSB.ToString();

        Utility.Game.sharedSB.Length = 0;

        ResMessage resMsg = Singleton<ResourceManager>.instance.GetResMessage(inData.msgIndex);
        ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(resMsg.iItemIndex);
        if (resItem != null)
        {
            RewardIcon.SetData(resItem.Index, true);
            
            // Hero rewards show the creature name, looked up by the item index, instead of the
            // item name.
            if (resItem.Type == ResItem.eType.Hero)
            {
                ResCreature resCrt = Singleton<ResourceManager>.instance.GetResCreature(resItem.Index);
                LbRewardCount.text = resCrt.Name;
            }
            else
            {
                LbRewardCount.text = resItem.Name;
            }

            // Hides the count label inside RewardIcon; this slot shows the reward name in its own
            // LbRewardCount.
            if (RewardIcon.LbRewardCount.cachedGameObject.activeSelf)
                RewardIcon.LbRewardCount.cachedGameObject.SetActive(false);
            
        }
    }

    public void UpdateData(int inviteCount)
    {

    }
}
