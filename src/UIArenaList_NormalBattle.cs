/*
 * One row of the normal arena opponent list. SetData shows a SArenaNormalBattleInfo record and
 * keeps it. OnClick_Battle asks the server for that opponent's party using the record's user and
 * database keys. A success ack copies level, name, trophies and league into the shared enemy party
 * and opens party setup. The class also owns the two row tints that the history and instructor
 * rows reuse.
 */
using UnityEngine;

public class UIArenaList_NormalBattle : MonoBehaviour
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
	public UILabel LbGuildName;
	public UILabel LbTrophyCount;
	
	public UILabel LbAtkCount;
	public UILabel LbDefCount;

	public GameObject GoBattle;
	public GameObject GoVictory;
	public UISprite SpBanHero;

	// initialized data
	private SArenaNormalBattleInfo BattleInfo;

	/// <summary>
	/// These are sprite tints: white leaves the sprite at full colour, while grey 150 dims it.
	/// Beaten opponents, held defences and instructor rows in cooldown get the white tint.
	/// </summary>
	public static readonly Color32 VictoryColor = new Color32(255, 255, 255, 255);
	public static readonly Color32 NormalColor = new Color32(150, 150, 150, 255);

	/// <summary>
	/// 전투하기 
	/// </summary>
	public void OnClick_Battle()
	{
		// 상대파티 받아오기
		NetWork_ArenaLobby NetPacket = (NetWork_ArenaLobby)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_ARENA_LOBBY, this.NetAck_EnemyParty);
		NetPacket.Send(BattleInfo.UserSeq, BattleInfo.DbIndex);
	}
	
	/// <summary>
	/// 상대편성정보 받아오기 결과
	/// </summary>
	private void NetAck_EnemyParty(ErrorCode Code)
	{
		// 편성정보 받아오기 실패시
		if(Code != ErrorCode.Success)
			return;
		
		// This is reached only on success, so a failed request leaves the enemy party unchanged.
		Singleton<AccountInfo>.instance.EnemyParty.iLevel = BattleInfo.iLevel;
		Singleton<AccountInfo>.instance.EnemyParty.strUserName = BattleInfo.strNickName;
		Singleton<AccountInfo>.instance.EnemyParty.iTrophy = BattleInfo.iTrophyCount;
		Singleton<AccountInfo>.instance.EnemyParty.eLeague = BattleInfo.eLeague;
		MainLobbyController.mc.OpenBattlePartyMng
			(Singleton<ResourceManager>.instance.GetResMap(9001), eBattleMode.ARENA, eUI.UI_PARTY);
	}
	
	
	public void SetData(SArenaNormalBattleInfo Info)
	{
		BattleInfo = Info;

		SpBackGround.color = BattleInfo.bVictory ? VictoryColor : NormalColor;
		
		// HeroImg
		// 대표 캐릭터 이미지(정보패널)
		uiHeroInfo.SetData
			(BattleInfo.iHeroIndex,	// int nResourceIndex,
			 BattleInfo.iHeroLevel,	// short nMainLv,
			 BattleInfo.iHeroDeathKnightLevel,	// short nDeathKnightLv,
			 BattleInfo.iHeroGrade,	// int nGrade,
			 false,	// bonusstat
			 false);	//bool bShowDemi = false,

		// Grade
		SpGrade.spriteName = Utility.Game.GetArenaLeagueMarkSprite(BattleInfo.eLeague);
		LbName.text = Utility.Game.GetLvNameFormat(BattleInfo.iLevel,BattleInfo.strNickName);
		LbGuildName.text = BattleInfo.strGuildName;
		LbTrophyCount.text = Utility.Game.GetMoneyFormatString(BattleInfo.iTrophyCount);
		LbAtkCount.text = Utility.Game.GetMoneyFormatString(BattleInfo.iAtkCount);
		LbDefCount.text = Utility.Game.GetMoneyFormatString(BattleInfo.iDefCount);
		
		// Each object is toggled only on a change: the battle button while the opponent is
		// unbeaten, the victory marker after a win.
		if(GoBattle.activeSelf == BattleInfo.bVictory)
			GoBattle.SetActive(!BattleInfo.bVictory);
		if(GoVictory.activeSelf != BattleInfo.bVictory)
			GoVictory.SetActive(BattleInfo.bVictory);

		// Ban Hero
		if(BattleInfo.iBanHeroIndex > 0)
		{
			// A positive index shows the banned hero's icon from its creature resource; zero or
			// less hides it.
			ResCreature resCre = Singleton<ResourceManager>.instance.GetResCreature(BattleInfo.iBanHeroIndex);
			SpBanHero.spriteName = resCre.IconName;
			if(!SpBanHero.cachedGameObject.activeSelf)
				SpBanHero.cachedGameObject.SetActive(true);
		}
		else if(SpBanHero.cachedGameObject.activeSelf)
			SpBanHero.cachedGameObject.SetActive(false);
	}
}
