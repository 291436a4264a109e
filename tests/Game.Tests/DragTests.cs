using System.Linq;
using PD.Common;
using UnityEngine;
using Xunit;
using static GameHost;

/// <summary>Played by dragging: the guild war battle whose heroes are summoned by dragging them out of their slots,
/// and the creator screen's dodge mini game whose pig is dragged; against the server stand-in.</summary>
public class DragTests
{
	// The creator screen opened from the lobby and its mini game button tapped.
	static KvGameMain OpenMiniGame(out UICreator creator)
	{
		MainLobbyController mc = Lobby();
		mc.OpenMenu(eUI.UI_CREATOR, null, true);
		Frames(10);
		creator = (UICreator)mc.GetUI(eUI.UI_CREATOR);
		creator.OnClickMiniGame();
		Frames(2);
		return creator.GetComponentInChildren<KvGameMain>();
	}

	[Fact]
	public void MiniGame_FromTheCreator_APigDraggedUnderAFallingNameEndsTheRound_ClosedAndShownAgainTheNextStartsAtZero()
	{
		UICreator creator;
		KvGameMain game = OpenMiniGame(out creator);
		Transform start = game.transform.Find("BtStart"), pig = game.transform.Find("Pig");
		Assert.True(start.gameObject.activeSelf);
		start.gameObject.SendMessage("OnClick");
		Assert.False(start.gameObject.activeSelf);

		// A name falls; the pig is dragged sideways under it (its UIDragObject follows the finger).
		KvBlock falling = null;
		Frames(30 * 5, () => (falling = game.GetComponentsInChildren<KvBlock>().FirstOrDefault(b => b.LbName.gameObject.activeSelf)) != null);
		Assert.True(pig.localPosition.y < -500f);   // the pig starts well below the line the names fall from
		float dx = falling.LbName.transform.localPosition.x - pig.localPosition.x;
		pig.gameObject.SendMessage("OnDrag", new Vector2(dx, 0f), SendMessageOptions.RequireReceiver);
		Assert.Equal(falling.LbName.transform.localPosition.x, pig.localPosition.x, 3);
		Frames(30 * 30, () => start.gameObject.activeSelf);

		Assert.True(start.gameObject.activeSelf);   // EndGame: the start button is back, the timer stopped
		string held = game.transform.Find("LbTimer").GetComponent<UILabel>().text;
		Assert.NotEqual("00:00:00", held);
		Assert.Contains(game.GetComponentsInChildren<KvBlock>(), b => b.isPause && b.LbName.gameObject.activeSelf && Mathf.Abs(b.LbName.transform.position.y - pig.position.y) < 150f);   // a name stopped on the pig
		Frames(60);
		Assert.Equal(held, game.transform.Find("LbTimer").GetComponent<UILabel>().text);

		// Its close button (OnClose), the game shown again and started: the second round counts from zero.
		Tap(game, "BtClose", 1);
		Tap(creator, "BtMiniGame", 1);
		Tap(game, "BtStart", 45);
		Assert.Equal("00:00:01", game.transform.Find("LbTimer").GetComponent<UILabel>().text);
	}

	// A round lost (a name lands on the pig) and the start button tapped again, the game not closed between: the new round counts from zero.
	[Fact]
	public void MiniGame_ALostRoundStartedAgain_CountsFromZero()
	{
		UICreator creator;
		KvGameMain game = OpenMiniGame(out creator);
		Transform start = game.transform.Find("BtStart"), pig = game.transform.Find("Pig");
		Tap(game, "BtStart", 1);
		KvBlock falling = null;
		Frames(30 * 5, () => (falling = game.GetComponentsInChildren<KvBlock>().FirstOrDefault(b => b.LbName.gameObject.activeSelf)) != null);
		pig.gameObject.SendMessage("OnDrag", new Vector2(falling.LbName.transform.localPosition.x - pig.localPosition.x, 0f), SendMessageOptions.RequireReceiver);
		Frames(30 * 30, () => start.gameObject.activeSelf);
		Assert.NotEqual("00:00:00", game.transform.Find("LbTimer").GetComponent<UILabel>().text);

		Tap(game, "BtStart", 45);
		Assert.Equal("00:00:01", game.transform.Find("LbTimer").GetComponent<UILabel>().text);
	}

	// A finger on the slot dragged off it onto the field at the screen point, held there a few frames, lifted: NGUI's messages.
	static void DragOut(GameObject slot, Vector2 to)
	{
		var touch = UICamera.GetTouch(0, true);
		void Send(string message, object arg) { UICamera.currentTouchID = 0; UICamera.currentTouch = touch; UICamera.Notify(slot, message, arg); UICamera.currentTouch = null; UICamera.currentTouchID = -100; }
		touch.current = touch.pressed = touch.dragged = slot;
		touch.pos = new Vector2(640, 360);
		Send("OnPress", true);
		Send("OnDragStart", null);
		touch.pos = to;
		touch.current = null;
		Send("OnDragOut", slot);
		Frames(5);
		Send("OnDragEnd", null);
		Send("OnPress", false);
		UICamera.RemoveTouch(0);
	}

	[Fact]
	public void GuildWarBattle_TheDefendersLeaderStandsOnTheField_HeroesDraggedOntoIt_FightUntilASideFalls_ThenTheEndReplyShows()
	{
		MonoBehaviour party = GuildWarParty();
		party.SendMessage("OnClick_AutoParty");
		Confirm();
		party.SendMessage("OnClick_BattleStart");
		Frames(10);
		Confirm();
		Frames(30 * 60, () => GameController.gc is GameController_GuildWar g && g.battleState == GameController.BattleState.BattleBegin);
		var gc = (GameController_GuildWar)GameController.gc;
		Assert.Equal(2, gc.MySummonReady.Count);   // only the first hero starts on the field
		Assert.True(gc.EnemyHeros[0].isSpawn);   // the defenders' leader stands on the field, the rest wait
		Assert.All(gc.EnemyHeros.Skip(1), u => Assert.False(u.isSpawn));

		// Each time the mana fills the first slot, its hero is dragged out onto the field in front of the enemy.
		string log = Logged(() =>
		{
			for (int i = 0; i < 30 * 240 && gc.battleState == GameController.BattleState.BattleBegin; i++)
			{
				var slot = GameObject.Find("UIBattleMain_GuildWar(Clone)/SummonGrid/UIGuildWarSummon_4")?.GetComponent<UIGuildWarSummon>();
				if (slot != null && slot.BoxCollider.enabled) DragOut(slot.gameObject, Camera.main.WorldToScreenPoint(new Vector3(0f, 0f, 3f)));
				Frames(1);
			}
			Frames(300, () => Screen().Contains("LbGuildPoint/Label: +20"));
		});

		Assert.Empty(gc.MySummonReady);
		Assert.True(gc.fReaminBattleTime > 0f);   // ended by a side falling, not by the timer
		Assert.True(gc.MyUnit.All(u => u.isDied) || gc.EnemyHeros.All(u => u.isDied));
		Assert.Contains("LbGuildPoint/Label: +20", Screen());   // the end reply's guild war points
		Assert.Equal(2004, (long)Sent(log, PacketCode.COMM_PROTOCOL_GUILDWAR_END)["target_seq"]);   // the second guard of the map
	}
}
