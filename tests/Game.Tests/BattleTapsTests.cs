using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using PD.Common;
using Xunit;
using static GameHost;

/// <summary>Battles tapped as a player taps them: the stage list's difficulty, the party screen's start (refused without a
/// hero), the battle (the loading scene fetches the server's battle calculation, both sides fight until one falls), the
/// result window's buttons.</summary>
public class BattleTapsTests
{
	// The message of the NPC message that the last fight tapped on (a scenario's), or null.
	static string npcMessage;

	// Every hero into the open party screen's slots, its start tapped (a not-full party is confirmed), frames until the result window shows its buttons.
	static T Fight<T>(string buttons) where T : MonoBehaviour
	{
		npcMessage = null;
		foreach (long uid in Singleton<AccountInfo>.instance.Heroes.Keys.ToArray()) Singleton<AccountInfo>.instance.PartyManager.party.AddPartySlot(uid);
		Click("MainLobby/ScreenRoot/UIPartyMng_Normal(Clone)/BtStart");
		Frames(10);
		if (GameObject.Find("PopupMessagebox(Clone)") != null) Confirm();
		for (int i = 0; i < 400 && !(Object.FindObjectOfType<T>() is T w && w.transform.Find(buttons) is Transform b && b.gameObject.activeInHierarchy); i++)
		{
			// A scenario's NPC message holds the battle until its next button is tapped.
			if (GameObject.Find("Popup_NPCmessage(Clone)/BtNext") != null)
			{
				npcMessage = Label("Popup_NPCmessage(Clone)/LbNpcMsg");
				Click("Popup_NPCmessage(Clone)/BtNext");
			}
			// The reward box's popup waits for its confirm before the buttons show.
			if (GameObject.Find("Popup_BattleGet(Clone)/BtConfirm") != null) Click("Popup_BattleGet(Clone)/BtConfirm");
			Frames(30);
		}
		return Object.FindObjectOfType<T>();
	}

	[Fact]
	public void StageList_HardTabTapped_ListsTheContinentsHardStages()
	{
		MainLobbyController mc = GuildLobby();
		mc.OpenMenu(eUI.UI_WORLD_MAP);
		WaitFor(() => GameObject.Find("MainLobby/ScreenRoot/UIWorldMap(Clone)/ScrollView/UIWorldMapItem1/BtSelect") != null);
		Click("MainLobby/ScreenRoot/UIWorldMap(Clone)/ScrollView/UIWorldMapItem1/BtSelect");
		WaitFor(() => Screen().Contains("UIMapItem(Clone)/MapName: Map 1001"));

		Click("UI Root/Camera/Popup_StorySelectMap(Clone)/DifficultyTabs/TabHard");
		WaitFor(() => Screen().Contains("UIMapItem(Clone)/MapName: Big boss"));
		Assert.Contains("Popup_StorySelectMap(Clone)/Scroll/Table/UIMapItem(Clone)/MapName: Big boss", Screen());
		Assert.DoesNotContain("MapName: Map 1001", Screen());
	}

	[Fact]
	public void GuildRaid_TheBossStartsWithTheHealthTheStartReplyLeaves_TownTappedSendsTheRaidEndAndLeaves()
	{
		MainLobbyController mc = GuildLobby();
		mc.lobby.OnClick_GuildRaid();
		Frames(60);
		Click("MainLobby/ScreenRoot/UIGuildRaidMng(Clone)/MainPage/BtBattleStart");
		Frames(30);
		Fight<UIResultWindow_Raid>("ButtonGrid/BtTown");
		Assert.Equal(eBattleMode.GUILDRAID, SceneController.Mode);
		Assert.Equal(100000, ((GameController_Raid)GameController.gc).StartHP);

		string battle = SceneManager.GetActiveScene().name;
		Assert.Equal(ErrorCode.SUCCESS, Tap(() => Click("UIBattleMain(Clone)/AnchorCenter/UIResultWindow_Raid(Clone)/ButtonGrid/BtTown"), PacketCode.COMM_PROTOCOL_GUILDRAID_END));
		Frames(60, () => SceneManager.GetActiveScene().name != battle);
		Assert.Contains(SceneManager.GetActiveScene().name, new[] { LoadingController.LoadingScene, LoadingController.MainLobbyScene });
	}

	[Fact]
	public void StoryStage_EnemiesFall_TheEndReplyReachesTheAccount_TheResultShowsEachHerosExperience_RetryStartsTheStageAgain()
	{
		MainLobbyController mc = Lobby();
		Singleton<AccountInfo>.instance.account.GameKey = 30;
		mc.OpenBattlePartyMng(Singleton<ResourceManager>.instance.GetResMap(1001), eBattleMode.STORY);
		Frames(60);
		string log = Logged(() => Fight<UIResultWindow>("BottomButtons/BtStage_Retry"));

		// The account's furthest stage is 1001: its start-of-map scenario showed its NPC message, tapped on; nothing failed.
		Assert.Equal("Npc msg 1", npcMessage);
		Assert.DoesNotContain("[Exception]", log);
		// The loading scene fetched the server's battle calculation; both sides spawned and fought until the enemies fell.
		Assert.NotNull(CalculateGameManager.instance.GetCalculateGame());
		Unit[] units = Enumerable.Range(0, GameController.gc.GetUnitNum()).Select(GameController.gc.GetUnit).ToArray();   // the fallen hide a while after
		Assert.Equal(2, units.Count(u => u.GetTeamIndex() == 1));
		Assert.All(units.Where(u => u.GetTeamIndex() == 1), u => Assert.True(u.isDied));
		Assert.Contains(units, u => u.GetTeamIndex() == 0 && !u.isDied);
		Assert.Equal(10400, Singleton<AccountInfo>.instance.account.Gold);   // the end reply's now_gold
		string screen = Screen();
		Assert.Contains("UIResultWindow(Clone)/ResultUnits/heroGrid/Hero0/Exp/Label: 50%", screen);
		Assert.Contains("UIResultWindow(Clone)/ResultUnits/heroGrid/Hero0/LbLevel: Lv1", screen);
		Assert.Equal(ErrorCode.SUCCESS, Tap(() => Click("UIBattleMain(Clone)/AnchorCenter/UIResultWindow(Clone)/BottomButtons/BtStage_Retry"), PacketCode.COMM_PROTOCOL_STORYMODE_START));
		Assert.Equal(1001, SceneController.MapInfo.Index);
		Assert.False(TutorialManager.isScenario);   // the retry plays no scenario again
	}

	[Fact]
	public void StoryStart_RefusedWithNoHeroInTheParty()
	{
		MainLobbyController mc = Lobby();
		AccountInfo account = Singleton<AccountInfo>.instance;
		account.account.GameKey = 30;
		mc.OpenBattlePartyMng(Singleton<ResourceManager>.instance.GetResMap(1001), eBattleMode.STORY);
		Frames(60);
		account.PartyManager.party.ClearPartySlot();
		UIPartyMng_Normal screen = (UIPartyMng_Normal)mc.GetUI(eUI.UI_PARTY);
		screen.OnClick_BattleStart();
		Frames(5);
		Assert.Equal(Localization.Get(LocKeys.Msg_EmptyPartySlot), Singleton_AssetUI<PopupMessagebox>.instance.LbDesc.text);
		Assert.Equal(eUI.UI_PARTY, MainLobbyController.GetCurrentUI());   // no start request: the screen stays
	}
}
