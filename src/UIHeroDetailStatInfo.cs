/*
 * Hero stat panel that builds one stat label per entry in DisplayUnitStatTables, alternating them
 * between a left and a right grid. Each SetData overload fills the labels. On the first call it
 * creates them from the shared prefab, and later calls only refresh them. The HeroInfo overload
 * first gathers one equip slot's option values and adds the set-bonus options into that
 * dictionary. The index overload passes hero index, level and grade straight to the labels. Awake
 * sizes the label array, so it must run before either SetData.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHeroDetailStatInfo : MonoBehaviour
{
	protected GameObject mGo;

	[UnityEngine.HideInInspector]
	public UnityEngine.GameObject cachedGameObject
	{
		get { if(mGo == null) mGo = gameObject; return mGo; }
	}


	/// <summary>
	/// One label per table entry, in table order; all null until the first SetData creates them.
	/// </summary>
	UIHeroInfoStatLabel[] UIStats;

	public UIGrid LeftStatsGrid;
	public UIGrid RightStatsGrid;

	[SerializeField]
	KeyValuePair<UnitStat.EUnitStat, bool>[] DisplayUnitStatTables;
	
	/// <summary>
	/// Built in the constructor so the table exists when Awake sizes UIStats from its length.
	/// </summary>
	public UIHeroDetailStatInfo()
	{
		DisplayUnitStatTables = new KeyValuePair<UnitStat.EUnitStat, bool>[]{
			new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.ATK, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.DEF, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.HP, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.BLOODSUCK, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.MP_REGEN, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.MP_REGEN, true)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.HP_REGEN, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.HP_REGEN, true)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.ATK_SPEED, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.ATK_SPEED, true)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.CRITICAL, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.RESIST_CRITICAL, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.CRITICAL_RATE, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.RESIST_CRITICAL_RATE, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.HIT_RATING, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.EVASION, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.PIERCING, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.RESIST_PIERCING, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.HIT_RATING_DEBUFF, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.RESIST_DEBUFF, false)
			,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.FIGHTBACK, false)
            ,new KeyValuePair<UnitStat.EUnitStat, bool>(UnitStat.EUnitStat.ATK_RANGE, false)
		};
	}

	void Awake()
	{
		if(UIStats == null)
			UIStats = new UIHeroInfoStatLabel[DisplayUnitStatTables.Length];

	}

	/// <summary>
	/// Hreo Stat Info (장착 slot값 셋팅)
	/// </summary>
	/// <param name="ActiveEquipSlotNum">장착 slot값, (-1(Default) = 용병 메인화면 강화 슬롯값 setting )</param>
	public void SetData(HeroInfo hInfo, int ActiveEquipSlotNum = -1)
	{
		System.Collections.Generic.Dictionary<eITEMOPTION, float> Option;
		System.Collections.Generic.List<ResSetOption> SetOptionList;
		// Any negative value, not only the default -1, uses the slot selected in UIHeroMngMain;
		// otherwise the given slot is read.
		if (ActiveEquipSlotNum <= -1)
		{
			Option = hInfo.GetEquipmentsOptionValues_Slot(UIHeroMngMain.iSelectedEquipSlotNum);
			SetOptionList = hInfo.GetHeroEquipSetOption_Slot(UIHeroMngMain.iSelectedEquipSlotNum, true);
		}
		else
		{
			Option = hInfo.GetEquipmentsOptionValues_Slot(ActiveEquipSlotNum);
			SetOptionList = hInfo.GetHeroEquipSetOption_Slot(ActiveEquipSlotNum, true);
		}

		// Set bonuses are merged into Option: an existing key gets the value added and a new key
		// is inserted. Example: ATK 100 from items plus a set bonus ATK 20 gives 120.
		for (int i = 0; i < SetOptionList.Count; i++ )
		{
			for (int j = 0; j < SetOptionList[i].StatOptions.Length; j++)
			{
				ResItemOptionInfo StatOption = SetOptionList[i].StatOptions[j];
				if (!Option.ContainsKey(StatOption.option))
				{
					Option.Add(StatOption.option, StatOption.Value);
				}
				else
				{
					Option[StatOption.option] += StatOption.Value;
				}
			}
		}

		// A null first label means the labels were never created; otherwise every entry exists and
		// is only refreshed.
		if(UIStats.Length>0 && UIStats[0] != null)
		{
			for(int i=0; i<UIStats.Length; ++i)
				UIStats[i].SetData(DisplayUnitStatTables[i].Key, hInfo, Option, DisplayUnitStatTables[i].Value);
		}
		else
		{
			Transform LeftTrans = LeftStatsGrid.transform;
			Transform RightTrans = RightStatsGrid.transform;
			Object Prefab = UIHeroMngMain.GetPrefab_UIHeroInfoStatLabel();

			for(int i=0; i<UIStats.Length; ++i)
			{
				GameObject go = Instantiate(Prefab) as GameObject;
				Transform goTrans = go.transform;

				// Even indices go to the left grid and odd ones to the right, e.g. index 0 (ATK)
				// left and index 1 (DEF) right.
				goTrans.parent = i%2>0 ? RightTrans : LeftTrans;
				goTrans.localPosition = Vector3.zero;
				goTrans.localRotation = Quaternion.identity;
				goTrans.localScale = new Vector3(0.6f, 0.6f, 0f);

				UIStats[i] = go.GetComponent<UIHeroInfoStatLabel>();
				UIStats[i].SetData(DisplayUnitStatTables[i].Key,hInfo, Option, DisplayUnitStatTables[i].Value);
			}
			
			// All labels were placed at the local origin, so both grids are asked to lay out their
			// children again.
			LeftStatsGrid.repositionNow = true;
			RightStatsGrid.repositionNow = true;
		}
	}

	/// <summary>
	/// Hreo Stat Info (용병 index값 직접 call)
	/// </summary>
	public void SetData(int iHeroIndex, int iHeroLevel, int iHeroGrade)
	{
		// Same create-or-refresh rule as the HeroInfo overload, but no option dictionary is built;
		// each label gets the raw hero index, level and grade.
		if (UIStats.Length > 0 && UIStats[0] != null)
		{
			for(int i=0; i<UIStats.Length; ++i)
				UIStats[i].SetData(DisplayUnitStatTables[i].Key, iHeroIndex, iHeroLevel, iHeroGrade, DisplayUnitStatTables[i].Value);
		}
		else
		{
			Transform LeftTrans = LeftStatsGrid.transform;
			Transform RightTrans = RightStatsGrid.transform;
			Object Prefab = UIHeroMngMain.GetPrefab_UIHeroInfoStatLabel();

			for(int i=0; i<UIStats.Length; ++i)
			{
				GameObject go = Instantiate(Prefab) as GameObject;
				Transform goTrans = go.transform;

				goTrans.parent = i%2>0 ? RightTrans : LeftTrans;
				goTrans.localPosition = Vector3.zero;
				goTrans.localRotation = Quaternion.identity;
				goTrans.localScale = new Vector3(0.6f, 0.6f, 0f);

				UIStats[i] = go.GetComponent<UIHeroInfoStatLabel>();
				UIStats[i].SetData(DisplayUnitStatTables[i].Key, iHeroIndex, iHeroLevel, iHeroGrade, DisplayUnitStatTables[i].Value);
            }

            LeftStatsGrid.repositionNow = true;
            RightStatsGrid.repositionNow = true;
        }
	}
}
