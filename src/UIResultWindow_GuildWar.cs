/*
 * Shows the guild war battle result. OpenUI stores the stars and kills and sends the guild war end
 * packet. When the reply succeeds, NetAck_Result plays the result music, activates the window and
 * starts ResultProcess. ResultProcess fills in the titles, stars, texts, retry button and guild
 * points from the reply, then after one second reveals the buff info and the bottom buttons. The
 * buttons either rebuild the lobby UI stack and return to the lobby, or chain packets to fight the
 * same enemy again.
 */
using Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIResultWindow_GuildWar : MonoBehaviour
{
	#region InInspector 변수
	protected GameObject mGo = null;

	public GameObject ResultTitle_Win;
	public UISprite[] SpStars;
	public GameObject ResultTitle_Defeat;
	public UILabel LbResultText;
	public UILabel LbKillText;
	public UILabel LbNotEnoughStar;
	public NumLabelStepChanger LbGuildPoint;
	public NumLabelStepChanger LbGuildPointSave;
	public UIButton BtRetry;
	public UIGrid GridBottomBtns;
	public UIBattleGuildBuffInfo GuildBuffInfo;

	/// <summary>
	/// True when at least one star was earned. NetAck_Result uses it to pick the music and
	/// ResultProcess uses it to pick the title.
	/// </summary>
	bool IsVictory = false;
	int iGetStarCount = 0;
	int iKillCount = 0;
	int iRemainStarCount = 0;
	int iLoseStatByMeCount = 0;

	#endregion

	#region 일반 변수
	[HideInInspector]
	public new GameObject cachedGameObject
	{
		get { if (mGo == null) mGo = gameObject; return mGo; }
	}
	#endregion

	#region Public 멤버함수
	public void CloseUI()
	{
		if (cachedGameObject.activeSelf) { cachedGameObject.SetActive(false); }
	}

	public void OpenUI(int iInGetStarCount, int iInKillCount)
	{
		Time.timeScale = 1;

		IsVictory = (iInGetStarCount > 0);
		iGetStarCount = iInGetStarCount;
		iKillCount = iInKillCount;

		GuildBuffInfo.cachedGameObject.SetActive(false);

		// The packet is sent with the map index, the enemy's user sequence and the local star
		// count. Nothing is shown until NetAck_Result receives the reply.
		NetWork_GuildWarEnd GuildWarEnd = (NetWork_GuildWarEnd)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_END, NetAck_Result);
		GuildWarEnd.Send(SceneController.MapInfo.Index, Singleton<AccountInfo>.instance.EnemyParty.UserSeq, iGetStarCount);
	}

	void NetAck_Result(ErrorCode Code)
	{
        // Global buffs resume before the error check, so they also resume when the reply fails.
        Singleton<AccountInfo>.instance.PauseGlobalBuff(false);

        if (Code != ErrorCode.SUCCESS) { return; }

		Singleton<MusicManager>.instance.PlayMusic(IsVictory ? Music.BGM_BattleResult_Victory : Music.BGM_BattleResult_Defeat, 1);

		// The window is activated before StartCoroutine because Unity cannot start a coroutine on
		// an inactive GameObject.
		if (!cachedGameObject.activeSelf) { cachedGameObject.SetActive(true); }
		StartCoroutine(ResultProcess());
	}

	IEnumerator ResultProcess()
	{
		NetWork_GuildWarEnd GuildWarEnd = (NetWork_GuildWarEnd)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_END, NetAck_Result);

		iRemainStarCount = GuildWarEnd.iRemainStarCount;
		// Adds this battle's server star count to the stars this player has already lost, then
		// writes the sum back to the packet. For example, 1 earlier plus 1 now gives 2.
		iLoseStatByMeCount = GuildWarEnd.iLoseStarByMeCount + GuildWarEnd.iGetStarCount;
		GuildWarEnd.iLoseStarByMeCount = iLoseStatByMeCount; //메인으로 나가지않고 재도전 할 수 있으니 로스트카운트에 아직 반영되지 않음

		ResultTitle_Win.SetActive(IsVictory);
		ResultTitle_Defeat.SetActive(!IsVictory);

		for (int i = 0; i < SpStars.Length; ++i)
		{
			// The stars follow the server's count, not the local count passed to OpenUI.
			SpStars[i].cachedGameObject.SetActive(i < GuildWarEnd.iGetStarCount);
		}

		if (IsVictory)
		{
			// Three or more local stars show the special victory text.
			LbResultText.text = Localization.Get(iGetStarCount >= 3 ? LocKeys.GuildWarSpecialVictory : LocKeys.Victory);
		}
		else
		{
			LbResultText.cachedGameObject.SetActive(false);
		}

		string strKey = LocKeys.GuildWarResultKill;

		// Above 10 kills, the tower text is used and one is taken off the shown number. For
		// example, 11 kills shows 10.
		if( iKillCount > 10 )
		{
			strKey = LocKeys.GuildWarResultKillTower;
			iKillCount--;
		}

		LbKillText.text = Game.AppendForamtString(Localization.Get(strKey), iKillCount);

		//Part Time Work 은 별 미 획득을 표시 안함
		if (Singleton<AccountInfo>.instance.account.GuildWarRoll != eGuildWarRoll.Collector && iGetStarCount != GuildWarEnd.iGetStarCount)
		{
			// This branch runs only when the local and server star counts differ. For example,
			// with 3 local and 1 from the server, 1 is shown with the not-acquired text if stars
			// remain, or with the not-enough text if none remain.
			if (iRemainStarCount > 0)
			{
				LbNotEnoughStar.text = Game.AppendForamtString(Localization.Get(LocKeys.GuildWarNotAcquireStar), GuildWarEnd.iGetStarCount);
			}
			else
			{
				LbNotEnoughStar.text = Game.AppendForamtString(Localization.Get(LocKeys.GuildWarNotEnoughStar), GuildWarEnd.iGetStarCount);
			}
		}
		else
		{
			LbNotEnoughStar.cachedGameObject.SetActive(false);
		}

		//길드 재도전은 영웅 세명이 다 뽑힌상태여야 하고, 적도 있어야한다.
		if (Singleton<AccountInfo>.instance.account.GuildWarRoll != eGuildWarRoll.Collector && iLoseStatByMeCount < 3 && Singleton<AccountInfo>.instance.account.GuildWarRemainCount >= 1 && iRemainStarCount > 0)
		{
			// Retry is shown only for a non-Collector role, with fewer than 3 lost stars counting
			// this battle, at least one remaining attempt and stars left. A lost count of 3 hides
			// it.
			BtRetry.cachedGameObject.SetActive(true);
		}
		else
		{
			BtRetry.cachedGameObject.SetActive(false);
		}

		LbGuildPoint.SetFinalValue(GuildWarEnd.iGetGuildPoint, true);
		LbGuildPointSave.SetFinalValue(GuildWarEnd.iSaveGuildPoint, true);

		yield return Game.WaitSeconds_1;

		GuildBuffInfo.cachedGameObject.SetActive(true);
		GridBottomBtns.gameObject.SetActive(true);
		GridBottomBtns.repositionNow = true;
	}
	#endregion;

	#region Event 함수

	public void OnClick_WorldMap()
	{
		// The stack is rebuilt as lobby, then world map, so the world map sits on top when
		// ReturnLobby runs.
		MainLobbyController.StackOpenUI.Clear();

		SUIState curUI = new SUIState(eUI.UI_LOBBY);
		MainLobbyController.StackOpenUI.Push(curUI);

		curUI = new SUIState(eUI.UI_WORLD_MAP);
		MainLobbyController.StackOpenUI.Push(curUI);

		GameController.gc.ReturnLobby();
	}

	public void OnClick_GuildWarMain()
	{
		MainLobbyController.StackOpenUI.Clear();

		SUIState curUI = new SUIState(eUI.UI_LOBBY);
		MainLobbyController.StackOpenUI.Push(curUI);

		curUI = new SUIState(eUI.UI_GUILDWAR);
		MainLobbyController.StackOpenUI.Push(curUI);

		GameController.gc.ReturnLobby();
	}

	public void OnClick_Retry()
	{
		// Starts the retry chain: reload the attack party, send start, fade out, then load the
		// scene. A failed reply at any step stops the chain.
		NetWork_GuildWar_LoadAttackParty GuildWarParty = (NetWork_GuildWar_LoadAttackParty)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_LOADATTACK_PARTY, NetAttackUser);
		GuildWarParty.Send(Singleton<AccountInfo>.instance.EnemyParty.UserSeq, true);
	}

	void NetAttackUser(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS) { return; }

		NetWork_GuildWarStart StartData = (NetWork_GuildWarStart)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_START, NetBattleRetry);
		StartData.Send(SceneController.MapInfo.Index, Singleton<AccountInfo>.instance.EnemyParty.UserSeq);
	}

	void NetBattleRetry(ErrorCode Code)
	{
		if (Code == ErrorCode.SUCCESS)
		{
			Singleton<MusicManager>.instance.StopAllMusic();
			// The scene loads only after the 0.3 second fade out finishes.
			ScreenChanger.GetScreenChanger().FadeOut(0.3f, CompletedFadeOut);
		}
	}

	void CompletedFadeOut()
	{
		Game.CleanBattlePool();

		LoadingController.SetLoadSceneInfo(SceneController.MapInfo);
		SceneManager.LoadScene(LoadingController.LoadingScene);
	}
	#endregion
}
