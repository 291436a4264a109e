using System; using System.Linq; using PD.Common; using UnityEngine; using Xunit; using static GameHost;
public class ArenaProbeJobsC2
{
	public ArenaProbeJobsC2() { Fresh(); }
	[Fact]
	public void Probe()
	{
		Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_LOAD_HERO_INFO));
		Assert.Equal(ErrorCode.SUCCESS, Request(PacketCode.COMM_PROTOCOL_DEFENCE_PARTY_LOAD));
		MainLobbyController.StackOpenUI.Clear();
		MainLobbyController mc = new GameObject("MainLobby").AddComponent<MainLobbyController>();
		Frames(5);
		Console.WriteLine("heroes " + Singleton<AccountInfo>.instance.Heroes.Count);
		mc.OpenBattlePartyMng(Singleton<ResourceManager>.instance.GetResMap(9001), eBattleMode.ARENA, eUI.UI_PARTY);
		Frames(30);
		var wrap = UnityEngine.Object.FindObjectsOfType<UIWrapContent>().First(w => w.name == "HeroWrap");
		Console.WriteLine("wrap children " + wrap.transform.childCount + " cb=" + (wrap.onInitializeItem != null) + " max=" + wrap.maxIndex + " active=" + wrap.gameObject.activeInHierarchy);
		var lb = UnityEngine.Object.FindObjectsOfType<UIHeroListMng_Base>()[0];
		var bf = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
		var di = (System.Collections.IList)typeof(UIHeroListMng_Base).GetField("DataIndexing", bf).GetValue(lb);
		Console.WriteLine("DI " + di.Count + " cat=" + typeof(UIHeroListMng_Base).GetField("CurrentCategory", bf).GetValue(lb));
		foreach (var h in Singleton<AccountInfo>.instance.Heroes.Values) Console.WriteLine("hero " + h.uid + " idx " + h.heroIndex + " type " + Singleton<ResourceManager>.instance.GetResCreature(h.heroIndex)?.Type);
		for (int i = 0; i < wrap.transform.childCount; i++) { var c = wrap.transform.GetChild(i); Console.WriteLine(c.name + " " + c.gameObject.activeSelf + " " + c.localPosition); }
	}
}
