/*
 * Base for the party-setup screen. It owns the bottom hero list and the ally slots, and keeps the
 * leader in step with PartyManager's current party. Awake builds the hero list wired to the select
 * and party-change handlers. OpenUI sets the party type for the scene mode, resets the slots and
 * list, validates the leader, then sets the background and shows itself. Selecting a hero adds it
 * to a slot, and the first leader-capable hero becomes leader. Removals and party switches
 * recompute the leader and the change-leader button. AllySlots is public and must be assigned
 * before OpenUI, because ResetPartyState uses it.
 */
using UnityEngine;

abstract class UIPartyMng_Base : MonoBehaviour, IManagerUI
{
    protected GameObject mGo = null;

    // 새로 배치된 영웅정보
    [HideInInspector]
    public UIHeroListMng_Base HeroListBottom = null;

    // 캐릭터
    [HideInInspector]
    public UIAllySlots_Base AllySlots = null;

    [SerializeField]
    private Transform AnchorBottom = null;

    // 온라인일때만 활성화
    [SerializeField]
    protected Transform AnchorMySlot = null;

    [SerializeField]
    private GameObject LeaderInfo = null;

    [SerializeField]
    private UILabel LeaderName = null;

    [SerializeField]
    private UILabel LeaderSkillDesc = null;

    [SerializeField]
    private GameObject LeaderLock = null;

    [SerializeField]
    private GameObject BtChangeLeader = null;

    /// <summary>
    /// 0 means no leader. SetLeaderHero writes it and the party's stored leader together.
    /// </summary>
    protected long LeaderHeroUID = 0L;
    
    protected virtual void Awake()
    {
        // The list is created under AnchorBottom and given the three handlers it calls back on
        // selection and on party change.
        this.HeroListBottom = UIHeroListMng_Base.CreateComponent(this.AnchorBottom);
        this.HeroListBottom.InitUI(UIHeroListMng_Base.eUIType.PartyMng, this.OnSelectedHero, this.OnSelectedFriendHero, this.OnChangeParty);
    }

    public virtual void OpenUI()
    {
        ResetPartyState();

        Singleton_AssetUI<ModelViewController>.instance.SetBG(ModelViewController.eBGKind.PartyMng);
        this.cachedGameObject.SetActive(true);
        Singleton<SoundManager>.instance.Active(null, SoundKeys.sound_combat_vs, eSoundType.SoundsUI);
    }

    protected virtual void ResetPartyState()
    {
        // The party type must switch first so that the slots, the list and the leader check read
        // the party for this mode.
        Singleton<AccountInfo>.instance.PartyManager.ChangePartyType(SceneController.Mode);

        this.AllySlots.SetMode(SceneController.Mode);
        this.HeroListBottom.OpenUI();
        CheckValidLeader();
    }

    public virtual void CloseUI(bool bDontDestroy)
    {
        Singleton_AssetUI<ModelViewController>.instance.CloseModelView();
        Singleton_AssetUI < ModelViewController>.instance.CloseBackground();

        // Friend and enemy party data are cleared so that the next screen starts without them.
        Singleton<AccountInfo>.instance.PartyManager.PartyFriendClear();
        Singleton<AccountInfo>.instance.EnemyParty.Clear();

        this.cachedGameObject.SetActive(false);
    }

    protected virtual void ChangedHeroSlot()
    {
        this.HeroListBottom.UpdatePartySelected();
        this.HeroListBottom.UpdatePartyDisabled();
    }

    protected virtual void OnSelectedHero(HeroInfo hInfo)
    {
        // Tapping a hero already in the party goes to AllySlots with the user's own seq and zeros
        // instead of adding the hero again.
        if(this.HeroListBottom.IsSelectedHero(hInfo.uid))
        {
            this.AllySlots.OnSelectedHero(hInfo, Singleton<NetWorkObject>.instance.m_UserSeq, 0, 0, 0, 0);
            return;
        }

        // A result of 0 or more means the hero was placed. A negative result leaves everything
        // unchanged.
        int iAdded = this.AllySlots.AddPartySlot(hInfo.uid);
        if(0 <= iAdded)
        {
            ResCreature res = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);
            // A hero with a leader skill becomes leader only when no leader is set, but the leader
            // count is refreshed either way.
            if(0 < res.LeaderSkill)
            {
                if(0 == this.LeaderHeroUID)
                {
                    this.SetLeaderHero(hInfo.uid);
                }
                this.UpdateLeaderCount();
            }

            ChangedHeroSlot();
        }
    }

    /// <summary>
    /// These strings match the method names SetLeaderHero, RemovedHeroFromSlot and
    /// RemovedFriendSlot. Renaming a method without its string breaks the pairing.
    /// </summary>
    public static readonly string FuncSetLeaderHero = "SetLeaderHero";
    public static readonly string FuncRemovedHeroFromSlot = "RemovedHeroFromSlot";
    public static readonly string FuncRemovedFriendSlot = "RemovedFriendSlot";

    /// <summary>
    /// When the removed hero was the leader, a new leader is chosen before the count and list
    /// refresh.
    /// </summary>
    private void RemovedHeroFromSlot(long SelectHeroUID)
    {
        if(this.LeaderHeroUID == SelectHeroUID)
        {
            UpdateNewLeader();
        }
        UpdateLeaderCount();

        this.ChangedHeroSlot();
    }

    /// <summary>
    /// Picks the first slot, in slot order, whose uid is above 0 and that CanLeaderSelect accepts.
    /// For slots [0, 5, 9] where only 9 qualifies, 9 becomes leader. With no match, 0 clears the
    /// leader.
    /// </summary>
    protected void UpdateNewLeader()
    {
        long uid = 0L;
        for(int iSlotIndex = 0; iSlotIndex < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); ++iSlotIndex)
        {
            long heroUID = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(iSlotIndex);
            if(0L < heroUID &&
               Singleton<AccountInfo>.instance.PartyManager.party.CanLeaderSelect(heroUID))
            {
                uid = heroUID;
                break;
            }
        }
        SetLeaderHero(uid);
    }

    protected virtual void OnSelectedFriendHero(long OwnerUID,
                                                int HeroIndex,
                                                int HeroGrade,
                                                int HeroLevel,
                                                int HeroDeathKnightLevel)
    {/* 자식에서 할당 */}

    public virtual void RemovedFriendSlot()
    {/* 자식에서 할당 */}

    /// <summary>
    /// The party's stored leader is kept only if it sits in a slot of the current party and the
    /// account still owns it. Otherwise it becomes 0. SetLeaderHero then applies the result to the
    /// party and the display.
    /// </summary>
    protected void CheckValidLeader()
    {
        bool bChange = false;
        this.LeaderHeroUID = Singleton<AccountInfo>.instance.PartyManager.party.GetLeaderHeroUID();
        if(0 < this.LeaderHeroUID)
        {
            for(int iSlot = 0; iSlot < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); ++iSlot)
            {
                long synargys = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(iSlot);

                if(synargys == this.LeaderHeroUID &&
                   true == Singleton<AccountInfo>.instance.Heroes.ContainsKey(this.LeaderHeroUID))
                {
                    bChange = true;
                }
            }
        }
        if(false == bChange)
        {
            this.LeaderHeroUID = 0L;
        }
        this.SetLeaderHero(this.LeaderHeroUID);

        this.UpdateLeaderCount();
    }

    public void SetLeaderHero(long uid)
    {
        this.LeaderHeroUID = uid;
        Singleton<AccountInfo>.instance.PartyManager.party.SetLeaderHero(this.LeaderHeroUID);

        if(0L < this.LeaderHeroUID)
        {
            // The indexer needs the uid to be present in the account's Heroes.
            HeroInfo hInfo = Singleton<AccountInfo>.instance.Heroes[this.LeaderHeroUID];
            Singleton_AssetUI<ModelViewController>.instance.AttachModel_PartyMng(hInfo.heroIndex);

            this.LeaderInfo.SetActive(true);
            this.LeaderName.cachedGameObject.SetActive(true);
            this.LeaderSkillDesc.cachedGameObject.SetActive(true);

            ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);
            // A death-knight level above 0 uses the formatted name instead of the plain creature
            // name.
            if(0 < hInfo.DeathKnightLevel)
            {
                this.LeaderName.text = Utility.Game.GetDeathKnightNameFormatString(resCreature, hInfo.DeathKnightLevel);
            }
            else
            {
                this.LeaderName.text = resCreature.Name;
            }

            ResSkill resSkill = null;
            // A positive leader skill is resolved to its death-knight variant index. Otherwise the
            // raw index is passed through as is.
            if(0 < resCreature.LeaderSkill)
            {
                int iIndex = UnitStat.GetUnitDeathKnightSkillIndex(resCreature, resCreature.LeaderSkill, hInfo.DeathKnightLevel);
                resSkill = Singleton<ResourceManager>.instance.GetResSkill(iIndex);
            }
            else
            {
                resSkill = Singleton<ResourceManager>.instance.GetResSkill(resCreature.LeaderSkill);
            }
            int skillLevel = hInfo.GetSkillLevel(resCreature.LeaderSkill);

            // A skill level of 0 or below shows the lock with an empty description. The
            // description is only built when the skill is unlocked.
            this.LeaderLock.SetActive(skillLevel <= 0);
            this.LeaderSkillDesc.text = LeaderLock.activeSelf ? string.Empty : resSkill.GetSkillDesc(hInfo.GetSkillLevel(resCreature.LeaderSkill));
        }
        else
        {
            Singleton_AssetUI<ModelViewController>.instance.CloseModelView();

            this.LeaderInfo.SetActive(false);
            this.LeaderName.cachedGameObject.SetActive(false);
            this.LeaderSkillDesc.cachedGameObject.SetActive(false);
        }
    }

    protected void UpdateLeaderCount()
    {
        int iCount = 0;
        for(int iSlotIndex = 0; iSlotIndex < Singleton<AccountInfo>.instance.PartyManager.party.GetSlotCount(); ++iSlotIndex)
        {
            long heroUID = Singleton<AccountInfo>.instance.PartyManager.party.GetPartySlotUID(iSlotIndex);
            if (heroUID > 0L && Singleton<AccountInfo>.instance.PartyManager.party.CanLeaderSelect(heroUID))
            {
                ++iCount;
            }
        }
        // The change-leader button appears only with at least two leader-capable heroes, so a
        // single one keeps it hidden.
        this.BtChangeLeader.SetActive(1 < iCount);
    }

    public void OnClick_ChangeLeader()
    {
        this.AllySlots.SetActiveLeaderChange();
    }

   /// <summary>
   /// The party number must change first so that CheckValidLeader and SetMode read the newly chosen
   /// party. Leader-change mode is then turned off, check marks are cleared and the list is
   /// refreshed.
   /// </summary>
   protected virtual void OnChangeParty(int iPartyNumber)
   {
        Singleton<AccountInfo>.instance.PartyManager.SetCurPartyNumber(iPartyNumber);
        this.CheckValidLeader();

        this.AllySlots.SetMode(SceneController.Mode);
        this.AllySlots.DisableLeaderChange();
       this.HeroListBottom.ClearCheckMark();
        this.ChangedHeroSlot();
   }

    #region Casching
    [HideInInspector]
    public GameObject cachedGameObject
    {
        get
        {
            if(null == this.mGo)
            {
                this.mGo = this.gameObject;
            }
            return this.mGo;
        }
    }
    #endregion

}
