/*
 * Shows one mission row of a mission group: title, description, reward icon, progress bar and an
 * action button. Set stores the group and mission and derives a display State from lock, rewarded
 * and rewardable checks. _SetState draws the progress and the button's look for that state and
 * keeps the state. OnClickTake reads the kept state. It either moves to the mission's target UI
 * through LoadDataMove and _OnMoveToUI, or sends a reward request whose success is reported
 * through onReward.
 */
using UnityEngine;
using System;
using Debug = Log.Debug;

public class UIMission : MonoBehaviour
{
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
    UILabel LbQualify;

    [SerializeField]
    GameObject Complete;
    [SerializeField]
    UISprite SpComplete;

    [SerializeField]
    UIButton BtTake;
    [SerializeField]
    UILabel LbTakeLabel;

    public UILabel lbTitle;

    MissionInfo.Mission _mission;
    MissionInfo.MissionGroup _group;

    /// <summary>
    /// Invoked with the group index and the mission index after the server accepts a reward claim.
    /// </summary>
    public Action<int, int> onReward;



    /// <summary>
    /// Waiting marks a locked mission, CompleteProgress a rewardable but unclaimed one, and
    /// Complete an already rewarded one.
    /// </summary>
    public enum State
    {
        InProgress,
        CompleteProgress,
        Complete,
        Waiting,
    }

    State _state;

    public void Set(MissionInfo.MissionGroup group, MissionInfo.Mission mission)
    {
        _group = group;
        _mission = mission;


        LbTitle.text = _mission.resMission.mission_name;
        LbDesc.text = _mission.resMission.mission_description;

        // 복합 보상은 일단 숨김 처리
        if (_mission.resMission.reward_type == eMissionRewardType.MESSAGE)
            rewardIcon.ShowOnlyRewardSprite(string.Empty);
        else
            rewardIcon.SetData(mission.resMission.reward_index);

        // The state is recomputed on every Set, so calling Set again refreshes the row after a
        // reward.
        _SetState(_GetState());
    }

    State _GetState()
    {
        // The lock is checked first, so a locked mission shows Waiting even if it is rewarded or
        // rewardable.
        if (_group.IsMissionLocked(_mission))
            return State.Waiting;

        if (_mission.IsRewarded())
        {
            return State.Complete;
        }
        else if (_mission.IsRewardable())
        {
            return State.CompleteProgress;
        }
        else
        {
            return State.InProgress;
        }
    }


    void _SetState(State state)
    {
        
        int total = _mission.resMission.mission_value;
        int progress = _mission.progress;
        switch (_mission.resMission.mission_type)
        {
            case eQuestType.ARENA_LEAGUEGRADE:
            case eQuestType.GUILDRAID_GRADE:
            case eQuestType.ENCHANT_ITEMGRADE:
            case eQuestType.COMBINE_ITEMGRADE:
            case eQuestType.BUY_SHOP:
            case eQuestType.CLEAR_STAGE_INDEX:
                // These types show only whether the goal is met: integer division reduces progress
                // to a count of whole goals. For example, 3 against a goal of 5 gives 0 of 1, and
                // 5 gives 1 of 1.
                progress = progress / total;
                total = 1;
                break;
        }

        this.progress.SetSliderValue((float)progress / (float)total);
        LbQualify.text = Utility.Game.GetCountFormat(progress, total, false);

        // The completion sprite is hidden only for a locked mission.
        SpComplete.enabled = (state != State.Waiting);

        Complete.SetActive((state == State.Complete || state == State.Waiting ));

        // The button is hidden once the reward is taken, so its label and colours below are set
        // only while it shows.
        BtTake.cachedGameObject.SetActive(state != State.Complete);

        if (BtTake.cachedGameObject.activeSelf == true)
        {
            // State names double as localization keys.
            LbState.text = Localization.Get(state.ToString());

            bool bEnabled = false;
            switch (state)
            {
                case State.InProgress:

                    // An in-progress mission's button is live only when there is a target UI to
                    // move to; otherwise it reads take reward but stays grey.
                    if (_mission.resMission.move_to_ui != eUI.UI_UNKOWN)
                    {
                        LbTakeLabel.text = Localization.Get(LocKeys.MoveTo);
                        bEnabled = true;
                    }
                    else
                        LbTakeLabel.text = Localization.Get(LocKeys.TakeReward);

                    break;

                case State.CompleteProgress:

                    LbTakeLabel.text = Localization.Get(LocKeys.TakeReward);
                    bEnabled = true;
                    break;

                case State.Waiting:

                    LbTakeLabel.text = Localization.Get(LocKeys.Waiting);
                    break;
            }

            // The live look uses white-to-active gradient text on the brown button; any other
            // state gets the inactive gradient on the grey button.
            if (bEnabled)
            {
                LbTakeLabel.gradientTop = Color.white;
                LbTakeLabel.gradientBottom = Popup_Mission.ActiveGradientBottomColor;
                BtTake.normalSprite = "ui_button_03_brown";
            }
            else
            {
                LbTakeLabel.gradientTop = Popup_Mission.InactiveGradientTopColor;
                LbTakeLabel.gradientBottom = Popup_Mission.InactiveGradientBottomColor;
                BtTake.normalSprite = "ui_button_03_gray";
            }
        }

        _state = state;
    }

    public void OnClickTake()
    {
        // Clicks on a grey button do nothing: only an in-progress mission with a target UI, or a
        // rewardable one, acts.
        if (_state == State.InProgress && _mission.resMission.move_to_ui != eUI.UI_UNKOWN)
        {
            LoadDataMove();
        }
        else if (_state == State.CompleteProgress)
        {
            // The server result arrives in _OnReceiveReward.
            NetWork_MissionReward packet = (NetWork_MissionReward)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_MISSION_REWARD, _OnReceiveReward);
            packet.Send(_group.index, _mission.index);
        }
    }

    void LoadDataMove()
    {
        switch (_mission.resMission.move_to_ui)
        {
            case eUI.UI_GUILD:
                // A guild target needs membership, meaning a uid above 0. Guild data is refreshed
                // first, and the move happens in its callback.
                if (Singleton<AccountInfo>.instance.guild.uid > 0)
                    Singleton<AccountInfo>.instance.RefreshGuildData(true, _OnMoveToUI);
                else
                {
                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_not_guild_member));
                    return;
                }
                break;
            case eUI.UI_WORLD_MAP:
                // Big boss entry missions are refused while the guild's big boss state is
                // inactive.
                if(_mission.resMission.mission_type == eQuestType.BIGBOSSMODE_ENTER &&
                    Singleton<AccountInfo>.instance.guild.BigBossInfo.Status == Databox.LockState.inactive)
                {
                    Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Localization.Get("BigbossClosed"));
                    return;
                }

                if(_mission.resMission.mission_type == eQuestType.STORYMODE_ENTER
                    || _mission.resMission.mission_type == eQuestType.BIGBOSSMODE_ENTER )
                {
                    UIWorldMap.iAutoOpen = 0;
                }
                _OnMoveToUI(ErrorCode.SUCCESS);
                break;
            case eUI.UI_HERO_SUMMON:
                // The spell book is loaded from the server before the summon UI opens, and the
                // move runs in the packet callback.
                NetWork_LoadSpellsBook packet01 = (NetWork_LoadSpellsBook)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOADSPELLSBOOK, _OnMoveToUI);
                packet01.Send();
                break;

            case eUI.UI_ARENA:
                // Arena and star dungeon targets preset static tab selections, so the opened UI
                // starts on those tabs.
                UIArenaMng.eLastTab = UIArenaMng.eArenaTab.MyLeage;
                UIArena_Battle.eArenaBattleLastTab = UIArena_Battle.eArenaBattleTab.Normal;
                UIArena_Rank.eArenaRankLastTab = UIArena_Rank.eArenaRankTab.TopRanking;
                _OnMoveToUI(ErrorCode.SUCCESS);
                break;

            case eUI.UI_STAR_DUNGEON:
                UIConstellationDungeon.iSelectWeek = -1;
                UIConstellationDungeon.eSelectTab = UIConstellationDungeon.eTabs.Awaken;
                _OnMoveToUI(ErrorCode.SUCCESS);
                break;
            default:
                _OnMoveToUI(ErrorCode.SUCCESS);
                break;
        }
    }

    void _OnMoveToUI(ErrorCode Code)
    {
        // A failed load or refresh leaves the mission popup open.
        if (Code != ErrorCode.SUCCESS)
            return;

        // The mission popup is closed before the target menu opens.
        Popup_Mission.instance.CloseWindow(false, true, false);

        MainLobbyController.mc.OpenMenu(_mission.resMission.move_to_ui, null, false);
    }

    void _OnReceiveReward(ErrorCode code)
    {
        // A failed reward request leaves the row unchanged and does not notify onReward.
        if (code != ErrorCode.SUCCESS)
            return;

        if (onReward != null)
            onReward(_group.index, _mission.index);
    }

	void Start () 
    {
	
	}
	
	void Update () 
    {
	
	}
}
