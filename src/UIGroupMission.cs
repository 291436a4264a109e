/*
 * Shows one mission group as a row. Set stores the group, then fills the title and description and
 * shows progress as rewarded missions over total missions. It also shows the reward icon and
 * derives a State from the group. That state picks the localized status text and the take-button
 * look, and it gates OnClickTake. OnClickTake sends a reward request only in CompleteProgress and
 * only when the inventory check passes. A successful reply invokes onReward. The row does not
 * change its own state after a reward, so showing the new state needs another Set call.
 */
using UnityEngine;

public class UIGroupMission : MonoBehaviour
{
    [SerializeField] private UILabel LbTitle;
    [SerializeField] private UILabel LbDesc;
    [SerializeField] private SimpleSlider progress;
    [SerializeField] private RewardIcon rewardIcon;
    [SerializeField] private UILabel LbState;
    [SerializeField] private UILabel LbQualify;
    [SerializeField] private GameObject Complete;
    [SerializeField] private UIButton BtTake;
    [SerializeField] private UILabel LbTakeLabel;

    public UILabel lbTitle;
    private ResMission _resMission;
    private MissionInfo.MissionGroup _group;
    public int dataIndex;
    public System.Action<int, int> onReward;

    private State _state;

    public void Set(MissionInfo.MissionGroup group)
    {
        this._group = group;
        LbTitle.text = this._group.resMissionGroup.group_name;
        LbDesc.text = this._group.resMissionGroup.group_reward_description;
        // Progress is the share of missions already rewarded, so 3 of 5 gives a slider value of
        // 0.6 and the label count 3/5.
        int progressCount = this._group.GetRewardedMissionCount();
        int totalCount = this._group.GetTotalMissionCount();
        this.progress.SetSliderValue((float)progressCount / (float)totalCount);
        this.LbQualify.text = Utility.Game.GetCountFormat(progressCount, totalCount, false);
        // Message-type rewards show only the reward sprite with an empty name. Other types load
        // the icon from the reward index.
        if (group.resMissionGroup.group_reward_type == eMissionGroupRewardType.MESSAGE)
        {
            this.rewardIcon.ShowOnlyRewardSprite(string.Empty);
        }
        else
        {
            this.rewardIcon.SetData(this._group.resMissionGroup.group_reward_index, false);

        }
        _SetState(_GetState());
    }

    private void _SetState(State state)
    {
        this.Complete.SetActive(this._group.IsRewarded());
        // The status text key is the enum member name itself, such as "CompleteProgress".
        this.LbState.text = Localization.Get(state.ToString());

        // Only CompleteProgress gets the active gradient and the brown button. InProgress and
        // Complete share the inactive gray look.
        switch (state)
        {
            case State.CompleteProgress:
                this.LbTakeLabel.gradientTop = Color.white;
                this.LbTakeLabel.gradientBottom = Popup_Mission.ActiveGradientBottomColor;
                this.BtTake.normalSprite = "ui_button_03_brown";
                break;

            default:
                this.LbTakeLabel.gradientTop = Popup_Mission.InactiveGradientTopColor;
                this.LbTakeLabel.gradientBottom = Popup_Mission.InactiveGradientBottomColor;
                this.BtTake.normalSprite = "ui_button_03_gray";
                break;
        }

        // OnClickTake reads _state to decide whether a request may be sent.
        _state = state;
    }

    public enum State
    {
        InProgress,
        CompleteProgress,
        Complete,
    }

    /// <summary>
    /// The rewarded check runs first, so a rewarded group reports Complete even if CanRequestReward
    /// would also be true.
    /// </summary>
    private State _GetState()
    {
        if (_group.IsRewarded())
        {
            return State.Complete;
        }
        else if (_group.CanRequestReward())
        {
            return State.CompleteProgress;
        }
        else
        {
            return State.InProgress;
        }
    }

    public void OnClickTake()
    {
        if (_state != State.CompleteProgress)
            return;

        // Nothing is sent when the inventory check for the reward index fails.
        if (!Singleton<AccountInfo>.instance.CheckInventoryItem(_group.resMissionGroup.group_reward_index))
            return;

        // Registers _OnReceiveReward as the handler for this request's response.
        NetWork_MissionReward req = (NetWork_MissionReward)Singleton<NetWorkObject>.instance.GetPacket(
            PacketCode.COMM_PROTOCOL_MISSION_REWARD, _OnReceiveReward);
        req.Send(_group.index,0);
    }

    /// <summary>
    /// Error responses end here with no callback. On success, onReward receives the group index and
    /// 0, the same pair the request sent.
    /// </summary>
    private void _OnReceiveReward(ErrorCode code)
    {
        if (code != ErrorCode.None)
            return;

        if ((onReward != null))
        {
            onReward(_group.index,0);
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
