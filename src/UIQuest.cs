/*
 * Drives one quest row. SetData stores the quest and its server progress and shows the title, the
 * current level's description and reward, a progress bar and a take button styled by quest state.
 * OnClickTake either sends the player to the quest's target UI through LoadDataMove or requests
 * the next level's reward. On success NetRewardQuest updates the account's quest data, replaces
 * this quest's entry in Popup_Quest's info dictionary with one reward level higher, and refreshes
 * the popup. Navigation may first load server data, and NetLoadComplete then closes the popup and
 * opens the target menu.
 */
using UnityEngine;

public class UIQuest : MonoBehaviour
{
    protected GameObject mGo;
    [HideInInspector]
    public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }

    public static readonly string prefab_UIQuest = @"UIQuest";

    [SerializeField]
    UILabel LbTitle;

    [SerializeField]
    UILabel LbDesc;

    [SerializeField]
    SimpleSlider progress;

    [SerializeField]
    RewardIcon rewardIcon;

    [SerializeField]
    UILabel LbState;

    [SerializeField]
    UILabel LbQulify;

    [SerializeField]
    GameObject Complete;

    [SerializeField]
    UIButton BtTake;

    [SerializeField]
    UILabel LbTakeLabel;

    readonly string TakeImage = @"ui_button_03_brown";
    readonly string ProgressImage = @"ui_button_03_gray";

    /// <summary>
    /// CurrentRewardLevel is the reward level already taken, and the reward request asks for
    /// CurrentRewardLevel + 1.
    /// </summary>
    int CurrentRewardLevel;
    int RewardIndex;
    NetWork_LoadQuest.NetQuestInfo.eQuestState state = NetWork_LoadQuest.NetQuestInfo.eQuestState.InProgress;
    ResQuest quest;

    public void SetData(ResQuest mQuest, NetWork_LoadQuest.NetQuestInfo mQuest_info)
    {
        quest = mQuest;
        // Without server info the quest counts as not started: reward level 0, in progress, and
        // level data taken from the quest with zero progress.
        CurrentRewardLevel = mQuest_info == null ? 0 : mQuest_info.quest_reward;
        int dataIndex = 0;
        int qulify = 0;
        int maxQulify = 0;
        if (mQuest_info == null)
        {
            quest.GetCurrentLevelInfo(0, 0, out dataIndex, out qulify, out maxQulify);
            state = NetWork_LoadQuest.NetQuestInfo.eQuestState.InProgress;
        }
        else
        {
            dataIndex = mQuest_info.dataIndex;
            qulify = mQuest_info.qulify;
            maxQulify = mQuest_info.maxQulify;
            state = mQuest_info.quest_state;
        }
        Complete.SetActive(state == NetWork_LoadQuest.NetQuestInfo.eQuestState.Complete);

        // A completed quest shows the Complete marker instead of the button, so the styling block
        // below runs only for unfinished quests.
        BtTake.cachedGameObject.SetActive(state != NetWork_LoadQuest.NetQuestInfo.eQuestState.Complete);


        LbTitle.text = quest.Title;
        LbDesc.text = quest.Datas[dataIndex].Desc;
        RewardIndex = quest.Datas[dataIndex].RewardIndex;
        rewardIcon.SetData(RewardIndex, true);
        
        if (BtTake.cachedGameObject.activeSelf)
        {
            // The state enum's name is used directly as the localization key.
            LbState.text = Localization.Get(state.ToString());
            // The button is bright when a reward is ready or the quest has a target UI. Its label
            // reads take-reward only for CompleteProgress and otherwise move-to, while the gray
            // style is used for in-progress quests with no target.
            if (state == NetWork_LoadQuest.NetQuestInfo.eQuestState.CompleteProgress ||
                quest.MoveToUI != eUI.None)
            {
                BtTake.normalSprite = TakeImage;
                LbTakeLabel.text = state == NetWork_LoadQuest.NetQuestInfo.eQuestState.CompleteProgress ? Localization.Get(LocKeys.TakeReward) : Localization.Get(LocKeys.MoveTo);
                LbTakeLabel.gradientTop = Color.white;
                LbTakeLabel.gradientBottom = new Color32(234, 203, 122, 255);
            }
            else
            {
                BtTake.normalSprite = ProgressImage;
                LbTakeLabel.text = Localization.Get(LocKeys.TakeReward);
                LbTakeLabel.gradientTop = new Color32(151, 151, 151, 255);
                LbTakeLabel.gradientBottom = new Color32(64, 64, 64, 255);
            }
        }

        // Progress is a fraction, for example 3 of 10 gives 0.3.
        progress.SetSliderValue((float)qulify / (float)maxQulify);
        LbQulify.text = Utility.Game.GetCountFormat(qulify, maxQulify, false);
    }

    public void OnClickTake()
    {
        // Clicking does nothing for an in-progress quest without a target UI or for a completed
        // one.
        if (state == NetWork_LoadQuest.NetQuestInfo.eQuestState.InProgress)
        {
            if (quest.MoveToUI != eUI.None)
            {
                LoadDataMove();
            }
        }
        else if (state == NetWork_LoadQuest.NetQuestInfo.eQuestState.CompleteProgress)
        {
            // If the account's inventory check for the reward item fails, no request is sent.
            if (!Singleton<AccountInfo>.instance.CheckInventoryItem(RewardIndex))
                return;

            NetWork_QuestReward sendNetPacket = (NetWork_QuestReward)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_QUEST_REWARD, NetRewardQuest);
            sendNetPacket.Send(quest.Index, CurrentRewardLevel + 1);
        }
    }

    void NetRewardQuest(ErrorCode Code)
    {
        // Both reward-level errors reopen the quest popup. Other failures are ignored.
        if (Code == ErrorCode.ERROR_NOT_COMPLETE_QUEST_LEVEL)
        {
            Popup_Quest.instance.OpenPopup(null);
            return;
        }
        if (Code == ErrorCode.ERROR_INVALID_QUEST_REWARD_LEVEL)
        {
            Popup_Quest.instance.OpenPopup(null);
            return;
        }
        if (Code != ErrorCode.SUCCESS)
        {
            return;
        }

        // The local reward is recorded before the dictionary entry is replaced, because the call
        // reads the entry's current qualification and reward level.
        Singleton<AccountInfo>.instance.Quest.TakeQuestReward(quest.Index,
            Popup_Quest.instance.DicNetQuestInfos[quest.Index].qualification,
            Popup_Quest.instance.DicNetQuestInfos[quest.Index].quest_reward);
      
        NetWork_LoadQuest.NetQuestInfo net_info = new NetWork_LoadQuest.NetQuestInfo(
            quest,
            Popup_Quest.instance.DicNetQuestInfos[quest.Index].qualification,
            Popup_Quest.instance.DicNetQuestInfos[quest.Index].quest_reward + 1);

        // The new entry keeps the same qualification with the reward level raised by one, so the
        // next claim asks for the following level.
        Popup_Quest.instance.DicNetQuestInfos[quest.Index] = net_info;
        Popup_Quest.instance.UpdateQuestData();
    }

    void LoadDataMove()
    {
        switch (quest.MoveToUI)
        {
            case eUI.UI_GUILD:
                // A guild uid above 0 means membership. Guild data is refreshed before the guild
                // menu opens, and non-members get an error box and stay in the popup.
                if (Singleton<AccountInfo>.instance.guild.uid > 0)
                {
                    Singleton<AccountInfo>.instance.RefreshGuildData(true, NetLoadComplete);
                }
                else
                {
                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(
                      MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_not_guild_member), null, null, false);
                    return;
                }
                break;
            case eUI.UI_WORLD_MAP:
                // Big-boss entry quests stop with a message while the guild's big boss status is
                // Close.
                if(quest.Type == eQuestType.BIGBOSSMODE_ENTER && 
                    (BigbossStatusType)Singleton<AccountInfo>.instance.guild.BigBossInfo.Status == BigbossStatusType.Close)
                {
                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get("BigbossClosed"), null, null, false);
                    return;
                }
                    if(quest.Type == eQuestType.STORYMODE_ENTER || quest.Type == eQuestType.BIGBOSSMODE_ENTER)
                        {
                                   // Story and big-boss entry quests reset the world map's
                                   // auto-open value before the map is opened.
                                   UIWorldMap.iAutoOpen = 0;
                               }
		                       NetLoadComplete(ErrorCode.SUCCESS);

                break;
            case eUI.UI_HERO_SUMMON:
                // The spells book is loaded from the server first, and NetLoadComplete runs as the
                // packet's callback.
                NetWork_LoadSpellsBook sendNetPacket = (NetWork_LoadSpellsBook)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOADSPELLSBOOK, NetLoadComplete);
                sendNetPacket.Send();
                break;
            case eUI.UI_ARENA:
                // Arena navigation always starts on the my-league, normal-battle and top-ranking
                // tabs.
                UIArenaMng.eLastTab = UIArenaMng.eArenaTab.MyLeage;
                UIArena_Battle.eArenaBattleLastTab = UIArena_Battle.eArenaBattleTab.Normal;
                UIArena_Rank.eArenaRankLastTab = UIArena_Rank.eArenaRankTab.TopRanking;
                NetLoadComplete(ErrorCode.SUCCESS);
                break;
            case eUI.UI_STAR_DUNGEON:
                // The star dungeon opens with no week selected, on the Awaken tab.
                UIConstellationDungeon.iSelectWeek = -1;
                UIConstellationDungeon.eSelectTab = UIConstellationDungeon.eTabs.Awaken;
                NetLoadComplete(ErrorCode.SUCCESS);
                break;

            default:
                NetLoadComplete(ErrorCode.SUCCESS);
                break;
        }
    }

    void NetLoadComplete(ErrorCode Code)
    {
        // A failed load leaves the quest popup open.
        if (Code != ErrorCode.SUCCESS)
        {
            return;
        }

        Popup_Quest.instance.CloseWindow(false, true);
        MainLobbyController.mc.OpenMenu(quest.MoveToUI);
    }

    public static Object GetPrefab_UIQuest()
	{
		// Loads the row prefab from the UILobby asset bundle.
		return ResourceManager.LoadData<Object>(AssetBundleNames.UILobby, prefab_UIQuest, ResourceManager.StringKeys.ext);
	}
}
