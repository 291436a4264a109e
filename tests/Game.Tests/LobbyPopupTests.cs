using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using PD.Common;
using Xunit;

public class LobbyPopupTests
{
	static string server;
	static string StartServer()
	{
		if (server != null) return server;
		var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
		var t = new TcpListener(IPAddress.Loopback, 0); t.Start();
		int tcp = ((IPEndPoint)t.LocalEndpoint).Port; t.Stop();
		string dir = AppContext.BaseDirectory;
		MethodInfo main = Assembly.LoadFrom(Path.Combine(dir, "GameServer.dll")).GetType("Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
		string[] args = { "--port", port.ToString(), "--tcp-port", tcp.ToString(), "--replies", Path.Combine(dir, "replies"), "--dll", dir };
		new Thread(() => main.Invoke(null, new object[] { args })) { IsBackground = true }.Start();
		Thread.Sleep(500);
		return server = "http://127.0.0.1:" + port + "/";
	}

	static void Frames(int n, Func<bool> until = null)
	{
		for (int i = 0; i < n && (until == null || !until()); i++)
		{
			EngineHost.RunFrame(1f / 30f);
			if (EngineHost.WaitingOnOutside) Thread.Sleep(5);
		}
	}

	static void Load(PacketCode code, string file)
	{
		string f = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "replies", file + ".json")).Trim().TrimStart('{').TrimEnd('}');
		Singleton<NetWorkObject>.instance.GetPacket(code, null);
		Singleton<NetWorkObject>.instance.RecvParser(NetWorkObject.EncodePacket("{\"result\":0,\"protocol\":" + (int)code + "," + f + "}"), false);
	}

	static string Screen()
	{
		var sb = new StringBuilder();
		foreach (var l in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (l.gameObject.activeInHierarchy && !string.IsNullOrEmpty(l.text)) sb.AppendLine(NGUITools.GetHierarchy(l.gameObject) + ": " + l.text);
		return sb.ToString();
	}

	static void Step(string name, Action a, int frames = 60)
	{
		Console.WriteLine("--- " + name);
		try { a(); Frames(frames); } catch (Exception e) { Console.WriteLine(e); }
		Console.WriteLine(Screen().Replace("\r", ""));
	}

	[Fact]
	public void Probe2()
	{
		var w = new StreamWriter("/tmp/jobsF/probe2.log") { AutoFlush = true };
		Console.SetOut(w);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", StartServer());
		EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		Load(PacketCode.COMM_PROTOCOL_SELECT_WORLD, "COMM_PROTOCOL_SELECT_WORLD");
		MainLobbyController.StackOpenUI.Clear();
		var mc = new GameObject("MainLobby").AddComponent<MainLobbyController>();
		Frames(5);
		Step("mail", () => mc.TopInfo.OnClickMail());
		Step("mail close", () => Popup_MailBox.instance.OnClickClose(), 5);
		Step("attendance", () => Popup_Attendance.instance.OpenWindow(null));
		Step("attendance close", () => Popup_Attendance.instance.OnClickClose(), 5);
		Step("quest", () => mc.lobby.OnClickQuest());
		Step("quest close", () => Popup_Quest.instance.CloseWindow(), 5);
		Step("mission", () => mc.lobby.OnClickMission());
		Step("mission close", () => Popup_Mission.instance.CloseWindow(), 5);
		Step("memo", () => mc.lobby.OnClick_Memorandum());
		Step("memo close", () => Popup_Memorendum.instance.OnClickClose(), 5);
		Step("config", () => mc.TopInfo.OnClickOption());
		Step("config close", () => Popup_ConfigurationNew.instance.OnClickClose(), 5);
		Step("chat", () => mc.TopInfo.OnClickChat());
		w.Flush();
	}

	[Fact]
	public void Probe()
	{
		var w = new StreamWriter("/tmp/jobsF/probe.log") { AutoFlush = true };
		Console.SetOut(w);
		try
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", StartServer());
			EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
			Load(PacketCode.COMM_PROTOCOL_SELECT_WORLD, "COMM_PROTOCOL_SELECT_WORLD");
			MainLobbyController.StackOpenUI.Clear();
			var mc = new GameObject("MainLobby").AddComponent<MainLobbyController>();
			Frames(5);
			var iap = new ResInAppProduct { encryptedIndex = "p64eEhHjsNiR1p2Fjbw0LQ==" };
			try { Console.WriteLine("row-key id: " + Utility.PacketCryptoServiceProvider.Decrypt("iinEGO/JAhAygIgKLMLL7A==", iap.currentKeyBytes)); } catch (Exception e) { Console.WriteLine(e.Message); }
			Console.WriteLine("enc: " + Utility.PacketCryptoServiceProvider.Encrypt("crystal_100", ResInAppProduct.key));
			Console.WriteLine("--- shop");
			Popup_Shop.instance.OpenUI(ResItem.eType.None, EShopMainCategory.Key);
			Frames(100, () => Popup_Shop.instance.gameObject.activeSelf);
			Frames(5);
			Console.WriteLine(Screen());
			var acc = Singleton<AccountInfo>.instance.account;
			Console.WriteLine("--- buy gold; gold " + acc.Gold + " crystal " + acc.Crystal_Total);
			GameObject.Find("Popup_Shop(Clone)/Wr_Product/UIShop_ProductInfo0").SendMessage("OnClick");
			Frames(3);
			Console.WriteLine(Screen());
			Popup_ShopBuyConfirm.instance.OnClickBuy();
			Frames(100, () => acc.Gold != 10000);
			Frames(3);
			Console.WriteLine("gold " + acc.Gold + " crystal " + acc.Crystal_Total);
			Console.WriteLine("--- package");
			Popup_Shop.instance.OnSelectMainCategory(0);
			Frames(3);
			Console.WriteLine(Screen());
			GameObject.Find("Popup_Shop(Clone)/Wr_Product/UIShop_ProductInfo0").SendMessage("OnClick");
			Frames(3);
			Console.WriteLine(Screen());
			Popup_ShopBuyConfirm.instance.OnClickBuy();
			Frames(3);
			Console.WriteLine(Screen());
			Console.WriteLine("link " + AuthLinkInfo.GetLinkType() + " tutorial " + TutorialManager.isTutorial);
			var sp = Popup_Shop.instance.ListProduct[0][0];
			Console.WriteLine("max " + sp.iMaxCount + " buy " + sp.iBuyCount + " price " + sp.GetBuyPrice() + " cons " + sp.resShop.ConsumeType);
			Singleton<InAppBillingHandler>.instance.RequestPurchase("1");
			Frames(30);
			Console.WriteLine(Screen());
			PopupMessagebox.instance.OnClick_Confirm();
			Frames(100, () => PopupMessagebox.instance.gameObject.activeSelf);
			Frames(3);
			Console.WriteLine("msg: " + PopupMessagebox.instance.Desc + " active " + PopupMessagebox.instance.gameObject.activeSelf);
		}
		catch (Exception e) { Console.WriteLine(e); }
		w.Flush();
	}
}
