using UnityEngine;

/// <summary>
/// The war map of one opponent guild: its crest, stars and defence count; attacking loads the
/// attack party against it and opens the guild war party screen.
/// </summary>
public class UIGuildWarMap : MonoBehaviour
{
	public UIGuildCrest uiCrest;
	public UILabel LbGuildName;
	public UILabel LbStar;
	public UILabel LbRemainAttack;

	UIGuildWar owner;
	GuildCrestInfo guild;

	public static UIGuildWarMap CreateComponent(Transform parent)
	{
		GameObject go = NGUITools.AddChild(parent.gameObject, ResourceManager.LoadData<GameObject>(AssetBundleNames.UIGuildWar, typeof(UIGuildWarMap).Name));
		return go.GetComponent<UIGuildWarMap>();
	}

	public void OpenUI(UIGuildWar InOwner, GuildCrestInfo InGuild)
	{
		owner = InOwner;
		guild = InGuild;
		uiCrest.SetData(guild);
		LbGuildName.text = guild.name;
		LbStar.text = guild.has_star.ToString();
		LbRemainAttack.text = Utility.Game.GetCountFormat(Singleton<AccountInfo>.instance.account.GuildWarRemainCount, UIGuildWar.Max_Atk_Count, false);
		gameObject.SetActive(true);
	}

	public void OnClick_Attack()
	{
		if (guild == null || Singleton<AccountInfo>.instance.account.GuildWarRemainCount <= 0) return;
		NetWork_GuildWar_LoadAttackParty packet = (NetWork_GuildWar_LoadAttackParty)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_LOADATTACK_PARTY, NetAck_AttackParty);
		packet.Send(guild.uid);
	}

	void NetAck_AttackParty(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS) return;
		MainLobbyController.mc.OpenBattlePartyMng(owner.resMap, eBattleMode.GUILDWAR, eUI.UI_GUILDWAR_PARTY);
	}

	public void OnClick_Close()
	{
		gameObject.SetActive(false);
		owner.ReloadServerData();
	}
}
