/*
 * Holds the state of a hero evolution screen as a singleton: a list of target heroes, each with
 * the material heroes assigned to it, plus running totals of exp potions and gold. AddTargetHero
 * fixes the grade that every later target must share and sets the material quota to grade times
 * target count. AddMaterialHero and AutoAddMaterialHero assign materials, record each one's target
 * index in DicMaterialHero and rebuild the flat ListMaterialHero from the per-target linked lists.
 * RunEvolution sends one evolution packet for the current target, and NetEvolutionCallback
 * advances to the next one, raising OnEvolutionProcess, or OnEvolutionComplete after the last
 * target or on an error.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lab_ResearchHeroCtrl : SingletonTemplate<Lab_ResearchHeroCtrl>
{
    /// <summary>
    /// Reasons CheckEvolution can return for refusing the chosen materials; None means no check
    /// failed.
    /// </summary>
    public enum EReason
    {
        MaxLevel,       // 만렙.
        AwakenLevel,    // 각성 단계
        TranscendLevel,     // 초월등급 존재.
        MaxTranscendLevel,  // 전승등급 초과.
        EquipedItem,        // 장비 존재
        NoEnoughMtrlHero,   // 재료로 선택한 영웅이 모자랍니다.
        
        None
    }
    // 필요한 재료 영웅의 갯수
    private int iMaxMaterialHeroCount = 0;
    /// <summary>
    /// How many more materials are still needed; e.g. two grade-3 targets give a quota of 6, so
    /// with 4 selected this returns 2.
    /// </summary>
    public int NoEnoughMtrlCount
    {
        get { return iMaxMaterialHeroCount - ListMaterialHero.Count; }
    }
    // 타겟 영웅 등급 UI 갱신용
    public int iTargetHeroGrade { get; private set; }
    // 영웅 경험치 드랍 사용 개수
    public int iCostHeroExpDrug { get; private set; }
    /// <summary>
    /// Per-target price for random evolution, looked up by SelectTargetHeroes from the first
    /// target's grade; 0 when no price row exists.
    /// </summary>
    int iHeroEvolutionPrice;
    // 돈
    public int iCostGold { get; private set; }
    
    // 등급이 같은 극대 가능한 영웅의 갯수
    int iRandTargetHeroCount = 0;
    
    /// <summary>
    /// Optional discount buff; when set, UpdateCostGold passes the raw gold cost through it.
    /// </summary>
    public GlobalBuffMark mRandGlobalBuffInfo { get; private set; }

    
    /// <summary>
    /// One hero being evolved, with its assigned materials and the results recorded after the
    /// server replies.
    /// </summary>
    public class TargetHeroInfo
    {
        // 타겟 영웅의 정보.
        public HeroInfo hInfo;
        // 이 영웅에게 투자한 재료 영웅의 정보
        public LinkedList<HeroInfo> hMtrlInfo = new LinkedList<HeroInfo>();
        // 경험치 드롭 갯수
        public int iExpDrug;
        // 돈
        public int iGold;
        /// <summary>
        /// Set in NetEvolutionCallback when the birth grade after evolution is higher than before.
        /// </summary>
        public bool isBirthGradeUP;
        /// <summary>
        /// Transcend levels gained: the hero's level after evolution minus the pre-evolution level
        /// the packet reports.
        /// </summary>
        public int iTranscendLevelUP;
        /// <summary>
        /// Set by DoEvolution to record whether the random evolution flag was sent for this target.
        /// </summary>
        public bool isRandomEvolution;

        public TargetHeroInfo()
        {
            iExpDrug = 0;
            iGold = 0;
            isBirthGradeUP = false;
            iTranscendLevelUP = 0;
            isRandomEvolution = false;
        }
        
        // 최대치인가
        public bool IsFullMtrlHero()
        {
            // A target needs as many materials as its grade, so a grade-4 target is full at four.
            return (hInfo.grade == hMtrlInfo.Count);
        }
    }
    
    // 타겟 영웅 정보
    List<TargetHeroInfo>    ListTargetHero = new List<TargetHeroInfo>();
    // 재료 영웅 정보
    List<HeroInfo> ListMaterialHero = new List<HeroInfo>();
    // 재료로 선택가능한 영웅정보
    List<HeroInfo> ListUsableMaterialHero = new List<HeroInfo>();
    // 사용된 재료 찾기 UID기반 Index정보
    Dictionary<long, int> DicMaterialHero = new Dictionary<long, int>();
    
    // 특정 조건에 해당하는 타겟영웅 리스트를 얻어갑니다.
    public List<TargetHeroInfo> mTargetHeroList
    {
        get{ return ListTargetHero; }
    }
    // 선택된 재료 영웅 리스트
    public List<HeroInfo> mMaterialHeroList
    {
        get{ return ListMaterialHero; }
    }
    
    /// <summary>
    /// Raised when all targets are done, on a server error, or at once in the tutorial.
    /// </summary>
    public EmptyDelegate    OnEvolutionComplete;
    /// <summary>
    /// Raised after each successful target other than the last.
    /// </summary>
    public EmptyDelegate    OnEvolutionProcess;
    /// <summary>
    /// Raised when AddMaterialHero displaces an existing material into another target.
    /// </summary>
    public EmptyDelegate    OnRefreshSelectHeroList;

    /// <summary>
    /// Requests random evolution; DoEvolution honours it only for targets that allow it and are not
    /// held.
    /// </summary>
    public bool             bRandomEvolution = false;

    /// <summary>
    /// Index of the target whose packet is in flight; the callback advances it.
    /// </summary>
    int                     iEvolutionOrder = 0;
    /// <summary>
    /// Birth grade captured before sending, compared with the new one in the callback.
    /// </summary>
    int                     iOldBirthGrade = 0;

    /// <summary>
    /// Clears targets, materials and costs; ListUsableMaterialHero, iMaxMaterialHeroCount and
    /// iTargetHeroGrade keep their values.
    /// </summary>
    public void Reset()
    {
        iCostHeroExpDrug = 0;
        iCostGold = 0;
        iHeroEvolutionPrice = 0;
        iRandTargetHeroCount = 0;

        ListTargetHero.Clear();
        DicMaterialHero.Clear();
        ListMaterialHero.Clear();

    }
    
    /// <summary>
    /// Drops the buff reference and nulls the target list and material lookup, so nothing that
    /// reads these two collections can run afterwards.
    /// </summary>
    void Destroy()
    {
        mRandGlobalBuffInfo = null;
        ListTargetHero.Clear();
        DicMaterialHero.Clear();
        
        ListTargetHero        = null;
        DicMaterialHero        = null;
    }
    
    /// <summary>
    /// True if, for any target, its transcend level plus the material transcend levels of selected
    /// materials sharing its UpgradeID would exceed HeroTranscendMaxLevel. Each target sums over
    /// every selected material of its line, not only those assigned to it; e.g. a target at 3 with
    /// two same-line materials worth 1 each reaches 5 and returns true if the maximum is 4.
    /// </summary>
    bool _IsTranscendLevelOverflowed()
    {
        for (int i = 0; i < ListTargetHero.Count; i++)
        {
            TargetHeroInfo targetInfo = ListTargetHero[i];
            if (targetInfo == null || targetInfo.hInfo == null)
                continue;
            
            ResCreature targetCreature = Singleton<ResourceManager>.instance.GetResCreature(targetInfo.hInfo.heroIndex);
            if (targetCreature == null)
                continue;
            
            int hTranscendLevel = targetInfo.hInfo.transcendLevel;
            
            for (int j = 0; j < ListMaterialHero.Count; j++)
            {
                HeroInfo materialInfo = ListMaterialHero[j];
                if (materialInfo == null)
                    continue;
                
                ResCreature materialCreature = Singleton<ResourceManager>.instance.GetResCreature(materialInfo.heroIndex);
                // Only materials of the same upgrade line add transcendence; others, and creatures
                // missing from resources, are skipped.
                if (materialCreature == null || targetCreature.UpgradeID != materialCreature.UpgradeID)
                    continue;
                
                hTranscendLevel += materialInfo.GetMaterialTranscendLevel();
                if (hTranscendLevel > Utility.Game.HeroTranscendMaxLevel)
                    return true;
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Checks run in a fixed order and the first failing rule wins: transcend overflow, then any
    /// max-level, awakened, equipped and finally transcended material.
    /// </summary>
    public EReason CheckEvolution()
    {
        if (_IsTranscendLevelOverflowed())
            return EReason.MaxTranscendLevel;
        
        for (int i = 0; i < ListMaterialHero.Count; i++)
        {
            if (ListMaterialHero[i].IsMaxLevel())
                return EReason.MaxLevel;
        }

        for (int i = 0; i < ListMaterialHero.Count; i++)
        {
            if (ListMaterialHero[i].awakening > 0)
                return EReason.AwakenLevel;
        }

        for (int i = 0; i < ListMaterialHero.Count; i++)
        {
            if (ListMaterialHero[i].CheckExistEquipments())
                return EReason.EquipedItem;
        }

        for (int i = 0; i < ListMaterialHero.Count; i++)
        {
            if (ListMaterialHero[i].transcendLevel > 0)
                return EReason.TranscendLevel;
        }

        return EReason.None;
    }
    
    // 진화실행
    public void RunEvolution(bool bReset = true)
    {
        // A fresh run clears the material lookup and restarts at the first target; passing false
        // keeps iEvolutionOrder, so calling it after OnEvolutionProcess sends the next target.
        if (bReset == true)
        {
            DicMaterialHero.Clear();
            iEvolutionOrder = 0;
        }
        
        DoEvolution();
    }
    
    /// <summary>
    /// Sends one evolution request for the target at iEvolutionOrder, or does nothing once every
    /// target has been sent.
    /// </summary>
    void DoEvolution()
    {
        // In the tutorial no packet is sent: the first target's grade is raised locally and
        // completion fires at once.
        if (TutorialManager.isTutorial)
        {
            if (mTargetHeroList.Count > 0)
            {
                mTargetHeroList[0].hInfo.grade += 1;
            }
            
            if (OnEvolutionComplete != null)
            {
                OnEvolutionComplete();
            }

            return;
        }

        if (iEvolutionOrder < mTargetHeroList.Count)
        {
            // Sized by the target's grade, matching the material count IsFullMtrlHero requires.
            long[] killheroUIDList = new long[mTargetHeroList[iEvolutionOrder].hInfo.grade];

            int i = 0;
            LinkedList<HeroInfo>.Enumerator enumerType = ListTargetHero[iEvolutionOrder].hMtrlInfo.GetEnumerator();
            while( enumerType.MoveNext() ) 
            {
                killheroUIDList[i++] = enumerType.Current.uid;
            }

            // The target's materials are dropped once their UIDs are copied, so it no longer lists
            // them while the request is pending.
            mTargetHeroList[iEvolutionOrder].hMtrlInfo.Clear();

            // Captured before the request so the callback can tell whether the birth grade rose.
            iOldBirthGrade = HeroInfo.GetHeroBirthGrade(ListTargetHero[iEvolutionOrder].hInfo.heroIndex);

            NetWork_HeroEvolution networkOp = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_EVOLUTION, NetEvolutionCallback) as NetWork_HeroEvolution;
            HeroInfo tragetHero = ListTargetHero[iEvolutionOrder].hInfo;
            // Random evolution is used only when requested, allowed for this hero and the hero is
            // not held; the third Send argument is 1 for random and 0 for normal.
            if ( bRandomEvolution && tragetHero.IsEnableRandomEvolution() && (false == tragetHero.IsHoldHero) )
            {
                // 확률 진화.
                ListTargetHero[iEvolutionOrder].isRandomEvolution = true;
                networkOp.Send(tragetHero.uid, killheroUIDList, 1, 1);
            }
            else
            {
                // 일반 진화.
                ListTargetHero[iEvolutionOrder].isRandomEvolution = false;
                networkOp.Send(tragetHero.uid, killheroUIDList, 0, 1);
            }
        }
    }

    void NetEvolutionCallback(ErrorCode Code)
    {
        if ( Code == ErrorCode.NONE )
        {
            // The same packet object is fetched again to read iPretranscendLevel for the gain
            // calculation.
            NetWork_HeroEvolution networkOp = Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_HERO_EVOLUTION, NetEvolutionCallback) as NetWork_HeroEvolution;

            // The birth grade is read again from the hero's index after the reply; a value above
            // iOldBirthGrade marks a birth-grade rise.
            int newBirthGrade = HeroInfo.GetHeroBirthGrade(ListTargetHero[iEvolutionOrder].hInfo.heroIndex);
            ListTargetHero[iEvolutionOrder].isBirthGradeUP = (iOldBirthGrade < newBirthGrade);
            ListTargetHero[iEvolutionOrder].iTranscendLevelUP = ListTargetHero[iEvolutionOrder].hInfo.transcendLevel - networkOp.iPretranscendLevel;

            // 진화 하면 진화 공지가 나가도록 함.
            Singleton<ChatManager>.instance.SendSystem_Evolution( ListTargetHero[iEvolutionOrder].hInfo );

            // Advancing here lets the next RunEvolution(false) pick up the following target; after
            // the last one, completion fires instead of progress.
            ++iEvolutionOrder;

            if (iEvolutionOrder == mTargetHeroList.Count)
            {
                // 진화팝업 
                if (OnEvolutionComplete != null)
                    OnEvolutionComplete();
            }
            else
            {
                if (OnEvolutionProcess != null)
                    OnEvolutionProcess();
            }
        }
        else
        {
            // 진화페이지로 돌아가 진화가능 노트를 표시
            if (OnEvolutionComplete != null)
                OnEvolutionComplete();
        }
    }

    // 연구 영웅목록에 타겟영웅 추가
    public bool AddTargetHero(HeroInfo hInfo)
    {
        // 진화재료 등급과 다른 영웅은 추가 불가능
        if (ListTargetHero.Count > 0)
        {
            // All targets must share the first target's grade, since the quota and price are
            // computed from that grade alone.
            if ( ListTargetHero[0].hInfo.grade != hInfo.grade )
                return false;
        }
        
        // Exp potions this hero costs, added to the running total; e.g. 30 here with 50 already
        // reserved and 70 owned leaves a lack of 10, and outside the tutorial the hero is refused.
        int nHeroExpDrug = Singleton<ResourceManager>.instance.CalcHeroExpDrug(hInfo.exp, hInfo.grade, hInfo.level);
        int nTempExpDrug = nHeroExpDrug + iCostHeroExpDrug;

        int nExpLack = nTempExpDrug - Singleton<AccountInfo>.instance.account.ExpPotion;

        if (nExpLack > 0 && !TutorialManager.isTutorial)
        {
            // The shared builder is emptied before and after use so other callers start from an
            // empty buffer.
            Utility.Game.sharedSB.Length = 0;
            Utility.Game.sharedSB.AppendFormat(Localization.Get(LocKeys.Msg_LowHeroExpDrugCount), nExpLack);
            Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Utility.Game.sharedSB.ToString());
            Utility.Game.sharedSB.Length = 0;
            return false;
        }

        TargetHeroInfo heroInfo = new TargetHeroInfo();
        // 타겟 영웅의 정보.
        heroInfo.hInfo = hInfo;
        // 이 영웅에게 투자한 재료 영웅의 정보
        heroInfo.hMtrlInfo.Clear();
        // Kept per target so RemoveTargetHero can subtract exactly this amount.
        heroInfo.iExpDrug = nHeroExpDrug;
        heroInfo.iGold = 0;
        heroInfo.iTranscendLevelUP = 0;

        ListTargetHero.Add(heroInfo);

        // Refreshes the per-target price from the first target's grade before gold is
        // recalculated.
        SelectTargetHeroes();

        // Check Random Evolution Hero.
        if ( hInfo.IsEnableRandomEvolution() && (false == hInfo.IsHoldHero) )
        {
            // Counts targets eligible for random evolution; the gold cost scales with this count.
            ++iRandTargetHeroCount;
        }
        
        // The total is reserved only after the shortage check has passed.
        iCostHeroExpDrug = nTempExpDrug;
        UpdateCostGold();
        
        UpdateMaxMaterialHeroCount();
        
        // 재료로 할 영웅을 선택하러 표시하기 전에 타겟 영웅 등급에 따른 타겟 영웅 업데이트 필요
        iTargetHeroGrade = heroInfo.hInfo.grade;
        return true;
    }
    
    // 연구 영웅 목록에 타겟영웅 제거
    public void RemoveTargetHero(HeroInfo hInfo)
    {
        int iTargetHeroExpDrug = 0;
        // Matches by reference; if the hero is not a target, only the price refresh below runs.
        for(int i = 0; i < ListTargetHero.Count; ++i)
        {
            if(ListTargetHero[i].hInfo == hInfo)
            {
                iTargetHeroExpDrug = ListTargetHero[i].iExpDrug;
                ListTargetHero.RemoveAt(i);
                iCostHeroExpDrug -= iTargetHeroExpDrug;
                if ( hInfo.IsEnableRandomEvolution() && (false == hInfo.IsHoldHero) )
                {
                    --iRandTargetHeroCount;
                }

                UpdateCostGold();
                UpdateMaxMaterialHeroCount();
                break;
            }
        }

        // 타겟 영웅이 변했을 수 있으니 갱신
        SelectTargetHeroes();
    }
    
    // 최대재료개수 업데이트
    void UpdateMaxMaterialHeroCount()
    {
        // The quota is grade times target count; e.g. three grade-2 targets need 6 materials.
        if (ListTargetHero.Count == 0)
        {
            iMaxMaterialHeroCount = 0;
        }
        else
        {
            iMaxMaterialHeroCount = ListTargetHero[0].hInfo.grade * ListTargetHero.Count;
        }
        
        // Emptying the usable list makes UpdateUsableMaterialHero rebuild it for the new target
        // set, since it rebuilds only when empty.
        ListUsableMaterialHero.Clear();
    }
    
    // 골드 업데이트
    public void UpdateCostGold()
    {
        // Gold covers only random-evolution targets; e.g. price 1000 with two eligible targets
        // costs 2000 before any discount.
        iCostGold = iHeroEvolutionPrice * iRandTargetHeroCount;

        // Apply. SalePrice
        if (mRandGlobalBuffInfo != null)
        {
            // The buff receives the raw cost and its AppliedValue replaces it.
            mRandGlobalBuffInfo.SetOriginalValue(ResGlobalBuff.eClass.Randomevol_Dec, iCostGold, 1);
            iCostGold = mRandGlobalBuffInfo.AppliedValue;
        }
    }

    public bool GetEnabledRandEvolution()
    {
        // True when at least one target can evolve randomly.
        return (iRandTargetHeroCount > 0);
    }
    
    // 해당 영웅이 타겟 영웅인가?
    public bool IsTargetHero(HeroInfo hInfo)
    {
        // Compares by reference, not by UID.
        for (int i = 0; i < ListTargetHero.Count; i++)
        {
            if (ListTargetHero[i].hInfo == hInfo)
            {
                return true;
            }
        }
        
        return false;
    }

    public void SelectTargetHeroes()
    {
        // Only updates the random evolution price; with no targets the previous price stays.
        if ( ListTargetHero.Count > 0 )
        {
            // get evolution price by target hero's grade
            ResRandomEvolutionPrice resRandomEvoPrice = Singleton<ResourceManager>.instance.GetRandomEvoPrice(ListTargetHero[0].hInfo.grade);
            if (resRandomEvoPrice != null)
            {
                iHeroEvolutionPrice = resRandomEvoPrice.evolutionPrice;
            }
            else
            {
                iHeroEvolutionPrice = 0;
            }
        }
    }
    
    // 재료 영웅 선택하기
    // 이미 최대치일때는 빈 곳이 없다고 판단한다
    public bool AddMaterialHero(HeroInfo hInfo)
    {
        // 타겟 영웅이 없으면
        if (ListTargetHero.Count == 0)
        {
            return false;
        }
        
        // 연구 영웅 목록에 있으면 추가 불가능.
        if (IsTargetHero(hInfo))
        {
            return false;
        }
        
        // 재료 영웅 갯수가 차있으면 추가 불가능
        if (iMaxMaterialHeroCount <= ListMaterialHero.Count)
        {
            return false;
        }
        
        // 영웅 타겟영웅 테이블을 확인
        ResCreature resMatrl = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);
        ResCreature resTarget = null;
        ResCreature resTranscendTarget = null;
        
        // Stays -1 until a target is chosen; kickedHeroInfo is set when a full same-line target
        // holds a material of another line that can be swapped out.
        int iTargetIndex = -1;
        HeroInfo kickedHeroInfo = null;
        for (int i = 0; i < ListTargetHero.Count; i++)
        {
            resTarget = Singleton<ResourceManager>.instance.GetResCreature(ListTargetHero[i].hInfo.heroIndex);
            
            // The first target with room is remembered; if it also shares the material's UpgradeID
            // the search stops, otherwise the loop keeps looking for a same-line target.
            if (-1 == iTargetIndex &&
                false == ListTargetHero[i].IsFullMtrlHero())
            {
                iTargetIndex = i;
                if (resMatrl.UpgradeID == resTarget.UpgradeID)
                {
                    break;
                }
            }
            else if (resMatrl.UpgradeID == resTarget.UpgradeID)
            {
                // A full same-line target is scanned for a material of a different line, which is
                // displaced so the new hero can take its slot.
                if (ListTargetHero[i].IsFullMtrlHero())
                {
                    LinkedList<HeroInfo>.Enumerator enumerType = ListTargetHero[i].hMtrlInfo.GetEnumerator();
                    while( enumerType.MoveNext() ) 
                    {
                        resTranscendTarget = Singleton<ResourceManager>.instance.GetResCreature(enumerType.Current.index);
                        if (resTranscendTarget.UpgradeID != resTarget.UpgradeID)
                        {
                            kickedHeroInfo = enumerType.Current;
                            iTargetIndex = i;
                            break;
                        }
                    }
                    
                    if (kickedHeroInfo != null)
                    {
                        break;
                    }
                }
                else
                {
                    // A same-line target with room is preferred over the first free target found
                    // earlier.
                    iTargetIndex = i;
                    break;
                }
            }
        }
        
        // The displaced hero is removed, the new one takes its slot, then the displaced one is
        // re-added through this method so it lands in another target with room.
        if (kickedHeroInfo != null)
        {
            RemoveMaterialHero(kickedHeroInfo);
            ListTargetHero[iTargetIndex].hMtrlInfo.AddLast(hInfo);
            AddMaterialHero(kickedHeroInfo);
            if (OnRefreshSelectHeroList != null)
                OnRefreshSelectHeroList();
        }
        else
        {
            // Without a displacement the hero goes to the target chosen by the loop: a same-line
            // target with room, or else the first target with room.
            ListTargetHero[iTargetIndex].hMtrlInfo.AddLast(hInfo);
        }
        // The lookup records which target holds this material; an entry set to -1 by
        // RemoveMaterialHero is reused.
        if (DicMaterialHero.ContainsKey(hInfo.uid))
        {
            DicMaterialHero[hInfo.uid] = iTargetIndex;
        }
        else
        {
            DicMaterialHero.Add(hInfo.uid, iTargetIndex);
        }
        
        // Rebuilds the flat list so the quota check and callers see the new count.
        UpdateMaterialHeroList();
        
        return true;
    }
    
    // 재료 영웅 선택 해제하기
    public void RemoveMaterialHero(HeroInfo hInfo)
    {
        // Entries are kept at -1 rather than deleted; IsMaterialHero and GetLinkedTargetIndex
        // treat -1 as not selected.
        if (DicMaterialHero.ContainsKey(hInfo.uid))
        {
            int iTargetIndex = DicMaterialHero[hInfo.uid];
            if (0 <= iTargetIndex)
            {
                ListTargetHero[iTargetIndex].hMtrlInfo.Remove(hInfo);

                UpdateMaterialHeroList();
            }
            
            DicMaterialHero[hInfo.uid] = -1;
        }
    }
    
    /// <summary>
    /// 이미 재료 영웅으로 선택되었는 가를 확인합니다.
    /// </summary>
    public bool IsMaterialHero(HeroInfo hInfo)
    {
        if (DicMaterialHero.ContainsKey(hInfo.uid))
        {
            return (DicMaterialHero[hInfo.uid] >= 0);
        }

        return false;
    }
    
    // 선택된 재료 영웅 리스트 초기화
    public void ClearAllMaterialHero()
    {
        // Empties every target's assignment as well as the lookup and flat list so the three stay
        // in step.
        for (int i = 0; i < ListTargetHero.Count; i++)
        {
            ListTargetHero[i].hMtrlInfo.Clear();
        }

        DicMaterialHero.Clear();
        ListMaterialHero.Clear();
    }
    
    // ListMaterialHero 리스트를 갱신
    // ListTargetHero 리스트가 변경시에만 갱신하도록
    void UpdateMaterialHeroList()
    {
        // Flattens targets in order, so materials appear grouped by target.
        ListMaterialHero.Clear();

        for (int i = 0; i < ListTargetHero.Count; i++)
        {
            LinkedList<HeroInfo>.Enumerator enumerType = ListTargetHero[i].hMtrlInfo.GetEnumerator();
            while( enumerType.MoveNext() ) 
            {
                ListMaterialHero.Add(enumerType.Current);
            }
        }
    }

    /// <summary>
    /// Fills remaining slots in two passes: first usable heroes go to targets of the same
    /// UpgradeID, then leftovers are placed through AddMaterialHero into any target with room.
    /// </summary>
    public void AutoAddMaterialHero()
    {
        UpdateUsableMaterialHero();
        
        // Target에 필요한 영웅 등급 테이블을 생성
        Dictionary<int, int> dicMatrlUpgradeID = new Dictionary<int, int>();
        for (int i = 0; i < this.mTargetHeroList.Count; i++)
        {
            // 타겟에 대한 재료로 할 영웅을 선택
            ResCreature resTarget = Singleton<ResourceManager>.instance.GetResCreature(this.mTargetHeroList[i].hInfo.heroIndex);
            if (resTarget != null)
            {
                int iCount = this.mTargetHeroList[i].hInfo.grade - this.mTargetHeroList[i].hMtrlInfo.Count;
                if (!dicMatrlUpgradeID.ContainsKey(resTarget.UpgradeID))
                {
                    dicMatrlUpgradeID.Add(resTarget.UpgradeID, iCount);
                }
                else
                {
                    dicMatrlUpgradeID[resTarget.UpgradeID] += iCount;
                }
            }
        }
        
        // Counters for materials placed and lines still needing heroes, so the loop can stop
        // early.
        int iCountMaterial = ListMaterialHero.Count;
        int iCountUpgradeID = dicMatrlUpgradeID.Count;
        for (int i = 0; i < ListUsableMaterialHero.Count; i++)
        {
            // 재료 영웅 선택 여부를 확인하여 선택 되었다면 다음것.
            if (DicMaterialHero.ContainsKey(ListUsableMaterialHero[i].uid))
            {
                if (DicMaterialHero[ListUsableMaterialHero[i].uid] >= 0)
                {
                    continue;
                }
            }
            
            ResCreature resMatrl = Singleton<ResourceManager>.instance.GetResCreature(ListUsableMaterialHero[i].heroIndex);
            if (dicMatrlUpgradeID.ContainsKey(resMatrl.UpgradeID) && dicMatrlUpgradeID[resMatrl.UpgradeID] > 0)
            {
                // Gets the first non-full target of this line; -1 leaves the hero for the second
                // pass.
                int iTargetIndex = GetUsableTargetHeroIndex(resMatrl.UpgradeID);
                if (-1 < iTargetIndex)
                {
                    mTargetHeroList[iTargetIndex].hMtrlInfo.AddLast(ListUsableMaterialHero[i]);
                    if (DicMaterialHero.ContainsKey(ListUsableMaterialHero[i].uid))
                    {
                        DicMaterialHero[ListUsableMaterialHero[i].uid] = iTargetIndex;
                    }
                    else
                    {
                        DicMaterialHero.Add(ListUsableMaterialHero[i].uid, iTargetIndex);
                    }
                    
                    // A line whose need reaches zero drops out of iCountUpgradeID.
                    dicMatrlUpgradeID[resMatrl.UpgradeID]--;
                    if (dicMatrlUpgradeID[resMatrl.UpgradeID] <= 0)
                    {
                        iCountUpgradeID--;
                    }
                    
                    iCountMaterial++;
                }
            }
            
            // Stops once every line is satisfied or the overall quota is reached.
            if (iCountUpgradeID <= 0)
            {
                break;
            }
            
            if (this.iMaxMaterialHeroCount <= iCountMaterial)
            {
                break;
            }
        }
        
        // Rebuilt before the second pass because AddMaterialHero checks the quota against
        // ListMaterialHero.
        UpdateMaterialHeroList();
        
        dicMatrlUpgradeID.Clear();
        dicMatrlUpgradeID = null;
        
        iCountMaterial = 0;
        iCountUpgradeID = 0;
        
        // Never advanced, so each leftover hero's attempts start from the first target.
        int iTargetSerach = 0;
        for (int i = 0; i < ListUsableMaterialHero.Count; i++)
        {
            // 재료 영웅 선택 여부를 확인하여 선택되지 아니했다면
            if (!DicMaterialHero.ContainsKey(ListUsableMaterialHero[i].uid) ||
                DicMaterialHero[ListUsableMaterialHero[i].uid] < 0)
            {
                // AddMaterialHero picks the slot itself; this loop only skips full targets and
                // stops at the first success.
                for (int j = iTargetSerach; j < ListTargetHero.Count; j++)
                {
                    // 타겟이 가용할 수 없는 상태면 다음 타겟 확인
                    if (ListTargetHero[j].IsFullMtrlHero())
                    {
                        continue;
                    }
                    
                    // 추가가 되지 않았다면 다음 타겟 확인
                    if (!AddMaterialHero(ListUsableMaterialHero[i]))
                    {
                        continue;
                    }

                    // 추가가 되었다면 다음 재료 영웅 확인
                    break;
                }
            }
            
            // Stops once the flat list reaches the quota.
            if (ListMaterialHero.Count >= this.iMaxMaterialHeroCount)
            {
                break;
            }
        }
    }
    
    // 대상 업그레이드 아이디와 타겟의 업그레이드 아이디가 같은 타겟 인덱스를 가져옴
    int GetUsableTargetHeroIndex(int iUpgradeID)
    {
        // Returns the first target with room whose creature shares the given UpgradeID, or -1.
        for (int i = 0; i < mTargetHeroList.Count; i++)
        {
            if (mTargetHeroList[i].IsFullMtrlHero())
            {
                continue;
            }
            
            ResCreature resTarget = Singleton<ResourceManager>.instance.GetResCreature(mTargetHeroList[i].hInfo.heroIndex);
            if (resTarget != null)
            {
                if (resTarget.UpgradeID == iUpgradeID)
                {
                    return i;
                }
            }
        }
        
        return -1;
    }

    // 재료 영웅 선택 Popup 표시 전에 선택 가능한 영웅을 선별한다
    // 소유한 영웅의 재료 등급과 같은 가?
    // 장비 착용이 되어 있는가?
    public void UpdateUsableMaterialHero()
    {
        // Does nothing without targets; the list is built only when empty, so it stays cached
        // until UpdateMaxMaterialHeroCount clears it after a target change.
        if(SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList.Count == 0)
        {
            return;
        }
        
        if (ListUsableMaterialHero.Count == 0)
        {
            // Candidates must match the first target's grade; its creature type drives the
            // Wishcharacter rule in CanAddMaterialHero.
            int iTargetHeroGrade = 0;
            ResCreature.eType targetType = ResCreature.eType.None;
            if (SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList.Count >= 1)
            {
                iTargetHeroGrade = SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList[0].hInfo.grade;
                
                ResCreature resTarget = Singleton<ResourceManager>.instance.GetResCreature(SingletonTemplate<Lab_ResearchHeroCtrl>.Instance.mTargetHeroList[0].hInfo.heroIndex);
                if (resTarget != null)
                {
                    targetType = resTarget.Type;
                }
            }

            foreach (KeyValuePair<long, HeroInfo> keyValue in Singleton<AccountInfo>.instance.GetHeroDatasCheckTutorial())
            {
                if (keyValue.Value.grade == iTargetHeroGrade)
                {
                    if (CanAddMaterialHero(keyValue.Value, targetType))
                    {
                        ListUsableMaterialHero.Add(keyValue.Value);
                    }
                }
            }

            // Sorted by CompareHero so lower-level heroes come first and are taken first by
            // AutoAddMaterialHero.
            ListUsableMaterialHero.Sort(CompareHero);
        }
    }
    
    public bool CanEvolution()
    {
        // True when enough usable candidates exist to fill the quota; it counts candidates, not
        // selected materials.
        return (this.iMaxMaterialHeroCount <= ListUsableMaterialHero.Count);
    }
    
    public int GetMaterialCountOfNoEnough()
    {
        // Shortfall of usable candidates, clamped at 0; e.g. quota 6 with 4 candidates gives 2.
        return Mathf.Max(0, this.iMaxMaterialHeroCount - ListUsableMaterialHero.Count);
    }
    
    public int GetLinkedTargetIndex(HeroInfo InHeroInfo)
    {
        // Returns the one-based index of the target holding this material, or 0 when it is not
        // assigned.
        if (DicMaterialHero.ContainsKey(InHeroInfo.uid) && DicMaterialHero[InHeroInfo.uid] >= 0)
        {
            return DicMaterialHero[InHeroInfo.uid] + 1;
        }

        return 0;
    }
    
    public bool CanAddTargetHero(HeroInfo InHeroInfo, ResCreature.eType InTargetCharType)
    {
        ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(InHeroInfo.heroIndex);
        // Wishcharacter and other heroes cannot mix with the given type; None skips that rule. The
        // creature must allow evolution and the arena must not ban the hero.
        if (InTargetCharType != ResCreature.eType.None)
        {
            if (InTargetCharType == ResCreature.eType.Wishcharacter && resCreature.Type != ResCreature.eType.Wishcharacter)
            {
                return false;
            }
            else if (resCreature.Type == ResCreature.eType.Wishcharacter && InTargetCharType != ResCreature.eType.Wishcharacter)
            {
                return false;
            }
        }
        if (!resCreature.CanEvolution())
        {
            return false;
        }
        if (!Singleton<AccountInfo>.instance.Arena.CanEvolutionByBanned(InHeroInfo.uid))
        {
            return false;
        }
        return true;
    }
    
    public bool CanAddMaterialHero(HeroInfo InHeroInfo, ResCreature.eType InTargetCharType)
    {
        ResCreature resCreature = Singleton<ResourceManager>.instance.GetResCreature(InHeroInfo.heroIndex);
        // Refuses targets, a Wishcharacter mismatch either way, creatures unusable as material,
        // transcend and exp types, the shared hero, arena defence members, held heroes and heroes
        // with held equipment. Unlike CanAddTargetHero, type None still refuses a Wishcharacter
        // material.
        if (IsTargetHero(InHeroInfo))
        {
            return false;
        }
        
        if (InTargetCharType == ResCreature.eType.Wishcharacter && InTargetCharType != resCreature.Type)
        {
            return false;
        }
        else if (resCreature.Type == ResCreature.eType.Wishcharacter && InTargetCharType != ResCreature.eType.Wishcharacter)
        {
            return false;
        }

        if (!resCreature.CanEvolutionMaterial())
        {
            return false;
        }

        if (resCreature.Type == ResCreature.eType.TranscendCharacter || resCreature.Type == ResCreature.eType.EXPCharacter)
        {
            return false;
        }
        
        if (Singleton<AccountInfo>.instance.account.SharedHeroUID == InHeroInfo.uid)
        {
            return false;
        }
        
        if (Singleton<AccountInfo>.instance.Arena.IsHeroInDefParty(InHeroInfo.uid))
        {
            return false;
        }

        if (InHeroInfo.IsHoldHero)
        {
            return false;
        }

        if (InHeroInfo.CheckHoldEquipments())
        {
            return false;
        }
        return true;
    }

    public void SetRandSaleGlobalBuff(GlobalBuffMark InBuffInfo)
    {
        // Setting the buff does not recalculate gold; UpdateCostGold must run afterwards.
        mRandGlobalBuffInfo = InBuffInfo;
    }

    int CompareHero(HeroInfo lhs, HeroInfo rhs)
    {
        // Orders by level ascending, then creature type descending, then birth grade, awakening
        // and transcend level ascending; 0 means every key ties.
        if (lhs.level < rhs.level)
        {
            return -1;
        }
        else if (lhs.level > rhs.level)
        {
            return 1;
        }

        ResCreature lhsCreature = Singleton<ResourceManager>.instance.GetResCreature(lhs.heroIndex);
        ResCreature rhsCreature = Singleton<ResourceManager>.instance.GetResCreature(rhs.heroIndex);

        if (lhsCreature.Type < rhsCreature.Type)
        {
            return 1;
        }
        else if (lhsCreature.Type > rhsCreature.Type)
        {
            return -1;
        }

        if (HeroInfo.GetHeroBirthGrade(lhs.heroIndex) < HeroInfo.GetHeroBirthGrade(rhs.heroIndex))
        {
            return -1;
        }
        else if (HeroInfo.GetHeroBirthGrade(lhs.heroIndex) > HeroInfo.GetHeroBirthGrade(rhs.heroIndex))
        {
            return 1;
        }
        
        if (HeroInfo.GetHeroAwake(lhs.heroIndex) < HeroInfo.GetHeroAwake(rhs.heroIndex))
        {
            return -1;
        }
        else if (HeroInfo.GetHeroAwake(lhs.heroIndex) > HeroInfo.GetHeroAwake(rhs.heroIndex))
        {
            return 1;
        }
        
        if (lhs.transcendLevel < rhs.transcendLevel)
        {
            return -1;
        }
        else if (lhs.transcendLevel > rhs.transcendLevel)
        {
            return 1;
        }

        return 0;
    }
}
