/*
 * Holds one account hero's progress values (grade, level, transcend level, skill points,
 * experience and death-knight level) in crypto wrappers, along with its skill levels and the UIDs
 * of equipped items, laid out in numbered sets of slots. Awakening and birth grade are not stored;
 * they are read from decimal digits of the hero index. Equipment queries turn slot UIDs into items
 * through DicItems when it is set and through the account's item dictionary otherwise, and their
 * results feed option totals, set bonuses and hero power. Skill levels are filled by
 * ApplySkillLevel from creature resource data, and death-knight lookups map boosted skill indices
 * back to their original skills. Eligibility checks read the ResourceManager and AccountInfo
 * singletons, and static comparison functions order heroes for lists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 계정에 등록된 하나의 영웅(기사) 정보
/// </summary>
public class HeroInfo : ItemInfo
{
	public enum eRoleType { None, Defense, MeleeDeal, RangeDeal, Support }
	/// <summary>Effect indices of the drops a unit shows when it dies (AddDeadDropItem), as GameController's map drops use them.</summary>
	public enum DROP_TYPE { Gold = 10, PQ_LUCKY = 11, PQ_KEY = 12, PQ_CRYSTAL = 13 }
	/// <summary>
	/// Key strings handed to the crypto wrappers below, each of which is created with one of these
	/// keys.
	/// </summary>
	public static class StringKey
	{
		public static readonly string Hero          = "HI_Hero";
		public static readonly string Grade         = "HI_Grade";
		public static readonly string Level         = "HI_Level";
		public static readonly string TranscendLevel = "HI_TranscendLevel";
		public static readonly string Enchant       = "HI_Enchant";
		public static readonly string EXP           = "HI_EXP";
		public static readonly string Awakening     = "HI_Awakening";
		public static readonly string SkillPoint    = "HI_SkillPoint";
		public static readonly string SkillLevel    = "HI_SkillLevel";
        public static readonly string SlotNum       = "HI_SlotNum";
		public static readonly string DeathKnightLevel = "HI_DKL";
	}
	
	/// <summary>
	/// Lock flag. CompareGradeFunc, CompareHeroCombineFunc and CompareHeroBirthGradeFunc place held
	/// heroes ahead of unheld ones.
	/// </summary>
	public bool IsHoldHero;
	/// <summary>
	/// When non-null, GetEquipmentInfo resolves slot UIDs only in this dictionary and never falls
	/// back to the account's items.
	/// </summary>
	public Dictionary<long, EquipmentInfo> DicItems;
	private StatMasteryInfo _statMasteryInfo;
	
	private CryptoFloat Grade   = new CryptoFloat(StringKey.Grade, 0);
	private CryptoFloat Level   = new CryptoFloat(StringKey.Level, 0);
	private CryptoFloat TranscendLevel = new CryptoFloat(StringKey.TranscendLevel, 0);
	private CryptoFloat SkillPoint = new CryptoFloat(StringKey.SkillPoint, 0);
	private CryptoFloat EXP     = new CryptoFloat(StringKey.EXP, 0);
	private CryptoFloat DKLevel = new CryptoFloat(StringKey.DeathKnightLevel, 0);
	
	private Dictionary<int, CryptoFloatWithString> dicSkillLevels = new Dictionary<int, CryptoFloatWithString>();
	
	/// <summary>
	/// Starts with room for one set of (int)eITEMSLOT.slot_accesory UIDs, so MaxSlotCount begins at
	/// 1. A value of 0 marks an empty slot, because RemoveEquipment writes 0.
	/// </summary>
	private long[]  equipments = new long[(int)eITEMSLOT.slot_accesory];
	
    /// <summary>
    /// The active equipment set, starting at 1. The wrappers without a slot argument (option
    /// totals, set options, set items and power) all read this set.
    /// </summary>
    private CryptoFloat iSlotNum = new CryptoFloat(StringKey.SlotNum, 1);
    /// <summary>
    /// The stat-mastery helper is created here with a reference to this hero. Every stat-mastery
    /// accessor below checks it for null before using it.
    /// </summary>
    public HeroInfo(long InUID, int iResIndex) : base(InUID, iResIndex)
    {
		_statMasteryInfo = StatMasteryInfo.CreateInstance(this);
    }
	
    /// <summary>
    /// X1..X5 match the array order passed in GetHeroPower. Worked example, with ^ read as power:
    /// X1=1, X2=1, X3=1, X4=0, X5=0 gives 300*1*0.95^0 = 300, an exponent of 5*1-6*1+1 = 0 so
    /// 1.008^0 = 1, then 1.05^0 = 1 and 1+0.2*0 = 1, for a total of 300.
    /// </summary>
    public static string	hero_expr			= "(300*X1*(0.95^(X2-1)))*(1.008^(((5*(X2^2))-(6*X2))+X3)*(1.05^X4)*(1+0.2*(X5/500))" ;
    /// <summary>
    /// Death-knight variant. X4 is the death-knight level, which adds 2*(X4-1) to the level
    /// exponent, X5 is awakening, X6 is a per-birth-grade multiplier and X7 is the mastery total.
    /// At X4=1 the extra term is 0, so with X6=1 the formula reduces to the ordinary hero formula.
    /// </summary>
    public static string	deathknight_expr	= "(300*X1*(0.95^(X2-1)))*(1.008^(((5*(X2^2))-(6*X2))+(X3+2*(X4-1))))*(1.05^X5)*X6*(1+0.2*(X7/500))" ;
	
    /// <summary>
    /// The hero index lives in the base class's Index wrapper. Its millions and ten-millions digits
    /// are read as awakening and birth grade.
    /// </summary>
    public int heroIndex    { get { return (int)Index.value; } set { Index.value = value; } }
    /// <summary>
    /// 영입, 진화비용과 관련
    /// </summary>
    public virtual int grade { get { return (int)Grade.value; } set { Grade.value = value; } }
    /// <summary>
    /// Takes the ten-millions digit. For example, 23001005 / 10000000 = 2, and 2 % 10 = 2.
    /// </summary>
    static public int GetHeroBirthGrade( int iHeroIndex )
    {
        return (iHeroIndex / 10000000) % 10;
    }
    
	/// <summary>
	/// Reads ShowingGrade from the creature resource instead of an index digit. Returns 0 when the
	/// resource lookup yields null.
	/// </summary>
	static public int GetDisplayNameHeroBirthGrade( int iHeroIndex )
	{
//이름에 표시되는 등급은 진화영웅에 대한 내용 Creature에서 등급을 가져온다.
		ResCreature res = ResourceManager.instance.GetResCreature(iHeroIndex);
		if(res != null)
		{
			return res.ShowingGrade;
		}
		return 0;
	}
    
	/// <summary>
	/// 경험치 레벨
	/// </summary>
	public virtual int level { get { return (int)Level.value; } set { Level.value = value; } }
	/// <summary>
	/// 초월 레벨
	/// </summary>
	public virtual int transcendLevel { get { return (int)TranscendLevel.value; } set { TranscendLevel.value = value; } }
	
	/// <summary>
	/// 각성횟수
	/// </summary>
	public int awakening { get { return GetHeroAwake(heroIndex); } } 
	
	/// <summary>
	/// Takes the millions digit. For example, 23001005 / 1000000 = 23, and 23 % 10 = 3.
	/// </summary>
	static public int GetHeroAwake(int HeroIndex)
	{
        return (HeroIndex / 1000000) % 10;
	}
	//각성횟수에 맞는 영웅군 index를 반환
    static public int AwakeConvertToHeroIndex(int iGroupIndex, int iAwake)
    {
        // Adds the awakening count into the millions digit. For example, group 20001005 with
        // awakening 3 gives 23001005, and GetHeroAwake returns 3 for that value.
        return iGroupIndex + (1000000 * iAwake);
    }
	
    /// <summary>
    /// Same arithmetic as AwakeConvertToHeroIndex. GetHeroAwake reads Awaken back only if GroupID's
    /// millions digit is 0 and Awaken is between 0 and 9; otherwise the digits carry into each
    /// other.
    /// </summary>
    static public int GetHeroIndex( int GroupID, int Awaken )
    {
        return Awaken * 1000000 + GroupID;
    }
    
	/// <summary>
	/// 스킬포인트
	/// </summary>
	public int	skillPoint	{ get { return (int)SkillPoint.value; }	set		{ SkillPoint.value = value; } }
	/// <summary>
	/// 경험치
	/// </summary>
	public int	exp			{ get { return (int)EXP.value; }	set		{ EXP.value = value; } }
	/// <summary>
	/// 데스나이트레벨
	/// </summary>
	public int	DeathKnightLevel			{ get { return (int)DKLevel.value; }	set		{ DKLevel.value = value; } }
	/// <summary>
	/// True once the death-knight level is positive. GetTotalPower passes it to GetHeroPower to
	/// choose the death-knight formula.
	/// </summary>
	public bool isDK	{get { return DeathKnightLevel > 0;}}
	
	/// <summary>
	/// A Level of 0 or below neither creates an entry nor changes an existing one. Removal only
	/// happens through ClearSkillLevel or the normal-skill branch of ApplySkillLevel.
	/// </summary>
	public void AddSkillLevel( int index, int Level )
	{
		if(false == dicSkillLevels.ContainsKey(index)){
			if(Level > 0 )
			{
				CryptoFloatWithString skill = new CryptoFloatWithString(StringKey.SkillLevel);
				skill.value = Level;
				dicSkillLevels.Add(index, skill);
			}
		}else{
			if(Level > 0 )
				dicSkillLevels[index].value = Level;
		}
	}
	
	//데스나이트 강화 스킬 적용 스킬레벨 얻기
	public int GetEnchantSkillLevel(int index)
	{
		// Looks up the enchant level by the creature's group ID and the current death-knight
		// level, so it depends on heroIndex resolving to a creature resource.
		ResCreature res = ResourceManager.instance.GetResCreature(heroIndex);
		return ResourceManager.instance.GetDeathKnightEnchantSkillLevel(res.GroupID, DeathKnightLevel, index);
	}
	
	//스킬레벨 얻기
	public virtual int GetSkillLevel( int index )
	{
		//데스나이트는 강화 스킬에 대한 스킬 인덱스를 가지고 있지 않으므로 강화 스킬을 원본 스킬로 변경해준다.
		int SkillIndex = index;
		// Death knights keep levels under the original skill indices. The requested index is
		// therefore mapped back before the dictionary lookup, and both the original and the
		// boosted index return the stored level.
		if(DeathKnightLevel > 0)
		{
			ResCreature res = ResourceManager.instance.GetResCreature(heroIndex);
			SkillIndex = ResourceManager.instance.GetDeathKnightOriSkill(res.GroupID,DeathKnightLevel,SkillIndex);
		}
		
		// A skill that was never added, or was removed, reads as level 0 rather than throwing.
		if(false == dicSkillLevels.ContainsKey(SkillIndex))
			return 0;
		
		return (int)dicSkillLevels[SkillIndex].value;
	}
	
	public void ClearSkillLevel()
	{
		// Empties every stored skill level. ApplySkillLevel does not clear first, so entries it
		// does not touch survive unless this is called beforehand.
		dicSkillLevels.Clear();
	}
	
	/// <summary>
	/// Fills skill levels from the creature resource. The ultimate uses UltimateLevel, the race
	/// skill uses grade, and leader and hero skills use grade once their usable grade is reached.
	/// Normal skills take NormalLevel[i]. Because AddSkillLevel ignores levels of 0 or below, an
	/// ultimate applied with the default 0 keeps any earlier level, and a race skill is not added
	/// at grade 0.
	/// </summary>
	public void ApplySkillLevel( int[] NormalLevel, int UltimateLevel = 0 )
	{
		
		int HeroGrade = grade;
		
		// 투사 스킬은 Grade와 같다
		ResCreature res = ResourceManager.instance.GetResCreature(heroIndex);
		
		// 필살기
		if(res.UltimateSkill > 0 )
			AddSkillLevel(res.UltimateSkill, UltimateLevel);
		
		// 투사
		if(res.RaceSkill > 0)
			AddSkillLevel(res.RaceSkill, HeroGrade);
		
		// 리더 스킬(LeadSkillGrade달성)
		if(res.LeaderSkill > 0 
			&& res.UsableGrade_LeaderSkill <= HeroGrade)
		{
			// Below UsableGrade_LeaderSkill nothing is written, so a leader-skill level stored
			// earlier stays as it was.
			AddSkillLevel(res.LeaderSkill, HeroGrade);
		}
		
		// 히어로 스킬
		for(int j = 0; j < ResCreature.HeroSkillNum; j++ )
		{
			// Same rule as the leader skill, applied per hero-skill slot. Each slot has its own
			// usable grade, and the level given is the current grade.
			int HeroSkill = res.GetHeroSkill(j);
			if( HeroSkill > 0 && res.GetUsableGrade_HeroSkill(j) <= HeroGrade)
				AddSkillLevel(HeroSkill, grade);
		}
		
		//일반 스킬
		for( int i = 0; i < ResCreature.SkillNum; i++ )
		{
			int Skill = res.GetSkill(i);
			if( Skill > 0 )
			{
				// Unlike the other skill kinds, a normal skill with no positive level is removed.
				// For example, if NormalLevel has 2 entries and SkillNum is 4, the skills in slots
				// 2 and 3 are removed.
				if( NormalLevel.Length > i && NormalLevel[i] > 0 )
					AddSkillLevel(Skill, NormalLevel[i]);
				else
					dicSkillLevels.Remove(Skill);
			}
		}
    }
	
	/// <summary>
	/// 강화스킬로 대체될 스킬 얻기
	/// </summary>
	/// <param name="InOriSkillIndex">Ins ori skill index.</param>
	public int GetReplaceDeathKnightSkillIndex(int InOriSkillIndex)
	{
		// Delegates to the creature resource with the current death-knight level. This is the
		// reverse of the mapping GetSkillLevel performs through GetDeathKnightOriSkill.
		ResCreature res = ResourceManager.instance.GetResCreature(heroIndex);
		return res.GetReplaceDeathKnightSkillIndex(InOriSkillIndex,DeathKnightLevel);
	}

    /// <summary>
    /// Sets are stored back to back in blocks of N = (int)eITEMSLOT.slot_accesory. For example, if
    /// N were 6, slot value 3 in set 2 would map to (3-1) + (2-1)*6 = 8. A set number above
    /// MaxSlotCount gives an index past the array, which throws on access.
    /// </summary>
    int GetEquipSlotIndex( eITEMSLOT InSlot, int InSlotNum )
    {
        return ((int)InSlot - 1) + ((InSlotNum - 1) * (int)eITEMSLOT.slot_accesory);
    }
    
    public void AddEquipment( eITEMSLOT InSlot, long equipUID, int InSlotNum )
    {
        int EquipSlotIndex = GetEquipSlotIndex(InSlot, InSlotNum);
		// Overwrites whatever UID was in that slot. The previous item is not tracked here.
		equipments[EquipSlotIndex] = equipUID;
	}
	
    public void RemoveEquipment( eITEMSLOT InSlot, int InSlotNum )
    {
        int EquipSlotIndex = GetEquipSlotIndex(InSlot, InSlotNum);
		// Writing 0 is what marks the slot as empty for the lookups below.
		equipments[EquipSlotIndex] = 0;//Set Null
	}
	
    /// <summary>
    /// Reads the UID stored in the slot and returns the matching item from DicItems, or from the
    /// account's items when DicItems is null. Returns null when the UID is absent from the chosen
    /// dictionary. InSlotNum defaults to set 1, not SlotNum.
    /// </summary>
    public EquipmentInfo GetEquipmentInfo(eITEMSLOT InSlot, int InSlotNum = 1)
	{
		int EquipSlotIndex = GetEquipSlotIndex(InSlot, InSlotNum);
		if(DicItems == null)
		{
			if(AccountInfo.instance.Items.ContainsKey(equipments[EquipSlotIndex]))
			{
				return AccountInfo.instance.Items[equipments[EquipSlotIndex]];
			}
		}
		else
		{
			if(DicItems.ContainsKey(equipments[EquipSlotIndex]))
			{
				return DicItems[equipments[EquipSlotIndex]];
			}
		}
		return null;
	}
    
    /// <summary>
    /// 장비를 1개라도 장착하고 있는지 확인.
    /// </summary>
    public bool CheckExistEquipments()
    {
        // Scans every set up to MaxSlotCount, not just the active SlotNum. It returns at the first
        // occupied slot it finds.
        int currEquipSlotNum = 0;
        for (int i = 0; i < MaxSlotCount; ++i)
        {
            currEquipSlotNum = i + 1;
            for (int j = (int)eITEMSLOT.slot_weapon; j <= (int)eITEMSLOT.slot_accesory; ++j)
            {
                eITEMSLOT eSlot = (eITEMSLOT)j;
                EquipmentInfo hasEquipItem = GetEquipmentInfo(eSlot, currEquipSlotNum);
                if (hasEquipItem != null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 잠금 장식 착용 여부
    /// </summary>
    /// <param name="eSlot"></param>
    /// <param name="InSlotNum"></param>
    /// <returns></returns>
    public bool CheckHoldEquipment(eITEMSLOT eSlot , int InSlotNum)
    {
        // An empty slot counts as not held.
        EquipmentInfo equipinfo = GetEquipmentInfo(eSlot, InSlotNum);
        if (equipinfo == null)
        {
            return false;
        }
        return equipinfo.isHold;
    }

    public bool CheckHoldEquipments()
    {
        // Scans all sets, numbered 1 to MaxSlotCount, and returns true at the first held item in
        // any slot.
        for (int i = 1; i <= MaxSlotCount; i++)
	    {
            for (int j = (int)eITEMSLOT.slot_weapon; j <= (int)eITEMSLOT.slot_accesory; ++j)
            {
                eITEMSLOT eSlot = (eITEMSLOT)j;
                EquipmentInfo equipinfo = GetEquipmentInfo(eSlot, i);
                if (equipinfo != null && equipinfo.isHold)
                {
                    return true;
                }
            }
	    }
        return false;
    }
    //기본 옵션 + 세트 옵션 총합 계산
    //Get Total Option
    public Dictionary<eITEMOPTION, float> GetEquipmentsOptionValues_Slot(int InSlotNum)
    {
        // Sums, per option type, the main option's real value and the raw bonus option values of
        // the items in one set. Set bonuses from GetHeroEquipSetOption_Slot are not added here.
        // For example, two items with the same main option at 10 and 15 give 25 for that option.
        Dictionary<eITEMOPTION, float> resultDic = new Dictionary<eITEMOPTION, float>();
        
        for (int equipSlot = (int)eITEMSLOT.slot_weapon; equipSlot <= (int)eITEMSLOT.slot_accesory; ++equipSlot)
        {
            eITEMSLOT eSlot = (eITEMSLOT)equipSlot;
            EquipmentInfo eInfo = GetEquipmentInfo(eSlot, InSlotNum);
            if (eInfo != null)
            {
                // 기본 옵션
                eITEMOPTION mainOption = eInfo.GetMainOption().option;
                float fValue = eInfo.GetRealMainOptionValue();
                // A NONE main option is skipped, but the item's bonus options are still added.
                if (eITEMOPTION.NONE != mainOption)
                {
                    if (!resultDic.ContainsKey(mainOption))
                    {
                        resultDic.Add(mainOption, fValue);
                    }
                    else
                    {
                        resultDic[mainOption] += fValue;
                    }
                }
                // 보너스 옵션. 옵션이 NONE이거나 PREVIEW_GRADE인 부분은 건너뛴다.
                for (int bonusIndex = 0; bonusIndex < EquipmentInfo.NumBonusOption; ++bonusIndex)
                {
                    EquipmentOptionInfo optionInfo = eInfo.GetBonusOption(bonusIndex);
                    eITEMOPTION option = optionInfo.option;
                    // Slots holding NONE or PREVIEW_GRADE carry no real bonus, so they stay out of
                    // the totals.
                    if (eITEMOPTION.NONE == option || eITEMOPTION.PREVIEW_GRADE == option)
                    {
                        continue;
                    }
                    if (!resultDic.ContainsKey(option))
                    {
                        resultDic.Add(option, optionInfo.value);
                    }       
                    else
                    {
                        resultDic[option] += optionInfo.value;
                    }
                }
            }
        }
        return resultDic;
    }
    //기본 옵션 + 세트 옵션 총합 계산
    //Get Total Option
    public Dictionary<eITEMOPTION, float> GetEquipmentsOptionValues()
    {
        // Uses the active SlotNum.
        return GetEquipmentsOptionValues_Slot(SlotNum);
    }
    //착용중인 장비의 세트 정보
    //Equipment Set Info
    public List<ResSetOption> GetHeroEquipSetOption_Slot(int InSlotNum, bool bAllowDuplicate = true)
    {
        // Counts the equipped items in one set by setNumber, then adds the set option once for
        // each full group of SetCount items. Set numbers that have no ResSetOption are dropped.
        List<ResSetOption> resSetOptionList = new List<ResSetOption>();
        Dictionary<int, int> set_item_count = new Dictionary<int,int>();
        //착용중인 장비라면 해당되는 세트 아이템의 갯수를 카운트
        //Count to set item
        for (int j = (int)eITEMSLOT.slot_weapon; j <= (int)eITEMSLOT.slot_accesory; ++j)
        {
            eITEMSLOT eSlot = (eITEMSLOT)j;
            EquipmentInfo hasEquipItem = GetEquipmentInfo(eSlot, InSlotNum);
            if (hasEquipItem != null)
            {
                if (!set_item_count.ContainsKey(hasEquipItem.setNumber))
                {
                    set_item_count.Add(hasEquipItem.setNumber, 1);
                }
                else
                {
                    set_item_count[hasEquipItem.setNumber]++;
                }
            }
        }
        foreach (KeyValuePair<int, int> setItemPair in set_item_count)
        {
            int valueCount = setItemPair.Value;
            ResSetOption resSetOpt = ResourceManager.instance.GetItemSet(setItemPair.Key);
            if (resSetOpt != null)
            {
                // Example: with SetCount 2 and 5 matching items, the count goes 5 to 3 to 1 and
                // the option is added twice. With bAllowDuplicate false it is added only once.
                while (valueCount > 0 && resSetOpt.SetCount <= valueCount)
                {
                    valueCount -= resSetOpt.SetCount;
                    resSetOptionList.Add(resSetOpt);
                    if (!bAllowDuplicate)
                    {
                        break;
                    }
                }
            }
        }
        return resSetOptionList;
    }
    public List<ResSetOption> GetHeroEquipSetOption(bool bAllowDuplicate = true)
    {
        // Uses the active SlotNum.
        return GetHeroEquipSetOption_Slot(SlotNum, bAllowDuplicate);
    }
    //착용중인 장비의 세트 정보
    //Equipment Set Info
    public List<EquipmentInfo> GetEquipSetItem_Slot(int InSlotNum, ResSetOption resSetOption)
    {
        // A null set yields null. Otherwise the result is a list, possibly empty, of the items in
        // that set whose setNumber equals the set option's Index.
        if (resSetOption == null)
        {
            return null;
        }
        List<EquipmentInfo> resultSetItemList = new List<EquipmentInfo>();
        for (int j = (int)eITEMSLOT.slot_weapon; j <= (int)eITEMSLOT.slot_accesory; ++j)
        {
            EquipmentInfo eInfo = GetEquipmentInfo((eITEMSLOT)j, InSlotNum);
            if (eInfo == null)
            {
                continue;
            }
            if (eInfo.setNumber != resSetOption.Index)
            {
                continue;
            }
            resultSetItemList.Add(eInfo);
        }
        return resultSetItemList;
    }
    public List<EquipmentInfo> GetEquipSetItem(ResSetOption resSetOption)
    {
        // Uses the active SlotNum.
        return GetEquipSetItem_Slot(SlotNum, resSetOption);
    }
	public int MaxSlotCount
    {
		// Total entries divided by the size of one set. A fresh hero gives 1.
		get { return equipments.Length / (int)eITEMSLOT.slot_accesory; }
		set
        {
			// Only reallocates when the count changes. Shrinking drops the UIDs of the trailing
			// sets. SlotNum keeps its current value, because its range check runs only when
			// SlotNum is assigned.
			int currMaxSlotCount = MaxSlotCount;
			if (currMaxSlotCount != value)
			{
				// The new array is sized in whole sets. Earlier sets keep their positions because
				// sets are laid out one after another. The copy carries over as much of the old
				// length as fits.
				long[] arrEquipments = new long[value * (int)eITEMSLOT.slot_accesory];
				System.Array.Copy(equipments, arrEquipments, System.Math.Min(equipments.Length, arrEquipments.Length));
				equipments = arrEquipments;
			}
		}
	}
    
    /// <summary>
    /// 확장된 장비슬롯을 사용중인지에 대한 여부.
    /// </summary>
    public bool IsExpandSlot { get { return MaxSlotCount > 1; } }
    
    public  int SlotNum
    {
        // Read as an int from the crypto wrapper. It is 1 by default.
        get { return (int)iSlotNum.value; }
        set
        {
            // A value above MaxSlotCount is ignored without notice, and only that upper bound is
            // checked. MaxSlotCount should therefore be raised before selecting a higher set.
            if (MaxSlotCount >= value)
            {
                iSlotNum.value = value;
            }
        }
    }
    
    
    public int GetMaterialTranscendLevel()
	{
        // The value is always one above the current transcend level.
        return transcendLevel + 1;
	}

    /// <summary>
    /// 해당 영웅의 등급에 대한 최대 레벨치 인
    /// </summary>
    /// <returns></returns>
    public bool IsMaxLevel()
    {
        // HeroMaxLevel is indexed by grade-1, so grade must be at least 1. At grade 3, for
        // example, HeroMaxLevel[2] is read.
        return level >= Utility.Game.HeroMaxLevel[grade - 1];
    }
    /// <summary>
    /// 진화레벨에 도달하였나?
    /// </summary>
    /// <returns></returns>
    public bool IsEnableRandomEvolution()
    {
        // Only Character and EvolutionCharacter types qualify. Both the birth-grade digit and the
        // current grade must also lie within the resource's minimum-to-maximum random-evolution
        // range, inclusive.
        ResCreature res = ResourceManager.instance.GetResCreature(heroIndex);
        if (res.Type != ResCreature.eType.Character && res.Type != ResCreature.eType.EvolutionCharacter)
        {
            return false;
        }
        //영웅 생성등급이 최대 등급을 넘으면 진화 불가.
        if ( GetHeroBirthGrade(heroIndex) > ResourceManager.instance.GetRandomEvoMaxGrade())
        {
            return false;
        }
        //영웅 생성등급이 최소 등급 미만이면 진화 불가.
        if ( GetHeroBirthGrade(heroIndex) < ResourceManager.instance.GetRandomEvoMinGrade())
        {
            return false;
        }
        //영웅 강화레벨이 최대 등급을 넘으면 진화 불가.
        if ( grade > ResourceManager.instance.GetRandomEvoMaxGrade())
        {
            return false;
        }
        //영웅 강화레벨이 최소 등급 미만이면 진화 불가.
        if ( grade < ResourceManager.instance.GetRandomEvoMinGrade())
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 최대 레벨에 도달하고 최대 강화 미만이면 진화 가능
    /// </summary>
    /// <returns></returns>
    public bool CanEvolution()
	{
        // Needs the level cap for the current grade and a grade below 6. Like IsMaxLevel, it
        // requires a grade of at least 1 for the table lookup.
        int heroMaxLevel = Utility.Game.HeroMaxLevel[grade - 1];
        return (level >= heroMaxLevel && grade < 6);
	}
	
	public bool CanAwaken()
	{
		// Finds the awake-data row whose Level equals the next awakening (awakening + 1). It then
		// requires grade >= 2 * that level, the constellation's stones of tiers 1 to 3, and gold.
		// If no row matches, or the hero has no awake data, the result is false.
		bool bCan = false;
		int heroIndex = this.heroIndex;
		ResCreature.eConstellation eCon = ResourceManager.instance.GetResCreature(heroIndex).Constellation;
		
		int curAwake = awakening + 1;
		
		ResHeroAwake resHeroAwake = ResourceManager.instance.GetResHeroAwake(heroIndex);
		
		if(resHeroAwake != null)
		{        
			for(int i = 0; i < resHeroAwake.data.Length; i++)
			{
				int iLevel = resHeroAwake.data[i].Level;
				// Example: at awakening 1 the next level is 2, so grade must be at least 4. The
				// loop stops at the first matching row.
				if(curAwake == iLevel)
				{
					//강화 & 재료 확인
					bCan = (grade >= iLevel * 2)
							&& (AccountInfo.instance.GetAwakenStone(eCon, 1) >= resHeroAwake.data[i].LowStone)
							&& (AccountInfo.instance.GetAwakenStone(eCon, 2) >= resHeroAwake.data[i].MediumStone)
							&& (AccountInfo.instance.GetAwakenStone(eCon, 3) >= resHeroAwake.data[i].HighStone)
							&& (AccountInfo.instance.account.Gold >= resHeroAwake.data[i].Gold);
							
		           	
					break;
				}
			}
		}
		
		return bCan;
	}

    

    /// <summary>
    /// Stays null until the first AddDeadDropItem call.
    /// </summary>
    public List<int> ListDeadDropEff;
    /// <summary>
    /// Appends the drop effect index with no duplicate check, so repeated calls record repeated
    /// drops.
    /// </summary>
    public void AddDeadDropItem(int iEffIndex)
    {
        if (ListDeadDropEff == null)
            ListDeadDropEff = new List<int>();

        ListDeadDropEff.Add(iEffIndex);
    }

    public int GetTotalSkillPoint()
    {
        // Example: grade 6, awakening 2 and transcend level 3 give 30 + 20 + 3 = 53.
        return (grade * 5 + awakening * 10 + transcendLevel);
    }
	
    //파워 계산
    public int GetTotalPower()
    {
        // The birth grade used here comes from the creature resource's Grade, not from the index
        // digit. Transcend levels are added onto level as X3. Only the active SlotNum's equipment
        // power is added.
        ResCreature rescreature = ResourceManager.instance.GetResCreature(heroIndex);
        //영웅 기본 파워 
        double total_power = GetHeroPower(rescreature.Grade, grade, level + transcendLevel, awakening, GetTotalStatMasteryPoints(), isDK, DeathKnightLevel);
        //코스튬 제외, 장비 파워만 계산
        for (int j = (int)eITEMSLOT.slot_weapon; j <= (int)eITEMSLOT.slot_accesory; ++j)
        {
            eITEMSLOT eSlot = (eITEMSLOT)j;
            EquipmentInfo Equipment = GetEquipmentInfo(eSlot, SlotNum);
            if (Equipment != null)
            total_power += Equipment.GetPower();
        }
        
        // The double total is narrowed to float and rounded to the nearest int.
        return Mathf.RoundToInt((float)total_power);
    }

	#region StatMastery
	public float GetStatMasteryValue(UnitStat.EUnitStat stat)
	{
		// Every stat-mastery accessor returns 0, false or does nothing when the helper is null.
		if(null == _statMasteryInfo)
			return 0.0f;

		return _statMasteryInfo.GetValue(stat);
	}
	
	public float GetStatMasteryPoint(int order)
	{
		if(null == _statMasteryInfo)
			return 0.0f;

		return _statMasteryInfo.GetPoint(order);
	}

	public bool HasPotentailForUpgradingStatMastery()
	{
		// True only when the constructor produced a stat-mastery helper.
		return (null != _statMasteryInfo);
	}

	/// <summary>
	/// HeroMaxLevel[6-1] is the level cap at grade 6, so the hero needs at least 3 awakenings and
	/// that level.
	/// </summary>
	public bool HasGrownEnoughToUpgradeStatMastery()
	{
		//3각성이상, 6등급 최대 레벨 이상
		return (3 <= awakening
				&& level >= Utility.Game.HeroMaxLevel[6-1]);
	}

	public bool HasEnoughConditionsForStatMastery()
	{
		return (HasPotentailForUpgradingStatMastery() && HasGrownEnoughToUpgradeStatMastery());
	}

	public bool HasReachedMaxStatMastery()
	{
		if(null == _statMasteryInfo)
			return false;

		return _statMasteryInfo.DoAllStatsHaveMaxPoints();
	}

	/// <summary>
	/// HasEnoughConditionsForStatMastery already rules out a null helper, which is why it can be
	/// dereferenced directly below.
	/// </summary>
	public bool CanUpgradeStatMastery()
	{
		if(!HasEnoughConditionsForStatMastery())
			return false;				

		return !_statMasteryInfo.DoAllStatsHaveMaxPoints();
	}

	//초기 능력치 
	public void InitStatMasteryDatas(int[] stats)
	{
		// Without a helper the initial stats are discarded.
		if(null == _statMasteryInfo)
			return;						

		_statMasteryInfo.Initialize(stats);
	}

	public void SetStatMasteryDatas(int lucky, int[] pointGaps, int[] stats)
	{
		if(null == _statMasteryInfo)
			return;						

		_statMasteryInfo.SetDatas(lucky, pointGaps, stats);	
	}
	
	/// <summary>
	/// Used both as power input X5 (X7 for death knights) and as the final tie-break in every
	/// comparer.
	/// </summary>
	public int GetTotalStatMasteryPoints()
	{
		if(null == _statMasteryInfo)
			return 0;

		return _statMasteryInfo.GetTotalPoints();
	}
	#endregion // StatMastery
	
	#region Sort Function
	//영웅 강화 정렬 : 위에서부터 강화단계, 데스나이트레벨, 레벨, 초월레벨, 각성, 영웅index 순서.
	//공유장비 설정된 영웅 가장 위, 방어 파티에 등록된 영웅, 잠금된 영웅 순 
	public static int CompareGradeFunc(HeroInfo h1, HeroInfo h2)
	{
		//나에게 공유 중인 장비 영웅 HeroUID.
		if (h1.uid == AccountInfo.instance.account.SharedHeroUID && h2.uid != AccountInfo.instance.account.SharedHeroUID)
			return -1;
		else if (h1.uid != AccountInfo.instance.account.SharedHeroUID && h2.uid == AccountInfo.instance.account.SharedHeroUID)
			return 1;
		//방어 파티 체크
		if (AccountInfo.instance.Arena.IsHeroInDefParty(h1.uid) == true && AccountInfo.instance.Arena.IsHeroInDefParty(h2.uid) == false)
			return -1;
		else if (AccountInfo.instance.Arena.IsHeroInDefParty(h1.uid) == false && AccountInfo.instance.Arena.IsHeroInDefParty(h2.uid) == true)
			return 1;
		//잠금 여부
		if (h1.IsHoldHero == true && h2.IsHoldHero == false)
			return -1;
		else if (h2.IsHoldHero == true && h1.IsHoldHero == false)
			return 1;
		//강화
		if (h1.grade > h2.grade)
			return -1;
		else if (h1.grade < h2.grade)
			return 1;
		//데스나이트레벨
		if (h1.DeathKnightLevel > h2.DeathKnightLevel)
			return -1;
		else if (h1.DeathKnightLevel < h2.DeathKnightLevel)
			return 1;
		//영웅레벨
		if (h1.level > h2.level)
			return -1;
		else if (h1.level < h2.level)
			return 1;
		//초월레벨
		if (h1.transcendLevel > h2.transcendLevel)
			return -1;
		else if (h1.transcendLevel < h2.transcendLevel)
			return 1;
		//각성
		if (h1.awakening > h2.awakening)
			return -1;
		else if (h1.awakening < h2.awakening)
			return 1;
		//영웅index순
		if (h1.heroIndex > h2.heroIndex)
			return -1;
		else if (h1.heroIndex < h2.heroIndex)
			return 1;
		//능력치 강화순
		int TotalSMPoint1 = h1.GetTotalStatMasteryPoints();
		// Comparers return -1 to place h1 first, so every key sorts in descending order. Here the
		// keys run: shared-equipment hero, arena defense party, lock, then grade and the rest. The
		// result is 0 only when all keys tie.
		int TotalSMPoint2 = h2.GetTotalStatMasteryPoints();
		if (TotalSMPoint1 > TotalSMPoint2)
			return -1;
		else if (TotalSMPoint1 < TotalSMPoint2)
			return 1;
		//그래도 같으면 set
		return 0;
	}
	
	//영웅 종족 정렬 : 위에서부터 종족, 데스나이트레벨, 강화단계, 영웅레벨, 초월레벨, 각성, 영웅index 순서.
	public static int CompareRaceFunc(HeroInfo h1, HeroInfo h2)
	{
		// The creature resources must exist for both heroes, since Race is read from them
		// directly. A higher race enum value sorts first.
		ResCreature res1 = ResourceManager.instance.GetResCreature(h1.heroIndex);
		ResCreature res2 = ResourceManager.instance.GetResCreature(h2.heroIndex);
		
		//종족.
		int nRaceValue1 = (int)res1.Race;
		int nRaceValue2 = (int)res2.Race;
		if (nRaceValue1 > nRaceValue2)
			return -1;
		else if (nRaceValue1 < nRaceValue2)
			return 1;
		//데스나이트레벨
		if (h1.DeathKnightLevel > h2.DeathKnightLevel)
			return -1;
		else if (h1.DeathKnightLevel < h2.DeathKnightLevel)
			return 1;
		//others
		if (h1.grade > h2.grade)
			return -1;
		else if (h1.grade < h2.grade)
			return 1;
		if (h1.level > h2.level)
			return -1;
		else if (h1.level < h2.level)
			return 1;
		if (h1.transcendLevel > h2.transcendLevel)
			return -1;
		else if (h1.transcendLevel < h2.transcendLevel)
			return 1;
		if (h1.awakening > h2.awakening)
			return -1;
		else if (h1.awakening < h2.awakening)
			return 1;
		//영웅index순
		if (h1.heroIndex > h2.heroIndex)
			return -1;
		else if (h1.heroIndex < h2.heroIndex)
			return 1;
		//능력치 강화순
		int TotalSMPoint1 = h1.GetTotalStatMasteryPoints();
		int TotalSMPoint2 = h2.GetTotalStatMasteryPoints();
		if (TotalSMPoint1 > TotalSMPoint2)
			return -1;
		else if (TotalSMPoint1 < TotalSMPoint2)
			return 1;
		//그래도 같으면 set
		return 0;
	}
	
	//영웅 합성 정렬 : 위에서부터 잠금, 투사, 데스나이트레벨, 레벨, 초월레벨, 각성, 영웅index순
	public static int CompareHeroCombineFunc(HeroInfo h1, HeroInfo h2)
	{
		//잠금 여부
		if (h1.IsHoldHero == true && h2.IsHoldHero == false)
			return -1;
		else if (h2.IsHoldHero == true && h1.IsHoldHero == false)
			return 1;
		//투사
		if (h1.grade > h2.grade)
			return -1;
		else if (h1.grade < h2.grade)
			return 1;
		//데스나이트레벨
		if (h1.DeathKnightLevel > h2.DeathKnightLevel)
			return -1;
		else if (h1.DeathKnightLevel < h2.DeathKnightLevel)
			return 1;
		//레벨
		if (h1.level > h2.level)
			return -1;
		else if (h1.level < h2.level)
			return 1;
		//초월레벨
		if (h1.transcendLevel > h2.transcendLevel)
			return -1;
		else if (h1.transcendLevel < h2.transcendLevel)
			return 1;
		//각성
		if (h1.awakening > h2.awakening)
			return -1;
		else if (h1.awakening < h2.awakening)
			return 1;
		//영웅index순
		if (h1.heroIndex > h2.heroIndex)
			return -1;
		else if (h1.heroIndex < h2.heroIndex)
			return 1;
		//능력치 강화순
		int TotalSMPoint1 = h1.GetTotalStatMasteryPoints();
		// The lock flag sorts first here, with no shared-hero or defense-party checks ahead of it.
		int TotalSMPoint2 = h2.GetTotalStatMasteryPoints();
		if (TotalSMPoint1 > TotalSMPoint2)
			return -1;
		else if (TotalSMPoint1 < TotalSMPoint2)
			return 1;
		//그래도 같으면 set
		return 0;
	}
	
	//영웅 강화 정렬 : 위에서부터 레벨, 초월레벨, 데스나이트레벨, 강화단계, 각성, 영웅 index 순서
	public static int CompareLevelFunc(HeroInfo h1, HeroInfo h2)
	{
		// Starts at level, so heroes sort by level before grade, the reverse of the grade
		// comparer.
		if (h1.level > h2.level)
			return -1;
		else if (h1.level < h2.level)
			return 1;
		if (h1.transcendLevel > h2.transcendLevel)
			return -1;
		else if (h1.transcendLevel < h2.transcendLevel)
			return 1;
		//데스나이트레벨
		if (h1.DeathKnightLevel > h2.DeathKnightLevel)
			return -1;
		else if (h1.DeathKnightLevel < h2.DeathKnightLevel)
			return 1;
		if (h1.grade > h2.grade)
			return -1;
		else if (h1.grade < h2.grade)
			return 1;
		if (h1.awakening > h2.awakening)
			return -1;
		else if (h1.awakening < h2.awakening)
			return 1;
		if (h1.heroIndex > h2.heroIndex)
			return -1;
		else if (h1.heroIndex < h2.heroIndex)
			return 1;
		//능력치 강화순
		int TotalSMPoint1 = h1.GetTotalStatMasteryPoints();
		int TotalSMPoint2 = h2.GetTotalStatMasteryPoints();
		if (TotalSMPoint1 > TotalSMPoint2)
			return -1;
		else if (TotalSMPoint1 < TotalSMPoint2)
			return 1;
		//그래도 같으면 set
		return 0;
	}

	//영웅 강화 정렬 : 위에서부터 영웅생성등급, 데스나이트레벨, 강화단계, 레벨, 초월레벨, 각성, 영웅 index 순서
	//공유장비 설정된 영웅 가장 위, 방어 파티에 등록된 영웅, 잠금된 영웅 순 
	public static int CompareHeroBirthGradeFunc(HeroInfo h1, HeroInfo h2)
	{
		//나에게 공유 중인 장비 영웅 HeroUID.
		if (h1.uid == AccountInfo.instance.account.SharedHeroUID && h2.uid != AccountInfo.instance.account.SharedHeroUID)
			return -1;
		else if (h1.uid != AccountInfo.instance.account.SharedHeroUID && h2.uid == AccountInfo.instance.account.SharedHeroUID)
			return 1;
		//방어 파티 체크
		if (AccountInfo.instance.Arena.IsHeroInDefParty(h1.uid) == true && AccountInfo.instance.Arena.IsHeroInDefParty(h2.uid) == false)
			return -1;
		else if (AccountInfo.instance.Arena.IsHeroInDefParty(h1.uid) == false && AccountInfo.instance.Arena.IsHeroInDefParty(h2.uid) == true)
			return 1;
		//잠금 여부
		if (h1.IsHoldHero == true && h2.IsHoldHero == false)
			return -1;
		else if (h2.IsHoldHero == true && h1.IsHoldHero == false)
			return 1;
		//생성등급
		int h1HeroBirthGrade = GetHeroBirthGrade(h1.heroIndex);
		// Birth grade comes from the index digit. It is compared after the same shared-hero,
		// defense-party and lock checks used by CompareGradeFunc.
		int h2HeroBirthGrade = GetHeroBirthGrade(h2.heroIndex);
		if (h1HeroBirthGrade > h2HeroBirthGrade)
			return -1;
		else if (h1HeroBirthGrade < h2HeroBirthGrade)
			return 1;
		//데스나이트레벨
		if (h1.DeathKnightLevel > h2.DeathKnightLevel)
			return -1;
		else if (h1.DeathKnightLevel < h2.DeathKnightLevel)
			return 1;
		//강화
		if (h1.grade > h2.grade)
			return -1;
		else if (h1.grade < h2.grade)
			return 1;
		//레벨
		if (h1.level > h2.level)
			return -1;
		else if (h1.level < h2.level)
			return 1;
		//초월레벨
		if (h1.transcendLevel > h2.transcendLevel)
			return -1;
		else if (h1.transcendLevel < h2.transcendLevel)
			return 1;
		//각성
		if (h1.awakening > h2.awakening)
			return -1;
		else if (h1.awakening < h2.awakening)
			return 1;
		//영웅index순
		if (h1.heroIndex > h2.heroIndex)
			return -1;
		else if (h1.heroIndex < h2.heroIndex)
			return 1;
		//능력치 강화순
		int TotalSMPoint1 = h1.GetTotalStatMasteryPoints();
		int TotalSMPoint2 = h2.GetTotalStatMasteryPoints();
		if (TotalSMPoint1 > TotalSMPoint2)
			return -1;
		else if (TotalSMPoint1 < TotalSMPoint2)
			return 1;
		//그래도 같으면 set
		return 0;
	}
	//영웅 강화 정렬 : 위에서부터 데스나이트레벨, 강화단계, 레벨, 초월레벨, 각성, 영웅 index 순서
	public static int CompareDKLevelFunc(HeroInfo h1, HeroInfo h2)
	{
		// Starts at the death-knight level, with no account-state checks, so it does not read the
		// AccountInfo singleton.
		if (h1.DeathKnightLevel > h2.DeathKnightLevel)
			return -1;
		else if (h1.DeathKnightLevel < h2.DeathKnightLevel)
			return 1;
	
		if (h1.grade > h2.grade)
			return -1;
		else if (h1.grade < h2.grade)
			return 1;
		if (h1.level > h2.level)
			return -1;
		else if (h1.level < h2.level)
			return 1;
		if (h1.transcendLevel > h2.transcendLevel)
			return -1;
		else if (h1.transcendLevel < h2.transcendLevel)
			return 1;
		if (h1.awakening > h2.awakening)
			return -1;
		else if (h1.awakening < h2.awakening)
			return 1;
		if (h1.heroIndex > h2.heroIndex)
			return -1;
		else if (h1.heroIndex < h2.heroIndex)
			return 1;
		//능력치 강화순
		int TotalSMPoint1 = h1.GetTotalStatMasteryPoints();
		int TotalSMPoint2 = h2.GetTotalStatMasteryPoints();
		if (TotalSMPoint1 > TotalSMPoint2)
			return -1;
		else if (TotalSMPoint1 < TotalSMPoint2)
			return 1;
		//그래도 같으면 set
		return 0;
	}
	#endregion //Sort Function

	
	//HeroPower 산출 연산
    //X1 : 생성등급별 기본값
    //X2 : Grade
    //X3 : Level (초월 레벨 포함)
    //X4 : 각성
    //X5 : 능력치 강화 포인트 총합
	//일반영웅 성장치 : (300*X1*(0.95^(X2-1)))*(1.008^(((5*(X2^2))-(6*X2))+X3)*(1.05^X4)*(1+0.2*(X5/500))
	//데스나이트 성장치 : (300*X1*(0.95^(X2-1)))*(1.008^(((5*(X2^2))-(6*X2))+(X3+2*(X4-1)))*(1.05^X5)*X6*(1+0.2*(X7/500))
	public static float[] HeroPowerValues;
	/// <summary>
	/// Both arrays are indexed by birth grade. They must be filled, and long enough for that grade,
	/// before GetHeroPower runs, or the lookup throws.
	/// </summary>
	public static float[] DKPowerValues;
    public static double GetHeroPower(int birth_grade, int grade, int level, int awaken, int masteryPoint, bool isDK, int dkLevel)
    {
		// The death-knight array fills X1..X7 in the order of deathknight_expr: base, grade,
		// level, death-knight level, awakening, death-knight multiplier and mastery.
		if(isDK)
	        return Utility.MathEvaluator.EvaluatePower(deathknight_expr,
                new float[] { HeroPowerValues[birth_grade], grade, level, dkLevel, awaken, DKPowerValues[birth_grade], masteryPoint } );

        // The ordinary array fills X1..X5 as listed in hero_expr: base, grade, level, awakening
        // and mastery.
        return Utility.MathEvaluator.EvaluatePower(hero_expr,
                new float[] { HeroPowerValues[birth_grade], grade, level, awaken, masteryPoint } );
    }
}
