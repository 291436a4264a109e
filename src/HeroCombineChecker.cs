using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks one combine recipe being prepared: the target hero, its material slots (at most
/// MaxMaterialCount), and each slot's state. Only the first MaterialHeroCount entries of the slot
/// array hold current data.
/// </summary>
public class HeroCombineChecker
{
    public enum EMaterialState
    {
        Usable,
        NoUniqueHero,
        NoExistHero,
        NoGrowHero,
        HoldHero,
        UsableExistHero,
        HoldItem,
    }

    /// <summary>
    /// 마스터 테이블의 MaxSlotNum과 동일하게 해줘야 함.
    /// </summary>
    public const int MaxMaterialCount = 5;

    /// <summary>
    /// 전체 재료 리스트를 참조하지 말고 iMaterialCount값을 참조하도록 체크해야 함.
    /// </summary>
    private int iMaterialCount = 0;
    /// <summary>
    /// Fixed-size array of structs; entries past iMaterialCount can keep stale data from an earlier
    /// target, so loops must stop at iMaterialCount.
    /// </summary>
    private MaterialHero[] MaterialHeroList = new MaterialHero[MaxMaterialCount];

    /// <summary>
    /// A struct, so GetMaterialHero hands out a copy; changing the copy's lists still touches the
    /// same List objects.
    /// </summary>
    public struct MaterialHero
    {
        public ResHeroCombineItem Condition;
        public EMaterialState State;
        public HeroInfo hInfo;
        public List<HeroInfo> SubHeroes;
        public List<HeroInfo> OwnHeroes;
    }




    public ResHeroCombineItem TargetHero { get; private set; }

    /// <summary>
    /// 실재 등록된 재료 개수<br />
    /// 이 갯수만큼 재료 정보를 업데이트 해줘야 함 
    /// </summary>
    public int MaterialHeroCount
    {
        get { return iMaterialCount; }
    }

    #region <Check> Check Function

    public int HeroCombineCost
    {
        get
        {
            if (TargetHero != null)
            {
                return TargetHero.Cost;
            }

            return 0;
        }
    }

    /// <summary>
    /// 합성 버튼 활성화 여부를 체크해 줍니다.
    /// </summary>
    public bool ShowCombineHeroCtrl
    {
        get
        {
            if (TargetHero == null)
            {
                return false;
            }

            // Combine is allowed only when every registered slot has a chosen hero; with zero
            // slots this returns true as soon as a target exists.
            for (int i = 0; i < iMaterialCount; ++i)
            {
                if (MaterialHeroList[i].hInfo == null)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// 재료 영웅 요소에 아예 보유하지 않은 영웅이 포함되어 있는지 체크 해 줍니다.
    /// </summary>
    public bool IsExistHold_MaterialHero
    {
        get
        {
            if (TargetHero == null)
            {
                return false;
            }

            for (int i = 0; i < iMaterialCount; ++i)
            {
                if (MaterialHeroList[i].State == EMaterialState.HoldHero)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// 재료 영웅 요소에 장비 등을 보유하고 있는 영웅이 포함되어 있는지 체크 해 줍니다.
    /// </summary>
    public bool IsExistHoldItem_MaterialHero
    {
        get
        {
            if (TargetHero == null)
            {
                return false;
            }

            for (int i = 0; i < iMaterialCount; ++i)
            {
                if (MaterialHeroList[i].State == EMaterialState.HoldItem)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// 만드려는 영웅의 쿨타임이 완료되었는지 체크해 줍니다.
    /// </summary>
    public bool IsExistCoolTime_TargetHero
    {
        get
        {
            if (TargetHero == null)
            {
                return false;
            }

            if (Singleton<AccountInfo>.instance.HeroCombineEx.isExistCoolTime(TargetHero.Index))
            {
                return true;
            }
            return false;
        }
    }

    #endregion


    /// <summary>
    /// index로 영웅 조합 정보를 업데이트 합니다.<br />
    /// index가 설정하려는 정보가 불가일 경우 false가 반환됩니다.<br />
    /// 재료 또는 조건 영웅이 설정되었을 경우 if~else 구문이 아닌 if 구문을 이용하도록 해야 합니다.
    /// </summary>
    public bool SetTargetHero(int InUniqueID)
    {
        // The unique ID packs combine index, data type and slot; e.g. 8012 gives combine index 80,
        // type 1, slot 2.
        int slot = HeroCombineInfoEx.GetSlotNum(InUniqueID);
        int combineIndex = HeroCombineInfoEx.GetCombineIndex(InUniqueID);
        ResHeroCombineItem.EDataType eDataType = HeroCombineInfoEx.GetDataType(InUniqueID);

        TargetHero = Singleton<AccountInfo>.instance.HeroCombineEx.GetResHeroCombine(eDataType, combineIndex, slot);
        if (TargetHero == null)
        {
            return false;
        }

        // The slot count is rebuilt from scratch so a recipe with fewer slots than the previous
        // one does not keep the old count.
        iMaterialCount = 0;
        for (int i = 0; i < MaxMaterialCount; ++i)
        {
            slot = i + 1;
            ResHeroCombineItem mhinfo = Singleton<AccountInfo>.instance.HeroCombineEx.GetResHeroCombine(eDataType, combineIndex, slot);
            // Slots are counted in order 1..5, but the count assumes there are no gaps; if slot 2
            // is missing while slot 3 exists, index i and the counted range no longer line up.
            if (mhinfo != null)
            {
                MaterialHeroList[i].Condition = mhinfo;
                MaterialHeroList[i].hInfo = null;
                MaterialHeroList[i].State = EMaterialState.NoExistHero;
                iMaterialCount++;
            }

            // Lists are created once and reused across targets; they are cleared every time, even
            // for slots not used by this recipe.
            if (MaterialHeroList[i].SubHeroes == null)
            {
                MaterialHeroList[i].SubHeroes = new List<HeroInfo>();
            }

            if (MaterialHeroList[i].OwnHeroes == null)
            {
                MaterialHeroList[i].OwnHeroes = new List<HeroInfo>();
            }
            MaterialHeroList[i].SubHeroes.Clear();
            MaterialHeroList[i].OwnHeroes.Clear();
        }

        foreach(KeyValuePair<long, HeroInfo> hInfo in Singleton<AccountInfo>.instance.Heroes)
        {
            for (int i = 0; i < iMaterialCount; ++i)
            {
                int condGroupIndex = MaterialHeroList[i].Condition.GroupIndex;

                // This lookup runs once for each slot; it depends only on the hero, so it repeats
                // the same work for every slot.
                ResCreature heroCreature = Singleton<ResourceManager>.instance.GetResCreature(hInfo.Value.index);
                int groupIndex = heroCreature.GroupID;
                if (heroCreature.CanHeroCombine() == false)
                {
                    continue;
                }

                if (condGroupIndex != groupIndex)
                {
                    continue;
                }

                // Qualifying heroes go into OwnHeroes; every hero of the matching group goes into
                // SubHeroes, so SubHeroes is always a superset of OwnHeroes.
                if (CheckHeroMaterial(hInfo.Value, MaterialHeroList[i].Condition))
                {
                    MaterialHeroList[i].OwnHeroes.Add(hInfo.Value);
                }

                MaterialHeroList[i].SubHeroes.Add(hInfo.Value);
            }
        }

        // States are set only after both lists are filled, because they depend on the list counts.
        UpdateMaterialHero();
        return true;
    }

    /// <summary>
    /// 한 재료 조건에 영웅의 요소들을 검사해 줍니다.
    /// </summary>
    /// <param name="hInfo"></param>
    /// <param name="InCondition"></param>
    /// <returns></returns>
    public bool CheckHeroMaterial(HeroInfo hInfo, ResHeroCombineItem InCondition)
    {
        if (CheckBetterHeroMaterial(hInfo, InCondition))
        {
            return true;
        }

        // Plain match: level, grade and awakening must each be at least the condition's.
        if (InCondition.Level <= hInfo.level && InCondition.Grade <= hInfo.grade && InCondition.Awaken <= hInfo.awakening)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ex##. T2F는 F2G로 합성이 가능하지만, F2G에서는 T2F로 합성이 불가능하도록 만듬
    /// </summary>
    /// <param name="hInfo"></param>
    /// <param name="InCondition"></param>
    /// <returns></returns>
    public bool CheckBetterHeroMaterial(HeroInfo hInfo, ResHeroCombineItem InCondition)
    {
        // A strictly higher grade with enough awakening qualifies whatever the level; e.g.
        // condition grade 3 with level 50 accepts a grade 4 hero at level 1.
        if (InCondition.Grade < hInfo.grade && InCondition.Awaken <= hInfo.awakening)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 현재 등록된 재료들의 상태를 업데이트 해줍니다.
    /// </summary>
    public void UpdateMaterialHero()
    {
        if (TargetHero == null)
        {
            return;
        }

        for (int i = 0; i < iMaterialCount; ++i)
        {
            // No qualifying hero: NoGrowHero when a hero of the right group exists but falls
            // short, otherwise NoExistHero.
            if (MaterialHeroList[i].OwnHeroes.Count <= 0)
            {// 만족하는 영웅이 없을 경우 <MaterialNotExist>
                if (MaterialHeroList[i].SubHeroes.Count > 0)
                {
                    MaterialHeroList[i].State = EMaterialState.NoGrowHero;
                }
                else
                {
                    MaterialHeroList[i].State = EMaterialState.NoExistHero;
                }
            }
            else if (MaterialHeroList[i].OwnHeroes.Count == 1)
            {// 만족하는 영웅이 정확하게 하나일 경우
                // The single candidate is assigned as a pick would assign it, so a held hero or one
                // wearing equipment reports that state.
                SetMaterialHero(i + 1, MaterialHeroList[i].OwnHeroes[0]);
            }
            else
            {
                // With several candidates the state depends on whether a hero was already chosen
                // through SetMaterialHero.
                if (MaterialHeroList[i].hInfo != null)
                {
                    MaterialHeroList[i].State = EMaterialState.UsableExistHero;
                }
                else
                {
                    MaterialHeroList[i].State = EMaterialState.NoUniqueHero;
                }
            }
        }
    }

    /// <summary>
    /// slotNum에 해당하는 요소에 대하여 영웅 정보를 업데이트 해줍니다.
    /// </summary>
    public void SetMaterialHero(int slotNum, HeroInfo InHeroInfo)
    {
        // slotNum is 1-based; 0 or a negative value passes this check and then indexes below the
        // array.
        if (slotNum <= iMaterialCount)
        {
            int index = slotNum - 1;

            MaterialHeroList[index].hInfo = InHeroInfo;
            // Equipment is checked before the hold flag, so a hero that is both equipped and held
            // reports HoldItem.
            if (MaterialHeroList[index].hInfo.CheckHoldEquipments())
            {
                MaterialHeroList[index].State = EMaterialState.HoldItem;
            }
            else if (MaterialHeroList[index].hInfo.IsHoldHero)
            {
                MaterialHeroList[index].State = EMaterialState.HoldHero;
            }
            else
            {
                MaterialHeroList[index].State = EMaterialState.UsableExistHero;
            }
        }
    }

    /// <summary>
    /// slotNum에 해당하는 재료 요소의 정보를 돌려줍니다.
    /// </summary>
    /// <param name="slotNum"></param>
    /// <param name="outMaterialHeroInfo"></param>
    public void GetMaterialHero(int slotNum, out MaterialHero? outMaterialHeroInfo)
    {
        outMaterialHeroInfo = null;
        // Returns null for slots past the registered count, which callers use to hide unused UI
        // rows.
        if (slotNum <= iMaterialCount)
        {
            outMaterialHeroInfo = MaterialHeroList[slotNum - 1];
        }
    }
}
