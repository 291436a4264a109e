/*
 * Holds one piece of equipment: a main option, four bonus options and an optional spell option,
 * each an option/value pair kept in CryptoFloat fields, plus an enchant level and a sealed state.
 * Grade, set number and slot are not stored but read from digits of the resource index. The
 * options feed GetBonusGrade, GetPower and the display strings. GetPower hands the grades to the
 * static GetEquipPower, which evaluates a text expression using the static ItemPowerValues and
 * SpellPowerValues tables, so those tables must be filled before any power is requested. Four
 * static comparers order equipment lists, each putting new items ahead of others after any
 * held-item check.
 */
using System;
using Is = Utility.Is;
using Go = Utility.Go;

// 장비옵션 구조체
public class EquipmentOptionInfo
{
	/// <summary>
	/// Option code and value are both held as floats, and the code is cast to int and then to
	/// eITEMOPTION on read, so codes must be whole numbers.
	/// </summary>
	private CryptoFloat Option	= new CryptoFloat(EquipmentInfo.StringKey.MainOption,  0.0f);
	private CryptoFloat Value	= new CryptoFloat(EquipmentInfo.StringKey.MainValue,   0.0f);

	public eITEMOPTION option
	{
		get { return (eITEMOPTION)(int)Option.value; }
	}

	public float value
	{
		get { return Value.value; }
	}

	/// <summary>
	/// Both fields are private, so this is the only way to write them, and they are always replaced
	/// together.
	/// </summary>
	public void SetOptionValue(int option, float value)
	{
		Option.value = option;
		Value.value = value;
	}
}

// 장비별 정보
public class EquipmentInfo : ItemInfo
{
	/// <summary>
	/// 10800 seconds is three hours, and it is compared against Unity's realtimeSinceStartup in
	/// isRecentUnEquip.
	/// </summary>
	public static float RecentCheckTime = 10800f;		// 장비 해제 후 최근 해제 장비로 간주되는 시간(초)

	// 옵션정보
	private EquipmentOptionInfo MainOption = new EquipmentOptionInfo();
	/// <summary>
	/// The constructor fills every slot, and GetPower reads slots 0 to 3 directly, so it relies on
	/// NumBonusOption being 4.
	/// </summary>
	private EquipmentOptionInfo [] BonusOption	= new EquipmentOptionInfo[NumBonusOption]; // 최대값으로 생성하자! 
	public  ResSpellOption	Spell = null;

	public static readonly int NumBonusOption = 4;

	// 강화정보 저장키
	public static class StringKey
	{
		public static readonly string SpellIndex				= "EI_SpellIndex";
		public static readonly string MainValue				= "EI_MainValue";
		public static readonly string MainOption				= "EI_MainOption";
		public static readonly string Grade						= "EI_Grade";
		public static readonly string Enchant					= "EI_Enchant";
		public static readonly string Seal						= "EI_SEAL";
	}

	private CryptoFloat Enchant = new CryptoFloat(StringKey.Enchant, 0.0f);

	// 강화 단계
	public int		enchant
	{
		// The enchant level is stored as a float and truncated to int on read.
		get	{ return (int)Enchant.value; }
		set	{ Enchant.value = value; }
	}
	// 해당 장비의 등급
	public int		grade
	{
		// The grade is the thousands digit of the index: index 31425 gives 31 % 10 = 1.
		get	{ return ((this.index / 1000) % 10); }
	}
	public static int		GetItemGrade(System.Int32 InIndex)
	{
		return ((int)(InIndex / 1000) % 10);
	}
	// 세트 번호
	public int		setNumber
	{
		// The set number is the hundreds and tens digits: 31425 % 1000 = 425, and 425 / 10 = 42.
		get	{ return ((this.index % 1000) / 10); }
	}
	public static int		GetItemSetNumber(System.Int32 InIndex)
	{
		return ((int)(InIndex % 1000) / 10);
	}
	// 슬롯번호
	public eITEMSLOT		slot
	{
		// The slot is the units digit, so 31425 gives slot 5.
		get	{ return (eITEMSLOT)(index % 10); }
	}
	// 이름
	public override string		name
	{
		get
		{
			// With a spell, the name is built from both the item name and the spell name by
			// Utility.Game.GetItemNameWithSpell.
			if(Spell != null)	return Utility.Game.GetItemNameWithSpell(resItem.Name, Spell.Name);
			return resItem.Name;
		}
	}

	// 장착 중 인지
	private bool bIsEquip = false;
	public bool isEquip 
	{
		get { return bIsEquip; }
		set
		{
			bIsEquip = value;
			// Equipping clears the unequip time, so a later isRecentUnEquip check cannot rely on a
			// stale timestamp.
			if( bIsEquip ) fUnEquipTime = 0.0f;
		}
	}

	// 장착 출착 시간
	private float fUnEquipTime = 0f;
	public void UnEquip()
	{
		isEquip = false;
		// This records seconds since app start, which is the same clock isRecentUnEquip compares
		// against.
		fUnEquipTime = UnityEngine.Time.realtimeSinceStartup;
	}

	public bool isRecentUnEquip
	{
		get
		{
			// The result is true only while unequipped, after UnEquip has stamped a time, and
			// within RecentCheckTime of it. An item unequipped at 100 s stays recent until just
			// before 10900 s.
			if (isEquip)
				return false;
			else if (fUnEquipTime > 0f && (fUnEquipTime + RecentCheckTime) > UnityEngine.Time.realtimeSinceStartup)
				return true;

			return false;
		}
	}

	public bool isNew = false;

	private EquipmentOptionInfo SpellOption = null;
	public	bool			isHold = false;		// 보유중인 스펠스톤 있을 시 true

	//봉인 장비 관련
	private CryptoFloat		SealState = new CryptoFloat(StringKey.Seal, 0f);
	public bool isSeal
	{
		// Any positive stored value reads as sealed, and the setter only ever stores 1 or 0.
		get { return SealState.value > 0f; }
		set
		{
			if (value)
				SealState.value = 1f;
			else
				SealState.value = 0f;
		}
	}

	public EquipmentInfo(System.Int64 InUID, System.Int32 iResIndex) : base(InUID, iResIndex)
	{
		// This loop fills every bonus slot so GetBonusGrade, GetBonusOption and GetPower never
		// meet a null entry.
		int iIndex = 0;
		for( ; iIndex < NumBonusOption; ++iIndex )
			BonusOption[iIndex] = new EquipmentOptionInfo();
	}

	/// <summary>
	/// 장착 장비에 해당하는 메인옵션 돌려주기
	/// </summary>
	/// <returns></returns>
	public EquipmentOptionInfo GetMainOption()
	{
		return MainOption;
	}
		
	public float GetRealMainOptionValue()
	{
		// The result is the main value plus the spell value, and GetSpellOptionValue yields 0 when
		// no spell option has been set.
		return MainOption.value + GetSpellOptionValue();
	}

	/// <summary>
	/// 보너스 옵션으로 Grade 를 구하는 로직. 주로 Equipment 에서 사용한다.
	/// </summary>
	/// <returns></returns>
	public int GetBonusGrade()
	{
		int iGrade = 0;

		// The loop sums all four bonus slots. A PREVIEW_GRADE option adds its own value, truncated
		// to int, while any other option is converted to a grade by ResourceManager.GetBonusGrade.
		for( int i = 0; i < NumBonusOption; ++i )
		{
			if (BonusOption[i].option == eITEMOPTION.PREVIEW_GRADE) 
			{
				iGrade += (int)BonusOption [i].value;
			}
			else 
			{
				iGrade += Singleton<ResourceManager>.instance.GetBonusGrade (BonusOption [i].option, BonusOption [i].value);
			}
		}

		return iGrade;
	}
		
	/// <summary>
	/// 장착 장비에 해당하는 보너스옵션개수만큼에 옵션을 돌려줄 함수
	/// </summary>
	/// <param name="iIndex"></param>
	/// <returns></returns>
	public EquipmentOptionInfo GetBonusOption( int iIndex)
	{
		// There is no range check, so iIndex must be 0 to NumBonusOption - 1 or the array access
		// throws.
		return BonusOption[iIndex];
	}
		
	public float GetSpellOptionValue()
	{
		if (null == SpellOption)
			return 0;

		return SpellOption.value;
	}

	public void SetSpellOption(System.Int32 spell_index, System.Int32 option, float value)
	{
		Spell = Singleton<ResourceManager>.instance.GetResSpellOption(spell_index);
		// Spell is assigned before this check, so a failed lookup leaves Spell null and
		// SpellOption as it was.
		if(Spell == null) return;

		// SpellOption stays null until the first successful spell, which is how
		// GetSpellOptionValue and both display methods tell that there is no spell.
		if (null == SpellOption)
			SpellOption = new EquipmentOptionInfo();

		SpellOption.SetOptionValue (option, value);
	}
		
	public string GetMainOptionValueName()
	{
		float main_value = MainOption.value;

		// sharedSB is a shared builder, so it is emptied before use and emptied again after the
		// string is taken.
		Utility.Game.sharedSB.Length = 0;

		// The main value is formatted with false as the last argument, whereas the Fake variant
		// passes true.
		Utility.Game.sharedSB.Append( Utility.Game.GetDisplayItemOptionValue(MainOption.option, main_value, false) );
		if(SpellOption != null)
		{
			eITEMOPTION opt = SpellOption.option;
			// The spell suffix is appended as a space, '(', str_plus, the value, then ')'.
			Utility.Game.sharedSB.Append( Utility.Game.stringSpace );
			Utility.Game.sharedSB.Append( '(' );
			Utility.Game.sharedSB.Append( Utility.MathEvaluator.str_plus );
			// For flat options the value is rounded to one decimal with default formatting: 12.34
			// becomes 123 and then 12.3, and a whole 12.0 prints as 12.
			if(	opt == eITEMOPTION.ATK || 
				opt == eITEMOPTION.DEF || 
				opt == eITEMOPTION.HP  || 
				opt == eITEMOPTION.FIGHTBACK	|| 
				opt == eITEMOPTION.HP_REGEN )
			{
				int value = UnityEngine.Mathf.RoundToInt(SpellOption.value*10);
				Utility.Game.sharedSB.Append( (value * 0.1f).ToString() );
			}
			else if( opt == eITEMOPTION.ATK_SPEED || opt == eITEMOPTION.MP_REGEN)
			{
				// ATK_SPEED and MP_REGEN round the same way but always show one decimal, so 2
				// prints as 2.0. Every other option prints as a percentage with one decimal, so
				// 0.125 gives 12.5%.
				int value = UnityEngine.Mathf.RoundToInt(SpellOption.value * 10);
				Utility.Game.sharedSB.Append( (value * 0.1f).ToString("f1") );
			}
			else
				Utility.Game.sharedSB.Append( SpellOption.value.ToString("0.0%") );

			Utility.Game.sharedSB.Append( ')' );			
		}

		string strOptionValue = Utility.Game.sharedSB.ToString ();
		Utility.Game.sharedSB.Length = 0;

		return strOptionValue;
	}

	public string GetMainOptionValueNameFake(bool isSeal)
	{

		// Here the main value comes from ResourceManager.GetItemMainStatValue for this grade,
		// enchant and main option with the given seal flag, not from the stored MainOption value.
		// The parameter hides the isSeal property.
		float main_value = Singleton<ResourceManager>.instance.GetItemMainStatValue( grade, enchant, MainOption.option, isSeal);

		Utility.Game.sharedSB.Length = 0;

		Utility.Game.sharedSB.Append( Utility.Game.GetDisplayItemOptionValue(MainOption.option, main_value, true) );
		// The spell suffix is built exactly as in GetMainOptionValueName.
		if(SpellOption != null)
		{
			eITEMOPTION opt = SpellOption.option;
			Utility.Game.sharedSB.Append( Utility.Game.stringSpace );
			Utility.Game.sharedSB.Append( '(' );
			Utility.Game.sharedSB.Append( Utility.MathEvaluator.str_plus );
			if(	opt == eITEMOPTION.ATK || 
				opt == eITEMOPTION.DEF || 
				opt == eITEMOPTION.HP  || 
				opt == eITEMOPTION.FIGHTBACK	|| 
				opt == eITEMOPTION.HP_REGEN )
			{
				int value = UnityEngine.Mathf.RoundToInt(SpellOption.value*10);
				Utility.Game.sharedSB.Append( (value * 0.1f).ToString() );
			}
			else if( opt == eITEMOPTION.ATK_SPEED || opt == eITEMOPTION.MP_REGEN)
			{
				int value = UnityEngine.Mathf.RoundToInt(SpellOption.value * 10);
				Utility.Game.sharedSB.Append( (value * 0.1f).ToString("f1") );
			}
			else
				Utility.Game.sharedSB.Append( SpellOption.value.ToString("0.0%") );

			Utility.Game.sharedSB.Append( ')' );
		}

		string strOptionValue = Utility.Game.sharedSB.ToString ();
		Utility.Game.sharedSB.Length = 0;
			
		return strOptionValue;
	}
		
	public double GetPower()
	{
		// The spell grade is None when no spell is set, and each bonus slot is turned into a grade
		// by ResourceManager.GetBonusGrade before being passed on.
		return GetEquipPower(	isSeal,
			grade,
			enchant, 
			(int)((Spell != null) ? Spell.Grade : ResSpellOption.eSpellGrade.None),
			Singleton<ResourceManager>.instance.GetBonusGrade (BonusOption [0].option, BonusOption [0].value),
			Singleton<ResourceManager>.instance.GetBonusGrade (BonusOption [1].option, BonusOption [1].value),
			Singleton<ResourceManager>.instance.GetBonusGrade (BonusOption [2].option, BonusOption [2].value),
			Singleton<ResourceManager>.instance.GetBonusGrade (BonusOption [3].option, BonusOption [3].value));
	}

	/// <summary>
	/// 이 장비에 스펠을 강화할 수 있는지 판별.(더 좋은 스펠 창 문구 확인용)
	/// </summary>
	/// <returns><c>true</c>, if can enchant better spell was issed, <c>false</c> otherwise.</returns>
	public bool IsCanEnchantBetterSpell()
	{
		// Unequipped items always report false.
		if (false == isEquip)
			return false;

		// 스펠이 없을 때 체크
		if (null == Spell)
		{
			// Without a spell, six stone indices are checked: 31000, plus 0 to 5000 in steps of
			// 1000, plus the main option code minus 1. Main option 3 therefore checks 31002, 32002
			// and so on up to 36002.
			eITEMOPTION nMainOption = MainOption.option;
			int iBase = 31000;
			int iOption = (int)nMainOption - 1;

			for( int i=0; i<6000; i+=1000 )
			{
				int iIndex = iBase + i + iOption;
				if( 0 < Singleton<AccountInfo>.instance.GetSpellStoneCount(iIndex) )
					return true;
			}
		}
		else
		{
			// 최고 등급일시 리턴
			if (ResSpellOption.eSpellGrade.MAX == Spell.Grade)
				return false;

			// With a spell below MAX, the five indices from Spell.Index + 1000 to Spell.Index +
			// 5000 are checked, and owning a stone of any of them returns true.
			for (int i = 1; i < 6; i++)
			{
				// 1 ~ 5단계 Spell 중 강화가능한 Spell이 있는지 판별
				int iIndex = Spell.Index + i * 1000;
				if (0 < Singleton<AccountInfo>.instance.GetSpellStoneCount(iIndex))
					return true;
			}
		}

		return false;
	}

	#region -- Sort Function
	/// <summary>
	/// 아이템 정렬 펑션 (낮은 등급 -> 높은 등급)으로 솔트함
	/// </summary>
	/// <param name="e1">E1.</param>
	/// <param name="e2">E2.</param>
	public static int CompareGradeFuncLower(EquipmentInfo e1, EquipmentInfo e2)
	{
		// The order is new items first, then higher grade, higher enchant, lower slot and higher
		// index, and 0 is returned only when all of these tie.
		if (e1.isNew && !e2.isNew)
			return -1;

		if (e2.isNew && !e1.isNew)
			return 1;

		if (e1.grade > e2.grade)
			return -1;

		if (e1.grade < e2.grade)
			return 1;

		if (e1.enchant > e2.enchant)
			return -1;

		if (e1.enchant < e2.enchant)
			return 1;

		if (e1.slot < e2.slot)
			return -1;

		if (e1.slot > e2.slot)
			return 1;

		if (e1.index > e2.index)
			return -1;

		if (e1.index < e2.index)
			return 1;

		return 0;
	}

	/// <summary>
	/// 아이템 정렬 펑션 (높은 등급 -> 낮은 등급)으로 솔트함
	/// </summary>
	/// <param name="e1">E1.</param>
	/// <param name="e2">E2.</param>
	public static int CompareGradeFuncUpper(EquipmentInfo e1, EquipmentInfo e2)
	{
		// This matches CompareGradeFuncLower except that grade is ascending, so lower grades sort
		// first.
		if (e1.isNew && !e2.isNew)
			return -1;

		if (e2.isNew && !e1.isNew)
			return 1;

		if (e1.grade < e2.grade)
			return -1;

		if (e1.grade > e2.grade)
			return 1;

		if (e1.enchant > e2.enchant)
			return -1;

		if (e1.enchant < e2.enchant)
			return 1;

		if (e1.slot < e2.slot)
			return -1;

		if (e1.slot > e2.slot)
			return 1;

		if (e1.index > e2.index)
			return -1;

		if (e1.index < e2.index)
			return 1;
		
		return 0;
	}

	/// <summary>
	/// 장비 종류별 정렬 펑션
	/// </summary>
	/// <param name="e1">E1.</param>
	/// <param name="e2">E2.</param>
	public static int CompareEquipType(EquipmentInfo e1, EquipmentInfo e2)
	{
		// The order is new items first, then slot ascending, then grade, enchant and index
		// descending.
		if (e1.isNew && !e2.isNew)
			return -1;

		if (e2.isNew && !e1.isNew)
			return 1;

		if (e1.slot < e2.slot)
			return -1;

		if (e1.slot > e2.slot)
			return 1;

		if (e1.grade > e2.grade)
			return -1;

		if (e1.grade < e2.grade)
			return 1;

		if (e1.enchant > e2.enchant)
			return -1;

		if (e1.enchant < e2.enchant)
			return 1;

		if (e1.index > e2.index)
			return -1;

		if (e1.index < e2.index)
			return 1;
		
		return 0;
	}

	/// <summary>
	/// 아이템 정렬 펑션 (높은 강화도 -> 낮은 강화도)으로 솔트함 (강화화면에서 사용됨)
	/// </summary>
	/// <param name="e1">E1.</param>
	/// <param name="e2">E2.</param>
	public static int CompareEnchantFuncUpper(EquipmentInfo e1, EquipmentInfo e2)
	{
		// Held items go last before anything else is compared. After that come new items first,
		// then higher grade, but lower enchant, lower slot and lower index first.
		if (e1.isHold && !e2.isHold)
			return 1;

		if (e2.isHold && !e1.isHold)
			return -1;

		if (e1.isNew && !e2.isNew)
			return -1;

		if (e2.isNew && !e1.isNew)
			return 1;
		
		if (e1.grade > e2.grade)
			return -1;
		
		if (e1.grade < e2.grade)
			return 1;

		if (e1.enchant > e2.enchant)
			return 1;

		if (e1.enchant < e2.enchant)
			return -1;
		
		if (e1.slot < e2.slot)
			return -1;
		
		if (e1.slot > e2.slot)
			return 1;
		
		if (e1.index > e2.index)
			return 1;
		
		if (e1.index < e2.index)
			return -1;

		return 0;
	}
	#endregion

	/// <summary>
	/// GetEquipPower indexes these tables by grade and spell grade, so they must be assigned and
	/// long enough before any power is computed.
	/// </summary>
	public static float[] ItemPowerValues;
	public static float[] SpellPowerValues;

	/// <summary>
	/// Utility.MathEvaluator.EvaluatePower evaluates this string with the value array built in
	/// GetEquipPower.
	/// </summary>
	public static string equip_expr = "(10*X1*(1.118^X2))+(9.3*(X4+X5+X6+X7))+(3.4*X3)";
	/// <summary>
	/// The sealed expression differs only in its first coefficient, 11 instead of 10.
	/// </summary>
	public static string equip_expr_sealed = "(11*X1*(1.118^X2))+(9.3*(X4+X5+X6+X7))+(3.4*X3)";

	public static double GetEquipPower(	bool isSeal, int grade, int enchant, int spell_grade,
		int sub_grade00, int sub_grade01, int sub_grade02, int sub_grade03)
	{
		if(isSeal)
		{
			// Both branches pass the same seven values in the same order: grade power, raw
			// enchant, spell power and the four bonus powers. Only the expression string differs.
			return Utility.MathEvaluator.EvaluatePower(equip_expr_sealed,new float[]{
				ItemPowerValues[grade],
				enchant,
				SpellPowerValues[spell_grade],
				ItemPowerValues[sub_grade00],
				ItemPowerValues[sub_grade01],
				ItemPowerValues[sub_grade02],
				ItemPowerValues[sub_grade03]
			});
		}
		else
		{
			return Utility.MathEvaluator.EvaluatePower(equip_expr,new float[]{
				ItemPowerValues[grade],
				enchant,
				SpellPowerValues[spell_grade],
				ItemPowerValues[sub_grade00],
				ItemPowerValues[sub_grade01],
				ItemPowerValues[sub_grade02],
				ItemPowerValues[sub_grade03]
			});
		}
	}
}
