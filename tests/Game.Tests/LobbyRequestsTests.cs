using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using PD.Common;
using Xunit;
using static GameHost;

/// <summary>
/// Lobby requests against the server stand-in answering for the level 10 account of stubs/GameServer/replies-lobbyrequests
/// (a done mission and quest): mission, group and quest rewards, the coupon, the paid shout and the account leave.
/// </summary>
public class LobbyRequestsTests
{
	/// <summary>Logs in, picks the first world as the title does (the account's data), links the chat, loads the lobby.</summary>
	static MainLobbyController EnterLobby()
	{
		PickServer();
		// The world's account data as the server stand-in answers it (the default reply's fields, then this folder's),
		// fed through the game's own packet reader.
		JsonObject reply = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "replies", "COMM_PROTOCOL_SELECT_WORLD.json"))).AsObject();
		foreach (var field in JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "replies-lobbyrequests", "COMM_PROTOCOL_SELECT_WORLD.json"))).AsObject())
			reply[field.Key] = field.Value?.DeepClone();
		string world = reply.ToJsonString();
		Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_SELECT_WORLD, null);
		Singleton<NetWorkObject>.instance.RecvParser(NetWorkObject.EncodePacket("{\"result\":0,\"protocol\":" + (int)PacketCode.COMM_PROTOCOL_SELECT_WORLD + "," + world.Substring(1)), false);
		NetWorkObject net = Singleton<NetWorkObject>.instance;
		net.Connect();
		WaitFor(() => net.TcpState == NetWorkObject.eTcpState.Enable && ChatManager.instance.GetChannel() > 0);
		MainLobbyController mc = LobbyScene();
		Frames(300, () => mc.bCompleteRefresh);
		return mc;
	}

	static PopupMessagebox WaitMessage()
	{
		Frames(300, () => PopupMessagebox.IsInstantiate() && PopupMessagebox.instance.gameObject.activeSelf);
		return PopupMessagebox.instance;
	}

	[Fact]
	public void MissionReward_AddsItsCrystals_AndAnnouncesTheQuestItCompleted_TheGroupsRewardTakesTheGroupOffTheList()
	{
		using var server = new Replies("lobbyrequests");
		EnterLobby().lobby.OnClickMission();
		const string row = "Popup_Mission(Clone)/missionView/wrapContent/UIMission0000";
		Frames(200, () => Label(row + "/LbQualify") == "(3/3)");
		Assert.Equal(100, Singleton<AccountInfo>.instance.account.Crystal_Total);

		GameObject.Find(row).SendMessage("OnClickTake");
		Frames(200, () => Label("Popup_RewardableNotifier(Clone)/LbTitle") != null);

		// The reply's crystals reach the top bar; the quest it completed is announced; the mission counts as taken.
		Frames(2);
		Assert.Contains(GameObject.FindObjectsOfType<ButtonGoods>().Select(g => g.GetComponentInChildren<UILabel>().text), t => t == "110");
		Assert.Equal("Quest 1", Label("Popup_RewardableNotifier(Clone)/LbTitle"));
		Assert.True(Singleton<AccountInfo>.instance.missionInfo.GetMissionGroups()[0].CanRequestReward());

		// The whole group's reward (mission 0): the group leaves, so the popup shows it has no missions left.
		GameObject.Find("Popup_Mission(Clone)/missionView/groupMission").SendMessage("OnClickTake");
		Frames(200, () => Singleton<AccountInfo>.instance.missionInfo.GetTotalMissionGroupCount() == 0);
		Frames(2);
		Assert.Equal(0, Singleton<AccountInfo>.instance.missionInfo.GetTotalMissionGroupCount());
		Assert.True(Popup_Mission.instance.lbHasNoMission.gameObject.activeSelf);
	}

	// The quest popup opened from the lobby, at its done quest's row; complete is the row's taken mark.
	static UIQuest DoneQuest(out GameObject complete)
	{
		EnterLobby().lobby.OnClickQuest();
		const string row = "Popup_Quest(Clone)/WrapContent/quest_000";
		Frames(200, () => Label(row + "/LbQulify") == "(1/1)");
		UIQuest quest = GameObject.Find(row).GetComponent<UIQuest>();
		complete = (GameObject)typeof(UIQuest).GetField("Complete", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(quest);
		return quest;
	}

	[Fact]
	public void QuestReward_AddsItsGold_AndShowsTheQuestTaken()
	{
		using var server = new Replies("lobbyrequests");
		GameObject complete;
		UIQuest quest = DoneQuest(out complete);
		Assert.False(complete.activeSelf);

		quest.OnClickTake();
		Frames(200, () => Singleton<AccountInfo>.instance.account.Gold == 10500);
		Frames(2);
		Assert.Contains(GameObject.FindObjectsOfType<ButtonGoods>().Select(g => g.GetComponentInChildren<UILabel>().text), t => t == "10,500");
		Assert.True(complete.activeSelf);
		Assert.Equal(1, Popup_Quest.instance.DicNetQuestInfos[1].quest_reward);
	}

	// A reward the server refuses (an error other than the two that reload the quests) is not taken.
	[Fact]
	public void QuestReward_RefusedLeavesTheQuestUntaken()
	{
		using var server = new Replies("lobbyrequests");
		GameObject complete;
		UIQuest quest = DoneQuest(out complete);

		quest.OnClickTake();
		Reply(PacketCode.COMM_PROTOCOL_QUEST_REWARD, (int)ErrorCode.ERROR_ALREADY_MAX_COUNT);
		Frames(30);
		Assert.False(complete.activeSelf);
		Assert.Equal(0, Popup_Quest.instance.DicNetQuestInfos[1].quest_reward);
	}

	[Fact]
	public void Coupon_RefusedShowsTheServersError_TakenShowsTheCouponMessage()
	{
		MainLobbyController mc;
		using (new Replies("lobbyrequests")) mc = EnterLobby();
		mc.TopInfo.OnClickOption();
		Frames(30, () => Popup_ConfigurationNew.IsInstantiate() && Popup_ConfigurationNew.instance.gameObject.activeSelf);
		Popup_ConfigurationNew config = Popup_ConfigurationNew.instance;

		// The server refuses the typed code (replies-lobbyrequests-refused): its error shows, not the coupon message.
		using (new Replies("lobbyrequests-refused"))
		{
			config.OnClick_CouponAndCafe();
			Frames(2);
			Popup_SimpleInput.instance.input.value = "USEDCODE";
			Popup_SimpleInput.instance.OnClick_Confirm();
			string refusal = WaitMessage().Desc;
			Assert.Equal(NetWork_Base.GetNetErrorMessage(ErrorCode.ERROR_ALREADY_MAX_COUNT), refusal);
			// The refusal reads as a text, not as the code's name.
			Assert.NotEqual(ErrorCode.ERROR_ALREADY_MAX_COUNT.ToString(), refusal);
			PopupMessagebox.instance.OnClick_Confirm();
			Frames(2);
		}

		config.OnClick_CouponAndCafe();
		Frames(2);
		Popup_SimpleInput.instance.input.value = "SPRING2026";
		Popup_SimpleInput.instance.OnClick_Confirm();
		Assert.Equal(Localization.Get(LocKeys.Msg_CouponUse), WaitMessage().Desc);
	}

	[Fact]
	public void Shout_PaidByTheMegaphoneRequest_ReachesTheWorldChatAndItsBubble()
	{
		using var server = new Replies("lobbyrequests");
		EnterLobby();
		GameObject.Find("MainLobby/TopInfo/Options_Chat").SendMessage("OnClick");
		Frames(2);
		UIChatWindow chat = UnityEngine.Object.FindObjectOfType<UIChatWindow>();
		chat.multyButton.ForceClickButton((int)ChatManager.eChatSendType.Shout);
		chat.input_normal.value = "Anyone for the raid?";
		chat.OnSumit_Normal();
		Frames(2);

		// The buy box shows the shout's price; confirming sends the megaphone request, and only its success sends the line.
		Assert.Equal("10", PopupMessagebox_Buy.instance.LbCost.text);
		PopupMessagebox_Buy.instance.OnClick_Confirm();
		WaitFor(() => ChatManager.instance.GetChatTop_Shout(false) != null);
		Assert.Equal(90, Singleton<AccountInfo>.instance.account.Crystal_Total);
		Assert.Equal("Guest : Anyone for the raid?", ChatManager.instance.GetChatTop_Shout(false).LbMessage.text);
		Assert.EndsWith("Guest : Anyone for the raid?", chat.LbShoutTextLine.text);
		Assert.Equal(string.Empty, chat.input_normal.value);
	}

	[Fact]
	public void AccountLeave_Guest_SendsTheLeave_AndGoesBackToTheTitle()
	{
		using var server = new Replies("lobbyrequests");
		EnterLobby().TopInfo.OnClickOption();
		Frames(30, () => Popup_ConfigurationNew.IsInstantiate() && Popup_ConfigurationNew.instance.gameObject.activeSelf);
		Popup_ConfigurationNew.instance.OnClick_GameExit();
		WaitMessage().OnClick_Confirm();

		Frames(300, () => PopupMessagebox.instance.gameObject.activeSelf && PopupMessagebox.instance.Desc == Localization.Get(LocKeys.Msg_UnlinkOK));
		Assert.Equal(Localization.Get(LocKeys.Msg_UnlinkOK), PopupMessagebox.instance.Desc);
		Assert.Equal(string.Empty, AuthLinkInfo.GetPlatformSequence());
		PopupMessagebox.instance.OnClick_Confirm();
		Frames(30);
		Assert.Equal("Title", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void Help_OpensOnTheLobbyTopic_AndACategorysTopicShowsItsText()
	{
		using var server = new Replies("lobbyrequests");
		EnterLobby().lobby.OnClick_Help();
		Frames(2);
		Assert.Equal("The lobby", Label("Popup_Help(Clone)/LbHelpTitle"));

		// A category's first tap opens and closes its list (its own tap and the topic's opening both turn it); the second opens it.
		GameObject category = GameObject.Find("Popup_Help(Clone)/TbCategory/UIHelpMainCategoryItem1");
		category.SendMessage("OnClick");
		Assert.Equal("Help 1 text", Label("Popup_Help(Clone)/LbHelpText"));
		Assert.Null(GameObject.Find("Popup_Help(Clone)/TbCategory/UIHelpMainCategoryItem1/Grid"));
		category.SendMessage("OnClick");
		GameObject.Find("Popup_Help(Clone)/TbCategory/UIHelpMainCategoryItem1/Grid/UIHelpItem2").SendMessage("OnClick");
		Assert.Equal("Help 2", Label("Popup_Help(Clone)/LbHelpTitle"));
		Assert.Equal("Help 2 text", Label("Popup_Help(Clone)/LbHelpText"));
	}

	[Fact]
	public void PowerSaving_Confirmed_SilencesTheSoundSliders_AndIsStored()
	{
		using var server = new Replies("lobbyrequests");
		EnterLobby().TopInfo.OnClickOption();
		Frames(30, () => Popup_ConfigurationNew.IsInstantiate() && Popup_ConfigurationNew.instance.gameObject.activeSelf);
		UIConfig_ScrollBarItem music = GameObject.Find("Popup_ConfigurationNew(Clone)/Game/BGM").GetComponent<UIConfig_ScrollBarItem>();
		Assert.NotEqual(0f, music.scrollBar.value);

		GameObject.Find("Popup_ConfigurationNew(Clone)/Game/LowerEnergy").SendMessage("OnClick_On");
		WaitMessage().OnClick_Confirm();
		foreach (string item in new[] { "BGM", "Effect", "Voice" })
			Assert.Equal(0f, GameObject.Find("Popup_ConfigurationNew(Clone)/Game/" + item).GetComponent<UIConfig_ScrollBarItem>().scrollBar.value);
		Popup_ConfigurationNew.instance.OnClickClose();
		Assert.Equal("1", ConfigManager.instance.GetWantedValue(ConfigType.CT_LowerEnergy));
		Assert.Equal(0, ConfigManager.instance.GetWantedInt(ConfigType.CT_BGMVolume));
	}

	[Fact]
	public void CombineExtraReward_ListsTheRecipesExtraItems()
	{
		using var server = new Replies("lobbyrequests");
		EnterLobby();
		Tap(() => GameObject.Find("MainLobby/MapController2D").SendMessage("OnClickHeroCombine"), PacketCode.COMM_PROTOCOL_LOAD_HERO_COMBINE);
		UIHeroCombine combine = (UIHeroCombine)MainLobbyController.mc.GetUI(eUI.UI_HERO_COMBINE);
		Assert.True(combine.BtPlusItem.gameObject.activeSelf);
		combine.OnClickPlusItem();
		Frames(2);
		Assert.Equal("Item gold", Label("Popup_PlusItemReward(Clone)/ItemGrid/Item0/LbItemName"));
		Assert.Equal("Item crystal", Label("Popup_PlusItemReward(Clone)/ItemGrid/Item1/LbItemName"));
		Assert.Null(GameObject.Find("Popup_PlusItemReward(Clone)/ItemGrid/Item2"));
	}
}
