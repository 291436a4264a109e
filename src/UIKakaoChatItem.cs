/*
 * Displays one Kakao group chat in the invite list and runs its invite flow. OnClickInvite checks
 * the local limits, asks for confirmation, then sends the image message through KakaoHandler. On
 * success a group-invite packet goes to the game server. Only when that packet succeeds is the
 * chat recorded as invited, the row redrawn and the open UIKakaoFriend_Chat count refreshed.
 * UpdateData hides the row for a null chat and otherwise shows either the invite button or the
 * already-invited button.
 */
using UnityEngine;

public class UIKakaoChatItem : MonoBehaviour
{
    public static readonly string prefab_UIKakaoChatItem = "UIKakaoChatItem";

    [HideInInspector] public GameObject cachedGameObject;

    public UILabel LbMemberCount;
    public UILabel LbName;
    public KakaoChatInfo cInfo;

    public UIButton BtUserInvite;
    public UIButton BtUserAlreadyInvite;

    int ListIndex;

    void Awake()
    {
        cachedGameObject = gameObject;
    }

    void SetKakaoChatInfo(KakaoChatInfo InInfo)
    {
        cInfo = InInfo;
        UpdateData();
    }

    public void UpdateData()
    {
        if (cInfo == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        LbName.text = cInfo.title;
        LbMemberCount.text = cInfo.memberCount.ToString();

        // The already-invited label text is set only for chats that were invited, and a missing
        // label is tolerated.
        UILabel lblAlreadyInvite = BtUserAlreadyInvite.GetComponentInChildren<UILabel>();

        // 이미 초대를 보냈다면
        bool available = true;
        if (!KakaoHandler.instance.IsCanInviteChat(cInfo.id))
        {
            if (null != lblAlreadyInvite)
            {
                lblAlreadyInvite.text = Localization.Get(LocKeys.InviteComplete);
            }
            available = false;
        }

        SetButtonState(available);

    }  

    public void SetData(int index, KakaoChatInfo InInfo)
    {
        ListIndex = index;
        SetKakaoChatInfo(InInfo);
    }

    void callback_SendMessage(bool bResult, string str)
	{
		// A Kakao failure shows the localized error popup, whose close handler,
		// callback_SendError, does nothing.
		if(bResult)
		{
            // 카카오 오픈빌더를 통해 초대를 하게 되면 전송내역을 확인할 수 있는 메시지가 전송됨
            NetWork_Kakao_Group_Invite pk = (NetWork_Kakao_Group_Invite)Singleton<NetWorkObject>.instance.GetPacket(
                PacketCode.COMM_PROTOCOL_KAKAO_GROUP_INVITE, NetworkCallback_InviteMessage);
            pk.Send(cInfo.id);
        }
        else
		{
			KakaoHandler.ShowErrorMessage(str, callback_SendError);
		}
	}

    void NetworkCallback_InviteMessage(ErrorCode Code)
    {
        if (Code != ErrorCode.ERROR_Success)
            return;
        
        // The chat is marked as invited only after the server accepts the packet. The Kakao send
        // alone does not mark it.
        KakaoHandler.instance.AddInvitedChat(cInfo.id);
        UpdateData();

        if (null != UIKakaoFriend_Chat.current)
        {
            UIKakaoFriend_Chat.current.RefreshInviteCount();
        }
    }

	void callback_SendError(bool b)
	{
		
	}
	
	public void OnClickInvite()
	{
        if (!KakaoHandler.instance.IsEnableSendMessage(false))
        {
            return;
        }

        // The confirmation text is a localized format that takes the chat title as {0}.
        string strMessage = string.Format(Localization.Get(LocKeys.InviteChatMessage), cInfo.title);

        Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Both, callback_MessageBox, null, strMessage, null, null, false);
    }

    // 초대 메세지
    void callback_MessageBox(bool bResult)
    {
        if (bResult)
        {
            KakaoHandler.instance.SendImageMessage(Singleton<VersionChecker>.instance.kakaoChatMsgID, this.cInfo, callback_SendMessage);
        }
    }

    public void SetButtonState(bool available)
    {
        BtUserInvite.cachedGameObject.SetActive(available);
        BtUserAlreadyInvite.cachedGameObject.SetActive(!available);
    }

    public static UnityEngine.Object GetPrefab_UIKakaoChatItem()
    {
        return ResourceManager.LoadData<UnityEngine.Object>(
            AssetBundleNames.UIKakaoFriend,
            prefab_UIKakaoChatItem,
            ResourceManager.StringKeys.ext, false);
    }
}
