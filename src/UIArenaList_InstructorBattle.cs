/*
 * One row of the arena instructor list. SetData loads the instructor for the given level and shows
 * its shared-slot hero, league, name and win reward. It then shows either the battle button or a
 * countdown to the stored cooldown. The countdown ticks once a second and calls SetData again when
 * time is up, which swaps the countdown back for the button. OnClick_Battle builds the enemy party
 * for the level and opens party setup.
 */
using UnityEngine;
using System.Collections;

public class UIArenaList_InstructorBattle : MonoBehaviour
{
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null) mGo = gameObject;
			return mGo;
		}
	}
	protected GameObject mGo;
	
	public UISprite SpBackGround;
	
	public UIHeroInfo uiHeroInfo;
	public UISprite SpGrade;
	public UILabel LbName;
	public UILabel LbRewardCount;
	
	public GameObject GoBattle;
	public UILabel LbNextBattleTime;
	
	// initialized data
	public int iLevel;
	private System.DateTime DtNextCoolTime;
	private IEnumerator CorCoolTime;

	private ResArenaInstructor ResInst;
	

	public void OnClick_Battle()
	{
		// If the instructor party cannot be built, nothing opens.
		if (!Singleton<AccountInfo>.instance.EnemyParty.MakeArenaInstructorParty(iLevel))
			return;
		
		MainLobbyController.mc.OpenBattlePartyMng
			(Singleton<ResourceManager>.instance.GetResMap(9001), eBattleMode.ARENA, eUI.UI_PARTY);
	}
	
	public void SetData(int level)
	{
		iLevel = level;
		ResInst = Singleton<ResourceManager>.instance.GetArenaInstructor(iLevel);

		// MinValue is used when no cooldown is stored, so the comparison below treats the level as
		// ready.
		DtNextCoolTime = System.DateTime.MinValue;
		if(Singleton<AccountInfo>.instance.Arena.DicBattleCoolTime.ContainsKey(iLevel))
			DtNextCoolTime = Singleton<AccountInfo>.instance.Arena.DicBattleCoolTime[iLevel];
		
		int idx = ResInst.iSharedHeroSlot;
		uiHeroInfo.SetData
			(ResInst.GetHeroIndex(idx),	// int nResourceIndex,
			 ResInst.GetHeroLevel(idx),	// short nMainLv,
			 0,	// short nDeathKnightLv,
			 ResInst.GetHeroGrade(idx),	// int nGrade,
			 false,	// bonusstat
			 false);	//bool bShowDemi = false,
		
		// Grade
		SpGrade.spriteName = Utility.Game.GetArenaLeagueMarkSprite(ResInst.League);
		LbName.text = Utility.Game.GetLvNameFormat(iLevel, ResInst.strName);
		
		// 최초승리일경우
		int iWinReward = ResInst.iWinCrystal;
		// A level above the cleared level has not been won yet, so it pays the first-win item
		// count instead. Example: with level 3 cleared, row 4 pays the first reward and row 3 pays
		// iWinCrystal.
		if(Singleton<AccountInfo>.instance.Arena.iClearLevel < iLevel)
		{
			ResItem resItem = Singleton<ResourceManager>.instance.GetResItem(ResInst.iFirstCrystal);
			iWinReward = resItem.iCount;
		}
		LbRewardCount.text = Utility.Game.AppendString(Utility.Game.stringPlus, iWinReward.ToString());
		
		// Cooltime
		if(CorCoolTime != null)
			StopCoroutine(CorCoolTime);
		
		if(DtNextCoolTime > AccountInfo.ServerTime)
		{
			SpBackGround.color = UIArenaList_NormalBattle.VictoryColor;
			if(!LbNextBattleTime.cachedGameObject.activeSelf)
				LbNextBattleTime.cachedGameObject.SetActive(true);
			if(GoBattle.activeSelf)
				GoBattle.SetActive(false);
			StartCoroutine(CorCoolTime = CorCoolTimeFunc());
		}
		else
		{			
			SpBackGround.color = UIArenaList_NormalBattle.NormalColor;
			if(LbNextBattleTime.cachedGameObject.activeSelf)
				LbNextBattleTime.cachedGameObject.SetActive(false);
			if(!GoBattle.activeSelf)
				GoBattle.SetActive(true);
		}
	}
	
	IEnumerator CorCoolTimeFunc()
	{
		while(true)
		{
			System.TimeSpan tsCool = DtNextCoolTime.Subtract(AccountInfo.ServerTime);
			if(tsCool.TotalSeconds <= 0)
			{
				SetData(iLevel);
				yield break;
			}
			
			LbNextBattleTime.text = Utility.Game.GetTimeFormat(tsCool.Hours, tsCool.Minutes, tsCool.Seconds);
			yield return Utility.Game.WaitSeconds_1;
		}
	}
}
