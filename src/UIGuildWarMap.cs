using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The war map of one guild: its crest, stars and defence count; the guild's lobby
/// reply lists its guards (the guild's row and a row per guard). Tapping a guard loads that
/// member's attack party and opens the guild war party screen against that member.
/// </summary>
public class UIGuildWarMap : MonoBehaviour
{
	public UIGuildCrest uiCrest;
	public UILabel LbGuildName;
	public UILabel LbStar;
	public UILabel LbRemainAttack;
	public UIGW_GuildItem GuildItem;
	public UIGrid GuardGrid;

	UIGuildWar owner;
	GuildCrestInfo guild;
	GuildWarMemberInfo selectedGuard;
	readonly List<UIGW_GuildGuard> guards = new List<UIGW_GuildGuard>();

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
		// The guild's lobby reply carries its members, the guards of its map.
		NetWork_GuildWar_LoadMainLobby packet = (NetWork_GuildWar_LoadMainLobby)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_LOADMAINLOBBY, NetAck_Guards);
		packet.Send(guild.uid);
	}

	void NetAck_Guards(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS)
		{
			return;
		}
		GuildItem.SetData(owner.FindGuildInfo(guild.uid));
		List<GuildWarMemberInfo> members = ((NetWork_GuildWar_LoadMainLobby)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_LOADMAINLOBBY)).Guards;
		GameObject prefab = ResourceManager.LoadData<GameObject>(AssetBundleNames.UIGuildWar, typeof(UIGW_GuildGuard).Name);
		while (guards.Count < members.Count)
		{
			guards.Add(NGUITools.AddChild(GuardGrid.gameObject, prefab).GetComponent<UIGW_GuildGuard>());
			guards[guards.Count - 1].name = prefab.name + (guards.Count - 1);
		}
		for (int i = 0; i < guards.Count; ++i)
		{
			guards[i].gameObject.SetActive(i < members.Count);
			if (i < members.Count)
			{
				guards[i].SetData(members[i], OnSelectGuard);
			}
		}
		GuardGrid.Reposition();
	}

	void OnSelectGuard(GuildWarMemberInfo Member)
	{
		selectedGuard = Member;
		NetWork_GuildWar_LoadAttackParty packet = (NetWork_GuildWar_LoadAttackParty)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_GUILDWAR_LOADATTACK_PARTY, NetAck_AttackParty);
		packet.Send(Member.uid);
	}

	void NetAck_AttackParty(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS)
		{
			return;
		}
		// The battle shows the guard and its guild.
		EnemyPartyInfo enemy = Singleton<AccountInfo>.instance.EnemyParty;
		enemy.strUserName = selectedGuard.name;
		enemy.GuildName = guild.name;
		enemy.GuildMarkIndex = guild.mark_index;
		enemy.GuildBgIndex = guild.bg_index;
		enemy.GuildLineIndex = guild.line_index;
		enemy.GuildColorIndex = guild.color_index;
		MainLobbyController.mc.OpenBattlePartyMng(owner.resMap, eBattleMode.GUILDWAR, eUI.UI_GUILDWAR_PARTY);
	}

	public void OnClick_Close()
	{
		gameObject.SetActive(false);
		owner.ReloadServerData();
	}
}
