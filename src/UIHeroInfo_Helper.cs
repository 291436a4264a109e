/*
 * A selectable helper-hero slot that can be filled from a bot entry, a guild member or a friend.
 * It shows the owner's name, a rental cost and a per-mode cooldown, and reports taps through
 * OnSelectedHelper. SUIHeroInfoHelpers wires the first Count children of a GameObject to one
 * shared callback. Each SetData clears the check mark, hides the slot on empty input and stores
 * the hero fields used by OnClick and Update. Holding the slot for over a second opens a hero
 * popup, either straight from the stored stats or after a network request.
 */
using System;

using UnityEngine;
using System.Collections;

public struct SUIHeroInfoHelpers
{
    public GameObject cachedGameObject;
    public UIHeroInfo_Helper[] HelperItems;
    /// <summary>
    /// Children are taken by index from 0 to Count-1, so the GameObject needs at least Count
    /// children, each carrying a UIHeroInfo_Helper. Every one of them gets the same callback.
    /// </summary>
    public SUIHeroInfoHelpers (GameObject go, int Count, UIHeroInfo_Helper.SelectCallback selectCallback)
    {
        this.cachedGameObject = go;

        Transform tr = go.transform;
        this.HelperItems = new UIHeroInfo_Helper[Count];
        for (int i = 0; i < Count; ++i)
        {
            this.HelperItems [i] = tr.GetChild (i).GetComponent<UIHeroInfo_Helper> ();
            this.HelperItems [i].OnSelectedHelper = selectCallback;
        }
    }
}

public class UIHeroInfo_Helper : MonoBehaviour
{
	public delegate void SelectCallback(long OwnerUID, int HeroIndex, int HeroGrade, int HeroLevel, int HeroDeathKnightLevel);

	/// <summary>
	/// Points to the tapped slot only while OnClick runs the callback, so the callback can read
	/// which slot fired. It is null at all other times.
	/// </summary>
	public static UIHeroInfo_Helper current = null;

	[HideInInspector]
	public SelectCallback OnSelectedHelper;

	[HideInInspector]
	public long OwnerUID = 0L;

	[HideInInspector]
	public int HeroIndex = 0;

	[HideInInspector]
	public int HeroGrade = 0;

	[HideInInspector]
	public int HeroLevel = 0;

    [HideInInspector]
	public int HeroDeathKnightLevel = 0;

	[HideInInspector]
	public long HeroSeq = 0L;

	[HideInInspector]
	public int dbIndex = 0;

	/// <summary>
	/// While true, OnClick and OnPress return at once.
	/// </summary>
	private bool IsBlock = false;

	/// <summary>
	/// Turns on the long-press popup. Each SetData overwrites it with its own argument.
	/// </summary>
	private bool bShowHeroInfoPopupWindow = false;

	public UIHeroInfo uiHeroInfo = null;

    // NPC일경우 유저명 표시
    public UILabel LbUserName = null;

    // 빠른슬롯의 경우 대여 비용
    public GameObject HelperCost = null;
    public UILabel LbCost = null;

    // 쿨타임
    public GameObject GoCoolTimeBg = null;
    public GameObject GoBigBoss = null;
    public UILabel LbCoolTime = null;
    /// <summary>
    /// Holds the running countdown so that the next SetData can stop it before starting another.
    /// </summary>
    private IEnumerator CorCoolTime = null;

	private static readonly string prefab_UIHeroInfo_Helper = "UIHeroInfo_Helper";

	#region Private Data
	protected GameObject mGo = null;
    /// <summary>
    /// Holds realtimeSinceStartup from the start of a press, or 0 when no long press is pending.
    /// Update polls it.
    /// </summary>
    private float fPressTime = 0.0f;

    // 1초 줄이기.
    private static readonly TimeSpan tsMinusSecond = new TimeSpan(0, 0, -1);
	#endregion

	#region Cachching
	[HideInInspector]
	public GameObject cachedGameObject 
	{
		get 
		{ 
			if(null == mGo) 
			{ 
				mGo = gameObject; 
			} 
			return mGo; 
		} 
	}
	#endregion

	/// <summary>
	/// A dummy_uid of 0 hides the slot. HeroSeq and dbIndex are not written here, so they keep
	/// values from earlier data, and the death-knight level is forced to 0.
	/// </summary>
	public void SetData (
		int num,
		long dummy_uid, 
		int hero_index, 
		int grade, 
		int level,
		bool InShowHeroInfoPopupWindow = false)
	{
		this.ClearCheckMark();

        if (0L == dummy_uid)
		{
			this.cachedGameObject.SetActive(false);
            return;
		}

		this.OwnerUID = dummy_uid;
		this.HeroIndex = hero_index;
		this.HeroGrade = grade;
		this.HeroLevel = level;
		this.HeroDeathKnightLevel = 0;

        this.bShowHeroInfoPopupWindow = InShowHeroInfoPopupWindow;

        this.uiHeroInfo.SetData(this.HeroIndex, this.HeroLevel, this.HeroDeathKnightLevel, this.HeroGrade, true);

        if (null != this.LbUserName)
        {
            // D3 pads to three digits, so num 7 shows as "BOT_007".
            this.LbUserName.text = string.Format("BOT_{0:D3}", num);
        }

        // 유저 정보가 아니므로 예약정보 없음
        if (null != this.HelperCost)
        {
            this.HelperCost.SetActive(false);
        }

        // The earlier countdown is stopped before its background is hidden; otherwise it could
        // show the background again on its next pass.
        if (null != CorCoolTime)
            StopCoroutine(CorCoolTime);
        GoCoolTimeBg.SetActive(false);
    }

	public void SetData (
        SGuildMember guildMember,
        bool InShowHeroInfoPopupWindow = false)
	{
		this.ClearCheckMark();

		if (null == guildMember)
		{
			this.cachedGameObject.SetActive(false);
            return;
		}

		this.OwnerUID = guildMember.uid;
        this.HeroIndex = guildMember.heroIndex;
        this.HeroGrade = guildMember.heroGrade;
        this.HeroLevel = guildMember.heroLevel;
        this.HeroDeathKnightLevel = guildMember.heroDeathKnightLevel;

        this.HeroSeq = guildMember.heroSeq;
        this.dbIndex = guildMember.DbIndex;

        this.bShowHeroInfoPopupWindow = InShowHeroInfoPopupWindow;

        this.uiHeroInfo.SetData(this.HeroIndex, this.HeroLevel, this.HeroDeathKnightLevel, this.HeroGrade, true);

        if (null != this.LbUserName)
        {
            this.LbUserName.text = guildMember.nickName;
        }

        // 보스전일때 예약 정보 및 쿨타임
        if (null != this.HelperCost)
        {
            // The cost shows only in BIGBOSS mode, and the cost text is written only when it
            // shows.
            this.HelperCost.SetActive(SceneController.Mode == eBattleMode.BIGBOSS);

            if (this.HelperCost.activeSelf == true)
            {
                this.LbCost.text = Utility.Game.GetMoneyFormatString(guildMember.heroRentalCost);
            }
        }
        if (null != CorCoolTime)
            StopCoroutine(CorCoolTime);
        // The assignment stores the new enumerator so that the next SetData can stop it. The
        // starting time is this member's cooldown for the current mode.
        StartCoroutine(CorCoolTime = CorCoolTimeFunc(guildMember.GetCoolTime(SceneController.Mode)));
    }

	public void SetData (
		FriendInfo friendMember,
		bool InShowHeroInfoPopupWindow = false)
	{
		this.ClearCheckMark();

		if (null == friendMember)
		{
			this.cachedGameObject.SetActive(false);
			return;
		}

		this.OwnerUID = friendMember.uid;
		this.HeroIndex = friendMember.heroIndex;
		this.HeroGrade = friendMember.heroGrade;
		this.HeroLevel = friendMember.heroLevel;
		this.HeroDeathKnightLevel = friendMember.heroDeathKnightLevel;

        this.HeroSeq = friendMember.heroSeq;
		this.dbIndex = friendMember.db_index;

		this.bShowHeroInfoPopupWindow = InShowHeroInfoPopupWindow;

        this.uiHeroInfo.SetData(this.HeroIndex, this.HeroLevel, this.HeroDeathKnightLevel, this.HeroGrade, true);

        if (null != this.LbUserName)
		{
			this.LbUserName.text = friendMember.nickName;
		}

        // 보스전일때 예약 정보 및 쿨타임
        if (null != this.HelperCost)
        {
            this.HelperCost.SetActive(SceneController.Mode == eBattleMode.BIGBOSS);

            if (this.HelperCost.activeSelf == true)
            {
                // For friends, the cost label shows heroDeckPoint.
                this.LbCost.text = Utility.Game.GetMoneyFormatString(friendMember.heroDeckPoint);
            }
        }
        if (null != CorCoolTime)
            StopCoroutine(CorCoolTime);
        StartCoroutine(CorCoolTime = CorCoolTimeFunc(friendMember.GetCoolTime(SceneController.Mode)));
	}

    /// <summary>
    /// Each pass ends the loop and hides the background once the time is zero or less. Otherwise
    /// the background is shown. STORY and EVENTMAP show the time and subtract one second per pass.
    /// The boss and raid modes show the big-boss mark, hide the time and stop after one pass, which
    /// leaves the background on. Other modes change nothing and keep looping.
    /// </summary>
    private IEnumerator CorCoolTimeFunc(TimeSpan RemainTime)
    {
        while(true)
        {
            if (RemainTime <= TimeSpan.Zero)
            {
                if (GoCoolTimeBg.activeSelf == true)
                {
                    GoCoolTimeBg.SetActive(false);
                }
                yield break;
            }

            if (GoCoolTimeBg.activeSelf == false)
            {
                GoCoolTimeBg.SetActive(true);
            }

            switch (SceneController.Mode)
            {
                case eBattleMode.STORY:
                case eBattleMode.EVENTMAP:
                    {
                        // TimeSpan.Hours leaves out whole days, so 1 day and 2 hours shows as 2
                        // hours. A value of 90 s shows 0:1:30, and the next pass shows 89 s.
                        LbCoolTime.text = Utility.Game.GetTimeFormat(RemainTime.Hours, RemainTime.Minutes, RemainTime.Seconds);
                        RemainTime = RemainTime.Add(tsMinusSecond);
                        if (GoBigBoss.activeSelf == true)
                        {
                            GoBigBoss.SetActive(false);
                        }

                        if (LbCoolTime.cachedGameObject.activeSelf == false)
                        {
                            LbCoolTime.cachedGameObject.SetActive(true);
                        }
                    }
                    break;
                case eBattleMode.BIGBOSS:
                case eBattleMode.GUILDRAID:
                case eBattleMode.GUILDRAID_PRACTICE:
                    {
                        if (GoBigBoss.activeSelf == false)
                        {
                            GoBigBoss.SetActive(true);
                        }
                        if (LbCoolTime.cachedGameObject.activeSelf == true)
                        {
                            LbCoolTime.cachedGameObject.SetActive(false);
                        }
                        yield break;
                    }
            }
            // Because each pass subtracts exactly one second, the shown time stays correct only if
            // this wait also lasts one second.
            yield return Utility.Game.WaitSeconds_1;
        }
    }

    public void SetBlock(bool bBlock)
	{
		this.IsBlock = bBlock;

		this.uiHeroInfo.SetBlock(bBlock);
	}

	public void SetCheckMark(GameObject go)
	{
		this.uiHeroInfo.SetCheckMark(go);
	}

	public void ClearCheckMark()
	{
		this.uiHeroInfo.ClearCheckMark();
	}

	/// <summary>
	/// The static current is set just before the callback and cleared just after it.
	/// </summary>
	private void OnClick()
	{
		if (true == this.IsBlock)
		{
			return;
		}

		Singleton<SoundManager>.instance.Active(null, UIPlaySound.normalTouch, eSoundType.SoundsUI);

		UIHeroInfo_Helper.current = this;

		if (null != this.OnSelectedHelper)
		{
			this.OnSelectedHelper(
				this.OwnerUID,
				this.HeroIndex,
				this.HeroGrade,
				this.HeroLevel,
				this.HeroDeathKnightLevel);
		}

		UIHeroInfo_Helper.current = null;
	}

	/// <summary>
	/// Timing starts only when the popup is turned on and no tutorial is running. Releasing cancels
	/// it.
	/// </summary>
	private void OnPress(bool isPress)
	{
		if (true == this.IsBlock)
		{
			return;
		}

		if (true == isPress)
		{
			if (true == this.bShowHeroInfoPopupWindow && false == TutorialManager.isTutorial)
			{
				this.fPressTime = Time.realtimeSinceStartup;
			}	
		}
		else
		{
			this.fPressTime = 0.0f;
		}
	}

	/// <summary>
	/// A drag longer than 7 units cancels a pending long press, so dragging across the slot opens
	/// no popup.
	/// </summary>
	private void OnDrag(Vector2 delta)
	{
		if (7f < delta.magnitude)
		{
			this.fPressTime = 0.0f;
		}
	}

	void Update()
	{
		// A press at 10.0 s fires here once realtimeSinceStartup passes 11.0 s. Resetting to 0
		// makes it fire once per press.
		if (0f < fPressTime && 1f < Time.realtimeSinceStartup - fPressTime)
		{
			fPressTime = 0f;

			// A negative owner uid opens the popup from the stored stats without a request.
			// Otherwise the owner's hero is requested, and NetCallback_HeroInfo opens the detail
			// popup.
			if(this.OwnerUID < 0L)
			{
				Singleton_AssetUI<Popup_HeroInfo>.instance.OpenPopup(this.HeroIndex, this.HeroLevel, this.HeroDeathKnightLevel, this.HeroGrade, null, null);
			}
			else
			{
				Network_Load_User_Hero_Info networkPacket = (Network_Load_User_Hero_Info)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_LOAD_USER_HERO_INFO, NetCallback_HeroInfo);
				networkPacket.Send(this.OwnerUID, this.dbIndex, this.HeroSeq);
			}
		}
	}

	/// <summary>
	/// On an error nothing opens. On success, the hero cached under HeroSeq is used, and the popup
	/// opens only if that hero is found.
	/// </summary>
	private void NetCallback_HeroInfo(ErrorCode Code)
	{
		if (ErrorCode.None != Code)
		{
			return;
		}

		HeroInfo Hero = NetDataManager.FindCacheHeroInfo(this.HeroSeq);
		if (null != Hero)
		{
            Singleton_AssetUI<Popup_HeroInfo_Detail>.instance.OpenPopup(this.HeroIndex, this.HeroLevel, this.HeroDeathKnightLevel, this.HeroGrade, Hero, -1, null);
		}
	}

	#region Object Grab
	/// <summary>
	/// Loads the slot prefab by name from the UIWorldMap asset bundle.
	/// </summary>
	public static UnityEngine.Object GetPrefab_UIHeroInfo_Helper()
	{
		return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UIWorldMap, prefab_UIHeroInfo_Helper, ResourceManager.StringKeys.ext);
	}
	#endregion
}
