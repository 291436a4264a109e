/*
 * Sets up a treasure battle in which each grouped enemy spawn becomes a different monster
 * depending on the server date. It also runs a hell mode, chosen when the selected race data index
 * lies past the end of treasureInitTimer. SetupEnemies asks GetSpawnTreasureMonthIndex for a
 * zero-based month, which also sets bIsHellMode. In hell mode, BattleBegin starts or resumes the
 * personal-raid timer UI and BattleMoving pauses it. BattleEnd stores the timer's elapsed time in
 * fBattleTime on the final area, and Exit passes that value to the hell result window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 적들이 시간에 따라서 스텟이 변하는 GameController
public class GameController_Treasure : GameController
{
	private float fBattleTime = 0.0f;
	public bool bIsHellMode = false;

	/// <summary>
	/// Gives a month index from 0 to 11, with a side effect: it sets bIsHellMode to true and never
	/// back to false. Outside hell mode, a server day before the selected init day counts as the
	/// previous month. Example: init day 15 and server date March 10 gives February, index 1; March
	/// 20 gives index 2.
	/// </summary>
	private int GetSpawnTreasureMonthIndex()
	{
		if ( UITreasure_WorldMap.SelectedRaceDataIndex >= Singleton<AccountInfo>.instance.stage.treasureInitTimer.Length ) // 지옥모드
		{
			bIsHellMode = true;
			return AccountInfo.ServerTime.Month - 1;
		}

		int InitDay = Singleton<AccountInfo>.instance.stage.treasureInitTimer[UITreasure_WorldMap.SelectedRaceDataIndex];
		if ( AccountInfo.ServerTime.Day >= InitDay )
		{
			return AccountInfo.ServerTime.Month - 1;
		}
		else
		{
			// AddMonths wraps January to December, so early January before the init day gives
			// index 11.
			return AccountInfo.ServerTime.AddMonths(-1).Month - 1;
		}
	}

	protected override void InitBattleUI()
	{
		base.InitBattleUI();
		
		if ( bIsHellMode == true )
		{
			UIBattleAddon_PersonalRaid.instance.Create_TreasureHell();
		}
	}

	protected override IEnumerator BattleBegin()
	{
		// Only the first BattleBegin starts the hell timer, while BattleStartTime is still unset;
		// later areas resume the paused timer instead.
		if ( bIsHellMode == true && BattleStartTime <= 0.0f )
		{
			BattleStartTime = Time.time;
			UIBattleAddon_PersonalRaid.instance.BattleStart_Area();
		}
		else if ( bIsHellMode == true )
		{
			UIBattleAddon_PersonalRaid.instance.PauseAndPlayBattle(false);
		}

		return base.BattleBegin();
	}

	protected override IEnumerator BattleMoving()
	{
		if ( bIsHellMode == true )
		{
			// Pauses the hell timer while the party travels between areas, so travel time is left
			// out of fBattleTime.
			UIBattleAddon_PersonalRaid.instance.PauseAndPlayBattle(true);
		}
		return base.BattleMoving();
	}

	protected override void SetupEnemies()
	{
		// 몬스터 초기화 할때 현재 시간에 따른 몬스터로 변환해주면 됨
		int SpawnTreasureMonthIndex = GetSpawnTreasureMonthIndex();

		List<Unit>[] templist = new List<Unit>[(MaxArea + 1)];

		for ( int i = 0; i <= MaxArea; ++i )
		{
			templist[i] = new List<Unit>();

			List<SpawnData> datas = Singleton<SpawnManager>.instance.GetAreaSpawnData(i);
			for ( int j = 0; j < datas.Count; ++j )
			{
				int UnitID = 0;

				// A positive group index picks that group's monster for the current month, while a
				// plain spawn entry uses its fixed UnitIndex.
				if ( datas[j].UnitGroupIndex > 0 )
				{
					SpawnGroupData[] groupDatas = Singleton<SpawnManager>.instance.GetSpawnGroupDatas(datas[j].UnitGroupIndex);
					// When the group has no entry for this month index, UnitID stays 0.
					if ( groupDatas.Length > SpawnTreasureMonthIndex )
					{
						UnitID = groupDatas[SpawnTreasureMonthIndex].CharIndex;
					}
				}
				else
				{
					UnitID = datas[j].UnitIndex;
				}

				GameObject obj = GameObject.Instantiate(UnitPrefab) as GameObject;
				ResCreature dat = Singleton<ResourceManager>.instance.GetResCreature(UnitID);
				Unit unit = null;
				if ( dat.Type == ResCreature.eType.TowerA || dat.Type == ResCreature.eType.TowerB )
				{
					unit = obj.AddComponent<Unit_Tower>();
				}
				else
				{
					unit = obj.AddComponent<Unit>();
				}

				obj.name = string.Format(EnemyNameFormat, i, j);
				NPCInfo info = new NPCInfo(1L, UnitID);
				info.level = datas[j].UnitLevel;
				info.grade = datas[j].UnitGrade;
				info.allSkillLevel = datas[j].UnitSkillLevel;
				
				unit.Create(this, info, 1, datas[j]);
				AddUnit(unit);
				// Units in later areas, later waves or with a spawn delay are created hidden; the
				// rest appear at once.
				if ( datas[j].AreaIndex > CurrentArea || datas[j].Wave > 0 || datas[j].SpawnTime > 0.0f )
				{
					unit.Spawn(false);
				}
				else
				{
					unit.Spawn(true);
				}
				templist[i].Add(unit);
			}
		}

		// templist holds units per area index, from 0 through MaxArea.
		SetupEnemiesDropInfo(templist);
	}

	public override void Exit()
	{
		Singleton<AccountInfo>.instance.PartyManager.PartyFriendClear();

		Singleton<MusicManager>.instance.StopAllMusic(1.0f);

		int iDeadNum = 0;

		// Hero uids are kept in MyUnit order; the dead count is passed only to the normal result
		// window.
		long[] heroInfo = new long[MyUnit.Count];

		for ( int i = 0; i < heroInfo.Length; ++i )
		{
			heroInfo[i] = MyUnit[i].heroInfo.uid;

			if ( MyUnit[i].isDied == true )
			{
				++iDeadNum;
			}
		}

		ResMap mapInfo = SceneController.MapInfo;
		if ( mapInfo != null )
		{
			if ( bIsHellMode == true )
			{
				BattleUI.OpenResultWindow_TreasureHell(mapInfo, fBattleTime, clearArea, MaxArea, heroInfo);
			}
			else
			{
				BattleUI.OpenResultWindow(mapInfo, clearArea, MaxArea, heroInfo, iDeadNum);
			}
		}
		
		// 시련의 탑이나 별영웅에선 BattleGain 리셋하지 않음.
		if ( SceneController.Mode != eBattleMode.STAR_AWAKEN_DUNGEON && SceneController.Mode != eBattleMode.STAR_HERO_DUNGEON )
		{
			Singleton<AccountInfo>.instance.BattleGain.ClearAll();
		}

		AlarmManager.instance.BattleEnd();
	}

	protected override IEnumerator BattleEnd()
	{
		// Elapsed time is captured only when the last area ends, so fBattleTime stays 0 if the
		// battle exits earlier.
		if ( bIsHellMode == true && currentArea >= MaxArea )
		{
			UIBattleAddon_PersonalRaid.instance.CloseUI();
			fBattleTime = UIBattleAddon_PersonalRaid.instance.fElapsedTime;
		}

		return base.BattleEnd();
	}
}
