/*
 * Battle button for summoning a friend unit. It shows the friend's icon and a cooldown countdown,
 * and turns grey when it can't be used. SetData binds the friend, and UpdateData copies the
 * friend's summon count and cooldown end time. CanSummon checks battle state, cooldown and
 * remaining count using those cached values. Update greys the button outside BattleBegin, updates
 * the countdown each second and, when auto summon is on, tries a summon on a timer.
 */
using UnityEngine;

public class UIBattleCallFriend : MonoBehaviour
{
    public static readonly string prefab_UIBattleCallFriend = "UIBattleCallFriend";

    protected GameObject mGo;
    private Unit_Friend friend;

    public UISprite SpBG;
    public UISprite SpIcon;
    public UILabel LbTimer;

    private int DisplayRemainTimer;
    /// <summary>
    /// Time.time at which the cooldown ends, copied from the friend.
    /// </summary>
    private float cachedSummonTimer;
    /// <summary>
    /// -1 means no summon limit. Once the value is -1 it is never refreshed from the friend again.
    /// </summary>
    private int cachedRemainCount;
    private bool bDisabled;
    private bool bTimerActive;
    private bool isAutoSummon;                // 자동 소환

    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if (mGo == null)
            {
                mGo = gameObject;
            }
            return mGo;
        }
    }

    public void SetData(Unit_Friend InFriend)
    {
        friend = InFriend;

        SpIcon.spriteName = friend.res_Creature.IconName;
        SpBG.spriteName = Utility.Game.GetHeroSlotOfSprite(friend.res_Creature.Constellation);

        UpdateData();
    }
    
    public void UpdateData()
    {
        if (friend == null)
            return;

        // 보스에서는 소환 횟수가 없다.
        if (cachedRemainCount != -1)
            cachedRemainCount = friend.SummonCount;

        // The button turns grey when a limited count has reached zero or below.
        bool IsDisable = (cachedRemainCount != -1 && !(cachedRemainCount > 0));
        SpBG.color = IsDisable ? Color.gray : Color.white;
        SpIcon.color = IsDisable ? Color.gray : Color.white;

        cachedSummonTimer = friend.canSummonTime;
        // The countdown truncates: with 4.7 s left it shows 4, and with under 1 s left the label
        // is already empty.
        DisplayRemainTimer = (int)(cachedSummonTimer - Time.time);
        if (DisplayRemainTimer > 0)
        {
            LbTimer.text = DisplayRemainTimer.ToString();
        }
        else
        {
            LbTimer.text = string.Empty;
        }
    }

    void OnClick()
    {
        if (!CanSummon())
            return;

        DoSummon();
    }

    public bool CanSummon()
    {
        if (GameController.gc.battleState != GameController.BattleState.BattleBegin || friend == null || bDisabled)
            return false;

        // 쿨다운중..
        if (cachedSummonTimer - Time.time > 0)
            return false;

        // 소환 횟수 없음
        if (cachedRemainCount != -1 && cachedRemainCount <= 0)
            return false;

        return true;
    }

    public void DoSummon()
    {
        // The target is the selected unit, or else the first living unit in MyUnit. If neither
        // exists, null is passed on.
        Unit CurrentMyUnit = PlayerController.SelectedUnit;
        if (CurrentMyUnit == null && GameController.gc.MyUnit != null)
        {
            for (int i = 0; i < GameController.gc.MyUnit.Count; ++i)
            {
                if (GameController.gc.MyUnit[i].isDied)
                    continue;

                CurrentMyUnit = GameController.gc.MyUnit[i];
                break;
            }
        }

        // The UI refreshes only when FriendCall reports success.
        if (friend.FriendCall(CurrentMyUnit))
        {
            // 소환시 UI갱신
            UpdateData();
        }
    }

    public void SetAutoSummon(bool isAuto)
    {
        isAutoSummon = isAuto;
        AutoSummonTimer = Time.time;
    }

    private float AutoSummonTimer;
    void Update()
    {
        // 싸우는중..에 대한 문제.
        if (!bDisabled && GameController.gc.battleState != GameController.BattleState.BattleBegin)
        {
            // Colours change only when the battle state changes, not on every frame.
            bDisabled = true;
            SpBG.color = Color.gray;
            SpIcon.color = Color.gray;
        }
        else if (bDisabled && GameController.gc.battleState == GameController.BattleState.BattleBegin)
        {
            bDisabled = false;
            SpBG.color = Color.white;
            SpIcon.color = Color.white;
        }

        // 소환대 타이머 관리..
        if (cachedSummonTimer - Time.time > 0)
        {
            int remainTime = (int)(cachedSummonTimer - Time.time);
            // The label text is rewritten only when the whole-second value changes.
            if (DisplayRemainTimer != remainTime)
            {
                DisplayRemainTimer = remainTime;
                LbTimer.text = DisplayRemainTimer.ToString();
            }
        }
        else
        {
            LbTimer.text = string.Empty;
        }

        // 자동 소환
        if (isAutoSummon && AutoSummonTimer < Time.time)
        {
            // A failed check retries after 1 second. After a summon attempt, the next try waits 90
            // seconds.
            if (!CanSummon())
                AutoSummonTimer = Time.time + 1f;
            else
            {
                DoSummon();

                // 한번 소환시 AutoSummonTimer 정보는 갱신되므로
                AutoSummonTimer = Time.time + 90f;               
            }
        }
    }

    public static UnityEngine.Object GetPrefab_UIBattleCallFriend()
    {
        // Loads the button prefab from the battle UI bundle, using the name held in
        // prefab_UIBattleCallFriend.
        return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UIBattle, prefab_UIBattleCallFriend, ResourceManager.StringKeys.ext);
    }
}
