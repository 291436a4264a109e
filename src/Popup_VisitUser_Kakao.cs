/*
 * Shows another player's summary (level and name, lead hero, arena league, raid rank) and lets the
 * viewer visit that player or send a friend request. The instance property first looks for a popup
 * already in the scene and otherwise instantiates it from the UIFriend asset bundle. Awake and
 * OnDestroy keep the static reference in step with the live popup. OpenPopup stores the uid and
 * db_index that both buttons use later. A friend request is checked locally against the friend
 * list and its cap before the packet is sent, and the popup closes only on a successful reply.
 */
using UnityEngine;

public class Popup_VisitUser_Kakao : SingletonUiInterface
{
    protected static Popup_VisitUser_Kakao s_Instance = null;

    long uid;
    int db_index;

    public UIHeroInfo uiHeroInfo;
    public UILabel LbAccoutInfo;
    public UISprite SpArenaGrade;
    public UISprite SpRaidIcon;
    public UILabel LbRaidRank;
    public UIButton BtRequestFriends;
    
    public static bool IsInstantiate()
    {
        return s_Instance != null;
    }

    public static Popup_VisitUser_Kakao instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(Popup_VisitUser_Kakao)) as Popup_VisitUser_Kakao;
            }

            // The prefab is loaded only when no popup exists in the scene. The prefab is named
            // after the class, and Init runs only for this new copy.
            if (s_Instance == null)
            {
                GameObject prefab = (GameObject)GameObject.Instantiate(
                        ResourceManager.LoadData<GameObject>(
                            AssetBundleNames.UIFriend,
                            typeof(Popup_VisitUser_Kakao).Name,
                            ResourceManager.StringKeys.ext, false)
                    );

                s_Instance = prefab.GetComponent(typeof(Popup_VisitUser_Kakao)) as Popup_VisitUser_Kakao;
                s_Instance.Init();
            }

            return s_Instance;
        }
    }

    public void OnDestroy()
    {
        s_Instance = null;
    }

    protected virtual void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = this.cachedGameObject.GetComponent<Popup_VisitUser_Kakao>();
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }

    public override void Init()
    {
        base.Init();
    }

    public void OpenPopup(long InUid, int InDb_index, string InNickName, int InAccountLevel, int InHeroIndex, int InHeroGrade, int InHeroLevel, byte InArenaRank, byte InRaidRank, int InGuildMark = 0, int InGuildBg = 0, int InGuildLine = 0, ResultDelegate resultDele = null)
    {
        this.uid = InUid;
        this.db_index = InDb_index;

        this.LbAccoutInfo.text = Utility.Game.GetLvNameFormat(InAccountLevel, InNickName);
        uiHeroInfo.SetData(InHeroIndex, InHeroLevel, 0, InHeroGrade, false, false, true);
        this.SpArenaGrade.spriteName = Utility.Game.GetArenaLeagueMarkSprite((ResArenaLeague.eLeague)InArenaRank);

        // A raid rank of 0 hides the icon, and the rank label keeps its previous text.
        if (0 >= InRaidRank)
            this.SpRaidIcon.cachedGameObject.SetActive(false);
        else
        {
            this.SpRaidIcon.cachedGameObject.SetActive(true);
            this.SpRaidIcon.spriteName = Utility.Game.GetRaidRankOfSprite(InRaidRank);
            this.LbRaidRank.text = InRaidRank.ToString();
        }
        
        // The button is disabled for players already in the friend list. OnClick_RequestFriend
        // checks this again.
        this.BtRequestFriends.isEnabled = !Singleton<AccountInfo>.instance.DicFriends.ContainsKey(InUid);

        OpenWindow(resultDele);
    }

    public void OnClick_VisitUser()
    {
        CloseWindow();
        MainLobbyController.mc.DoVisitUser(this.uid, this.db_index);
    }

    public void OnClick_RequestFriend()
    {   // 프랜드라면
        if (Singleton<AccountInfo>.instance.DicFriends.ContainsKey(this.uid))
        {
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null,
                NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_Already_Exist_My_Friend_List), null, null, false);

            return;
        }

        // Stops when the friend count is at or above ResFriendInfo.MaxFriendMember and asks the
        // player to remove a friend first.
        if (Singleton<AccountInfo>.instance.DicFriends.Count >= ResFriendInfo.MaxFriendMember)
        {
            // 친구 한명 삭제 해 주세요 팝업
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null,
                Localization.Get(LocKeys.FriendRequestPopup), null, null, false);

            return;
        }

        NetWork_Friend_Req hRequest = (NetWork_Friend_Req)Singleton<NetWorkObject>.instance.GetPacket(
                PacketCode.COMM_PROTOCOL_REQUEST_FRIEND, NetRequestFriend);
        hRequest.Send(uid, db_index);
    }

    void NetRequestFriend(ErrorCode Code)
    {
        // On any error code the popup stays open, and this handler does nothing else with the
        // error.
        if(Code == ErrorCode.ERROR_Success)
            CloseWindow();
    }
}
