/*
 * Each test loads a fresh lobby through Lobby, opens one menu with Open, then drives it by calling
 * its handlers or sending OnClick, waits frames for replies, and checks labels and active flags
 * found by child path with Text and Active. Some tests read NetWorkObject's PacketNum before and
 * after a tap to show that a button sent nothing or exactly one request. Tap pairs an action with
 * the packet code whose reply it returns. Lobby answers the log-in loads before LobbyScene runs,
 * so each menu opens over account data already replied.
 */
using System.Collections.Generic;
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>
/// Lobby menus of the collection side (hero statistics, pictorial book, friends, account skills and
/// spells, creator), opened through MainLobbyController against the game server stand-in.
/// </summary>
public class CollectionTests
{
	/// <summary>The lobby after log-in (the account's loads replied), loaded afresh.</summary>
	static MainLobbyController Lobby()
	{
		// The seven load codes are replied one after another before LobbyScene is called, covering
		// world, heroes, items, stages, pictorial book, spells and friends.
		foreach (PacketCode code in new[] { PacketCode.COMM_PROTOCOL_SELECT_WORLD, PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO, PacketCode.COMM_PROTOCOL_LOAD_ITEM_INFO,
			PacketCode.COMM_PROTOCOL_LOAD_STORYMODE_STAGE, PacketCode.COMM_PROTOCOL_LOAD_PICTORIAL_BOOK, PacketCode.COMM_PROTOCOL_LOADSPELL, PacketCode.COMM_PROTOCOL_LOAD_FRIEND_LIST })
			Reply(code);
		return LobbyScene();
	}

	/// <summary>
	/// The cast throws if the eUI value maps to another screen type. The activeInHierarchy assert
	/// makes a menu that did not open fail here, not at a later path lookup.
	/// </summary>
	static T Open<T>(eUI ui) where T : MonoBehaviour
	{
		MainLobbyController lobby = Lobby();
		lobby.OpenMenu(ui);
		T screen = (T)lobby.GetUI(ui);
		Assert.True(screen.gameObject.activeInHierarchy);
		return screen;
	}

	/// <summary>
	/// A wrong path makes transform.Find return null, so the test fails with a
	/// NullReferenceException rather than an assert message.
	/// </summary>
	static string Text(Component root, string path) { return root.transform.Find(path).GetComponent<UILabel>().text; }
	/// <summary>
	/// This checks activeSelf, not activeInHierarchy, so a child switched on under a hidden parent
	/// still reads true.
	/// </summary>
	static bool Active(Component root, string path) { return root.transform.Find(path).gameObject.activeSelf; }

	// Hero statistics
	[Fact]
	public void HeroStatistics_ShowsTheRankedHeroesOfTheServersPage_NextPageStopsAtTheServersLastPage()
	{
		UIHeroStatistics screen = Open<UIHeroStatistics>(eUI.UI_HERO_STATISTICS);
		// This waits up to 300 frames for the graph area, which shows once the statistics reply
		// has been handled.
		Frames(300, () => Active(screen, "GoGraphArea"));

		Assert.Equal("Hero 1001", Text(screen, "Graph0/LbName"));
		Assert.Equal("45.50%", Text(screen, "Graph0/LbValue"));
		Assert.Equal("24.50%", Text(screen, "Graph2/LbValue"));
		// The page holds three heroes, so Graph3 stays hidden and the range label spans ranks 1 to
		// 3.
		Assert.False(Active(screen, "Graph3"));
		Assert.Equal("Rank 1~Rank 3", Text(screen, "LbRankRange"));
		Assert.Equal("Bronze league", Text(screen, "Category1/LbMainButton"));
		Assert.Equal("Master league", Text(screen, "Category1/Bt5/Label"));

		// The server's last page: the page buttons ask for nothing.
		int sent = Singleton<NetWorkObject>.instance.PacketNum;
		// Both page buttons are tapped on the last page. An unchanged PacketNum shows that neither
		// one sent a request.
		screen.OnClickNextPage();
		screen.OnClickPrevPage();
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);
	}

	// The league slider: open it, tap the master league; that league's page is asked for.
	[Fact]
	public void HeroStatistics_ALeagueButtonAsksForThatLeaguesPage()
	{
		UIHeroStatistics screen = Open<UIHeroStatistics>(eUI.UI_HERO_STATISTICS);
		Frames(300, () => Active(screen, "GoGraphArea"));
		// SendMessage("OnClick") reaches the button's handler as a tap would. The main button
		// opens the league slider, and the 30 frames let it open before Bt5 is tapped.
		screen.transform.Find("Category1/MainButton").SendMessage("OnClick");
		Frames(30);

		ErrorCode got = Tap(() => screen.transform.Find("Category1/Bt5").SendMessage("OnClick"), PacketCode.COMM_PROTOCOL_LOAD_STATISTICS_CONTENTS);

		// This reply is expected to carry CLEAR, while other taps in these tests expect SUCCESS.
		Assert.Equal(ErrorCode.CLEAR, got);
		Assert.Equal("Master league", Text(screen, "Category1/LbMainButton"));
		// Buttons[5] is Bt5, the master league button; its normal sprite switched to bt_on marks
		// it as chosen.
		Assert.Equal("bt_on", screen.Category1.Buttons[5].normalSprite);
	}

	[Fact]
	public void HeroStatistics_AnErrorReplyShowsNoData()
	{
		UIHeroStatistics screen = Open<UIHeroStatistics>(eUI.UI_HERO_STATISTICS);
		Frames(300, () => Active(screen, "GoGraphArea"));

		// Switching to tab 1 sends a new contents request, answered here with an error code. The
		// screen then hides the graphs and league slider and shows the no-data panel.
		screen.OnSelectTab(1);
		Reply(PacketCode.COMM_PROTOCOL_LOAD_STATISTICS_CONTENTS, (int)ErrorCode.ERROR_Not_Enough_Crystal);

		Assert.True(Active(screen, "GoNoData"));
		Assert.False(Active(screen, "Graph0"));
		Assert.False(Active(screen, "Category1"));
	}

	// Friends
	[Fact]
	public void Friends_ListShowsTheFriendsAndSendsHeartsToAll()
	{
		UIFriendMng screen = Open<UIFriendMng>(eUI.UI_FRIENDS);
		Frames(5);
		// The count is padded to two digits and shown over the limit of 30.
		Assert.Equal("Friend (01/30)", Text(screen, "FriendGame/LbFriendCount"));

		Assert.Equal(ErrorCode.SUCCESS, Tap(screen.FriendGame.OnClick_SendHeartAll, PacketCode.COMM_PROTOCOL_SEND_HEART_FRIEND));
	}

	// Pictorial book: its hero rows, filed by the birth grade digit of the hero index
	[Fact]
	public void PictorialBook_BirthGradePageListsItsHeroRowsUnderTheChosenConstellation()
	{
		UIPictorialBook book = Open<UIPictorialBook>(eUI.UI_PICTORIAL_BOOK);
		Frames(5);

		// Hero 140001003: birth grade 4 (ten-millions digit), the third constellation (Snake).
		book.OnClickHeroBirthGrade(book.transform.Find("GmBirthGradeSelect/HeroBirthGradeTable/HeroBirthGradeGrid/BtGrade4").gameObject);
		Frames(60, () => Active(book, "GmPictoralBookList"));
		// ForceClickTab takes a zero-based index, so 2 is the third constellation.
		book.ConstellationTabs.ForceClickTab(2);
		Frames(5);

		Transform row = book.transform.Find("GmPictoralBookList/UIPictorialBookList/WrapContent/Row1");
		Assert.True(row.gameObject.activeSelf);
		Assert.Equal(ResourceManager.instance.GetResCreature(140001003).IconName, row.Find("Hero0/SpUnitIcon").GetComponent<UISprite>().spriteName);
		// Only one hero matches this grade and constellation, so the row's second slot is hidden.
		Assert.False(row.Find("Hero1").gameObject.activeSelf);
		Assert.Equal(ResourceManager.instance.GetResCreature(140001003).Name, book.LbHeroName.text);   // the list selects its first hero
	}

	[Fact]
	public void PictorialBook_RewardBoxClaimsTheOwnedAwakeningsReward()
	{
		Open<UIPictorialBook>(eUI.UI_PICTORIAL_BOOK);
		Frames(5);
		// Hero 130001001 is gained (as a summon or a battle reward records it).
		PictorialBookInfo book = Singleton<AccountInfo>.instance.Pictorial;
		// Awakening 0 of the hero is recorded as gained, which is what makes its reward claimable.
		book.SetAwaken(130001001, 0);
		Assert.True(book.CanTakeReward(130001001, 0));

		// The row's reward button opens this popup with the group's heroes.
		Popup_PictorialBookReward.instance.OpenPopup(new List<int> { 130001001 });
		Component row = Popup_PictorialBookReward.instance.transform.Find("Reward0");
		Assert.True(Active(row, "SpBoxOpen"));
		Assert.False(Active(Popup_PictorialBookReward.instance, "Reward1"));

		row.GetComponent<UIPictorialBookRewardInfo>().OnSelectedBox();
		// The first wait ends when the claim's reply clears the reward; the extra 30 frames let
		// the popup close before it is checked.
		Frames(300, () => !book.CanTakeReward(130001001, 0));
		Frames(30);

		Assert.False(book.CanTakeReward(130001001, 0));
		Assert.True(book.HasHero(130001001, 0));
		Assert.False(Popup_PictorialBookReward.instance.gameObject.activeSelf);
	}

	// Friends: the manage tab
	[Fact]
	public void Friends_ManageTabAcceptsARequestAndSearchesByName()
	{
		UIFriendMng screen = Open<UIFriendMng>(eUI.UI_FRIENDS);
		screen.OnSelectTab((int)UIFriendMng.eFriendTab.FRIEND_MANAGE);
		// The manage tab has loaded once its recommendation grid holds a child.
		Frames(300, () => screen.FriendManage.RecGrid.transform.childCount > 0);
		Assert.False(screen.FriendGame.gameObject.activeSelf);
		Assert.Equal("(1/30)", Text(screen, "FriendManage/LbWaitCount"));
		Transform request = screen.FriendManage.WaitGrid.transform.GetChild(0);
		Assert.Equal("Lv.5 Rival", Text(request, "LbName"));

		request.GetComponent<UIFriendMember_Other>().OnClick_Accept();
		// Accepting succeeds when account 2001 enters DicFriends; the request entry is then hidden
		// and the waiting count drops to 0.
		Frames(300, () => Singleton<AccountInfo>.instance.DicFriends.ContainsKey(2001));
		Frames(5);
		Assert.True(Singleton<AccountInfo>.instance.DicFriends.ContainsKey(2001));
		Assert.Equal("(0/30)", Text(screen, "FriendManage/LbWaitCount"));
		Assert.False(request.gameObject.activeSelf);

		// A name shorter than four bytes sends nothing; a longer one lists the match.
		int sent = Singleton<NetWorkObject>.instance.PacketNum;
		screen.FriendManage.InputName.value = "abc";
		screen.FriendManage.OnClick_FindFriend();
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);
		screen.FriendManage.InputName.value = "Stranger";
		screen.FriendManage.OnClick_FindFriend();
		// PacketNum rises by exactly one for the longer name, so a search sends a single request.
		Assert.Equal(sent + 1, Singleton<NetWorkObject>.instance.PacketNum);
		Frames(60);
		Assert.Equal("Lv.3 Stranger", Text(screen.FriendManage.RecGrid.transform.GetChild(0), "LbName"));
	}

	[Fact]
	public void Friends_DeleteDropsTheFriendAndAVisitShowsTheirHeroes()
	{
		UIFriendMng screen = Open<UIFriendMng>(eUI.UI_FRIENDS);
		Frames(5);
		UIFriendMember friend = screen.transform.Find("FriendGame/WrapContent/member_000").GetComponent<UIFriendMember>();
		Assert.Equal("Lv.4 Friend", Text(friend, "LbName"));

		friend.OnClickDelete();
		// Deleting first asks for confirmation; the removal is sent only after the message box is
		// confirmed.
		Singleton_AssetUI<PopupMessagebox>.instance.OnClick_Confirm();
		Frames(300, () => Singleton<AccountInfo>.instance.DicFriends.Count == 0);
		Frames(5);
		Assert.Equal("Friend (00/30)", Text(screen, "FriendGame/LbFriendCount"));

		// The label puts the 5 and Rival passed here together as Lv.5 Rival. The other arguments
		// are not checked by this test.
		Popup_VisitUser.instance.OpenPopup(2001, 1, "Rival", 5, 130001001, 3, 3, 0);
		Assert.Equal("Lv.5 Rival", Text(Popup_VisitUser.instance, "LbAccoutInfo"));
		Popup_VisitUser.instance.OnClick_VisitUser();
		// The test waits until the hero screen is flagged as a visit, then 30 more frames for it
		// to show.
		Frames(300, () => UIHeroMngMain.IsVisit);
		Frames(30);

		UIHeroMngMain visited = (UIHeroMngMain)MainLobbyController.mc.GetUI(eUI.UI_HERO);
		Assert.True(visited.gameObject.activeInHierarchy);
		Assert.Contains(visited.SelectedHeroInfo.uid, new long[] { 201, 202 }); // the visited account's heroes
		// The right-side buttons stay hidden while another account's heroes are shown.
		Assert.False(visited.RightButtons.activeSelf);
	}

	// Creator
	[Fact]
	public void Creator_CreditsScrollToTheEndAndTheLogoCallsTheBoss()
	{
		UICreator screen = Open<UICreator>(eUI.UI_CREATOR);
		Transform mover = screen.transform.Find("Mover");
		Frames(30);
		// After 30 frames the mover is above -475, and the drag collider stays off while the
		// credits run.
		Assert.True(mover.localPosition.y > -475f);
		Assert.False(Active(screen, "FilmDragCollider"));

		// After 30 * 60 frames the credits rest at 2368, and only then is the drag collider
		// switched on.
		Frames(30 * 60);
		Assert.Equal(2368f, mover.localPosition.y);
		Assert.True(Active(screen, "FilmDragCollider"));

		// Five taps leave the boss hidden and the sixth shows it, so the threshold is checked on
		// both sides.
		for (int i = 0; i < 5; i++) screen.OnClick_Logo();
		Assert.False(Active(screen, "Boss"));
		screen.OnClick_Logo();
		Assert.True(Active(screen, "Boss"));
	}
}
