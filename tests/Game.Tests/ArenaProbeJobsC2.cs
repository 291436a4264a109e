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
		mc.OpenBattlePartyMng(Singleton<ResourceManager>.instance.GetResMap(9001), eBattleMode.ARENA, eUI.UI_PARTY);
		Frames(30);
		var wrap = UnityEngine.Object.FindObjectsOfType<UIWrapContent>().First(w => w.name == "HeroWrap");
		for (int i = 0; i < 3; i++) wrap.transform.GetChild(i).gameObject.SendMessage("OnClick");
		Frames(5);
		foreach (var m in UnityEngine.Object.FindObjectsOfType<CharacterController>()) Console.WriteLine("CC on " + m.gameObject.name + " anim=" + (m.GetComponent<Animation>() != null));
		foreach (var m in UnityEngine.Object.FindObjectsOfType<Animation>()) Console.WriteLine("Anim on " + m.gameObject.name + " cc=" + (m.GetComponent<CharacterController>() != null) + " parent=" + m.transform.parent?.name);
		Singleton<AccountInfo>.instance.account.BattleStone = 10;
		((UIPartyMng_Normal)mc.GetUI(eUI.UI_PARTY)).OnClick_BattleStart();
		Frames(5);
		foreach (var m in UnityEngine.Object.FindObjectsOfType<Animation>()) Console.WriteLine("Anim2 on " + m.gameObject.name + " cc=" + (m.GetComponent<CharacterController>() != null) + " parent=" + m.transform.parent?.name);
		Singleton_AssetUI<PopupMessagebox>.instance.OnClick_Confirm();
		Frames(200);
		foreach (var u in UnityEngine.Object.FindObjectsOfType<Unit>()) { var md = (GameObject)typeof(Unit).GetField("Model", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance).GetValue(u); Console.WriteLine("unit " + u.name + " model=" + (md == null ? "null" : md.name + " cc=" + (md.GetComponent<CharacterController>() != null) + " anim=" + (md.GetComponent<Animation>() != null) + " comps=" + string.Join(",", md.GetComponents<Component>().Select(c => c.GetType().Name))) + " selfcc=" + (u.GetComponent<CharacterController>() != null)); }
		var bf = System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance;
		var dic = (System.Collections.IDictionary)typeof(MeshPool).GetField("DicMeshPools", bf).GetValue(MeshPool.instance);
		foreach (System.Collections.DictionaryEntry e in dic) foreach (var el in (System.Collections.IEnumerable)e.Value) { var o = (GameObject)el.GetType().GetField("obj", bf).GetValue(el); bool use = (bool)el.GetType().GetProperty("isUse", bf).GetValue(el);
			Console.WriteLine("pool " + e.Key + " use=" + use + " obj=" + (o == null ? "null" : o.name + " comps=" + string.Join(",", o.GetComponents<Component>().Select(c => c.GetType().Name)) + " parent=" + o.transform.parent?.name)); }
		Console.WriteLine("state " + GameController.gc?.battleState);
	}
}
