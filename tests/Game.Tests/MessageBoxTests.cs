using PD.Common;
using UnityEngine.SceneManagement;
using Xunit;
using static GameHost;

/// <summary>The message boxes with a price: the consume box of the treasure shop's paid refresh.</summary>
public class MessageBoxTests
{
	[Fact]
	public void TreasureShopRefresh_ConsumeBoxRefusesWhenCrystalsAreShort()
	{
		Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO);
		MainLobbyController.StackOpenUI.Clear();
		SceneManager.LoadScene("MainLobby");
		Frames(5);
		MainLobbyController.mc.OpenMenu(eUI.UI_TREASURE_SHOP);
		Frames(60);
		UITreasureShop shop = (UITreasureShop)MainLobbyController.mc.GetUI(eUI.UI_TREASURE_SHOP);
		AccountInfo.instance.account.Crystal_Total = 19;   // the refresh costs 20
		int sent = Singleton<NetWorkObject>.instance.PacketNum;

		shop.OnClick_Refresh();
		Assert.Equal("20", PopupMessagebox_Consume.instance.LbCost.text);
		PopupMessagebox_Consume.instance.OnClick_Confirm();
		Frames(2);

		Assert.Equal(Localization.Get(LocKeys.Msg_LowCrystal), Singleton_AssetUI<PopupMessagebox>.instance.Desc);
		Assert.Equal(sent, Singleton<NetWorkObject>.instance.PacketNum);
	}
}
