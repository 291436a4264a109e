/*
 * Fills one stat row with a localized stat name, a base value and an optional equipment bonus. For
 * an owned hero, the base combines the level-and-grade stat with mastery and death-knight bonuses,
 * and a positive equipment bonus is shown in parentheses. The index-based overload shows only the
 * level-and-grade value and clears the bonus label. Flat stats are shown as rounded numbers, or as
 * per-second values when requested; the rest are shown as percentages. All text is built in the
 * shared Utility.Game.sharedSB.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHeroInfoStatLabel : MonoBehaviour
{
    public UILabel LbKeyName = null;
    public UILabel LbValue = null;
    public UILabel LbValueSum = null;

    /// <summary>
    /// Builds the localization key for a per-second name; for example, ATK_SPEED becomes
    /// "ATK_SPEED_PERSEC".
    /// </summary>
    readonly string StatPerSecFormat = "{0}_PERSEC";

    public void SetData(UnitStat.EUnitStat StatType, HeroInfo hInfo, Dictionary<eITEMOPTION, float> EquipsStats, bool isDisplayPerSec = false)
    {
        // Per-second display applies only when the stat supports it and the caller asks for it.
        bool isPerSec = (isCanDisplayPerSec(StatType) && isDisplayPerSec == true) ? true : false;
        LbKeyName.text = GetDisplayStatName(StatType, isPerSec);

        // GetDisplayStatName may leave its key text in sharedSB, so the builder is emptied here
        // before values are written.
        Utility.Game.sharedSB.Length = 0;

		//트렌센던스로 기본 성장값이 올라가는 영웅들을 위해 마스터리 보정 전까지 계산에 트렌센던스 레벨 추가
		int HeroLevel = hInfo.level + hInfo.transcendLevel;

        ResCreature pResCreature = Singleton<ResourceManager>.instance.GetResCreature(hInfo.heroIndex);

		float fBase = UnitStat.GetUnitStatValue(StatType, pResCreature, HeroLevel, hInfo.grade);

		// 마스터리 레벨로 올라가는거 입력
		fBase += hInfo.GetStatMasteryValue(StatType);

        // 데스나이트 스탯 계산
        fBase += UnitStat.GetUnitDeathKnightStatValue(StatType, pResCreature, hInfo.DeathKnightLevel, HeroLevel, hInfo.grade);

        // Flat stats. In per-second mode the value is divided by 120 and rounded to two decimals:
        // 300 gives 2.5, then 250, shown as "2.5". Any other stat is formatted as a percentage, so
        // 0.153 shows as "15.3%".
        if ( StatType == UnitStat.EUnitStat.ATK 
          || StatType == UnitStat.EUnitStat.DEF 
          || StatType == UnitStat.EUnitStat.HP 
		  || StatType == UnitStat.EUnitStat.FIGHTBACK
		  || StatType == UnitStat.EUnitStat.MP_REGEN
          || StatType == UnitStat.EUnitStat.ATK_SPEED
          || StatType == UnitStat.EUnitStat.HP_REGEN
          || StatType == UnitStat.EUnitStat.ATK_RANGE)
        {
            if (isPerSec == true)
            {
                float fPerSecValue = fBase / 120.0f;
                int iPerSec = Mathf.RoundToInt(fPerSecValue * 100);

                Utility.Game.sharedSB.AppendFormat("{0}", iPerSec / 100.0f);
                LbValue.text = Utility.Game.sharedSB.ToString();

                Utility.Game.sharedSB.Length = 0;
            }
            else
            {
                int iBase = Mathf.RoundToInt(fBase);

                LbValue.text = iBase.ToString();
            }
        }
        else
        {
            Utility.Game.sharedSB.AppendFormat(fBase.ToString("0.0%"));
            LbValue.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;
        }

        // The bonus is computed from the combined base and the equipment options, and only a
        // positive bonus is shown.
        float fEquip = UnitStat.GetEquipStatValue(StatType, fBase, EquipsStats);
        if (fEquip > 0.0f)
        {
            Utility.Game.sharedSB.Append('(');
            // 퍼센트를 역계산해서 표시하기 위해 부동소수점 에러로 인한 부정확한 출력을 회피하기 위한 처리
            if (StatType == UnitStat.EUnitStat.ATK 
                || StatType == UnitStat.EUnitStat.DEF 
                || StatType == UnitStat.EUnitStat.HP 
				|| StatType == UnitStat.EUnitStat.FIGHTBACK
				|| StatType == UnitStat.EUnitStat.MP_REGEN
                || StatType == UnitStat.EUnitStat.ATK_SPEED
                || StatType == UnitStat.EUnitStat.HP_REGEN
                )
            {
                // Rounding to tenths first avoids float noise: 12.34 becomes 123, shown as
                // "+12.3". In per-second mode, 123 / 10 / 120 = 0.1025, which rounds to 10
                // hundredths and shows as "+0.1".
                int iEquip = Mathf.RoundToInt(fEquip * 10);
                Utility.Game.sharedSB.Append('+');
                if (isPerSec == true)
                {
                    float fPerSecValue = iEquip / 10.0f / 120.0f;
                    int iPerSec = Mathf.RoundToInt(fPerSecValue * 100);

                    Utility.Game.sharedSB.AppendFormat("{0}", iPerSec / 100.0f);
                }
                else
                {
                    Utility.Game.sharedSB.Append(iEquip / 10.0f);
                }
            }
            else
            {
                Utility.Game.sharedSB.Append(fEquip.ToString("0.0%"));
            }
            Utility.Game.sharedSB.Append(')');
            LbValueSum.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;
        }
        else
        {
            LbValueSum.text = string.Empty;
        }
    }
    /// <summary>
    /// Preview by index, level and grade only. Transcendence, mastery, death-knight and equipment
    /// bonuses are not applied, and the bonus label is cleared.
    /// </summary>
    public void SetData(UnitStat.EUnitStat StatType, int iHeroIndex, int iHeroLevel, int iHeroGrade, bool isDisplayPerSec = false)
    {
        bool isPerSec = (isCanDisplayPerSec(StatType) && isDisplayPerSec == true) ? true : false;
        LbKeyName.text = GetDisplayStatName(StatType, isPerSec);
        ResCreature pResCreature = Singleton<ResourceManager>.instance.GetResCreature(iHeroIndex);

        Utility.Game.sharedSB.Length = 0;

        float fBase = UnitStat.GetUnitStatValue(StatType, pResCreature, iHeroLevel, iHeroGrade);

        if (StatType == UnitStat.EUnitStat.ATK
          || StatType == UnitStat.EUnitStat.DEF
          || StatType == UnitStat.EUnitStat.HP
          || StatType == UnitStat.EUnitStat.FIGHTBACK
          || StatType == UnitStat.EUnitStat.MP_REGEN
          || StatType == UnitStat.EUnitStat.ATK_SPEED
          || StatType == UnitStat.EUnitStat.HP_REGEN
          || StatType == UnitStat.EUnitStat.ATK_RANGE)
        {
            if (isPerSec == true)
            {
                float fPerSecValue = fBase / 120.0f;
                int iPerSec = Mathf.RoundToInt(fPerSecValue * 100);

                Utility.Game.sharedSB.AppendFormat("{0}", iPerSec / 100.0f);
                LbValue.text = Utility.Game.sharedSB.ToString();

                Utility.Game.sharedSB.Length = 0;
            }
            else
            {
                int iBase = Mathf.RoundToInt(fBase);

                LbValue.text = iBase.ToString();
            }
        }
        else
        {
            Utility.Game.sharedSB.AppendFormat(fBase.ToString("0.0%"));
            LbValue.text = Utility.Game.sharedSB.ToString();
            Utility.Game.sharedSB.Length = 0;
        }
        LbValueSum.text = string.Empty;
    }

    /// <summary>
    /// Only attack speed and HP and MP regeneration have per-second names, which are looked up
    /// through Localization. Every other case uses UnitStat's regular name.
    /// </summary>
    private string GetDisplayStatName(UnitStat.EUnitStat StatType, bool isDisplayPerSec)
    {
        if (isDisplayPerSec == true)
        {
            switch(StatType)
            {
                case UnitStat.EUnitStat.ATK_SPEED:
                case UnitStat.EUnitStat.HP_REGEN:
                case UnitStat.EUnitStat.MP_REGEN:
                    Utility.Game.sharedSB.Length = 0;
                    Utility.Game.sharedSB.AppendFormat(StatPerSecFormat, StatType.ToString());
                    return Localization.Get(Utility.Game.sharedSB.ToString());
            }
        }
        return UnitStat.GetDisplayStatName(StatType);
    }
    private bool isCanDisplayPerSec(UnitStat.EUnitStat StatType)
    {
        if (StatType == UnitStat.EUnitStat.ATK_SPEED
            || StatType == UnitStat.EUnitStat.HP_REGEN
            || StatType == UnitStat.EUnitStat.MP_REGEN)
        {
            return true;
        }
        return false;
    }

}
