using PD.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameHost;

/// <summary>The pictorial book (job 10) from the lobby menu: its hero rows, filed by the birth grade digit of the hero index.</summary>
public class PictorialBookTests
{
	[Fact]
	public void BirthGradePage_ListsItsHeroRowsUnderTheChosenConstellation()
	{
		foreach (PacketCode code in new[] { PacketCode.COMM_PROTOCOL_SELECT_WORLD, PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO, PacketCode.COMM_PROTOCOL_LOAD_PICTORIAL_BOOK })
			Reply(code);
		MainLobbyController.StackOpenUI.Clear();
		SceneManager.LoadScene("MainLobby");
		Frames(5);
		MainLobbyController.mc.OpenMenu(eUI.UI_PICTORIAL_BOOK);
		UIPictorialBook book = (UIPictorialBook)MainLobbyController.mc.GetUI(eUI.UI_PICTORIAL_BOOK);
		Frames(5);

		// Hero 140001003: birth grade 4 (ten-millions digit), the third constellation (Snake).
		book.OnClickHeroBirthGrade(book.transform.Find("BtGrade4").gameObject);
		Frames(60, () => book.transform.Find("GmPictoralBookList").gameObject.activeSelf);
		book.ConstellationTabs.ForceClickTab(2);
		Frames(5);

		Transform row = book.transform.Find("UIPictorialBookList/WrapContent/Row1");
		Assert.True(row.gameObject.activeSelf);
		Assert.Equal(ResourceManager.instance.GetResCreature(140001003).IconName, row.Find("Hero0/SpUnitIcon").GetComponent<UISprite>().spriteName);
		Assert.False(row.Find("Hero1").gameObject.activeSelf);
		Assert.Equal(ResourceManager.instance.GetResCreature(140001003).Name, book.LbHeroName.text);   // the list selects its first hero
	}
}
