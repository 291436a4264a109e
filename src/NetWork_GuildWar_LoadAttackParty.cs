/*
 * Loads a target user's guild war attack party into AccountInfo.EnemyParty. Send resets
 * EnemyParty, fully on a first try or only its list on a retry, then records the target seq and
 * sends it. Recv handles result 559 with the same GW_AttackedGuard countdown popup as the guild
 * war start reply. On success it reads power, leader hero seq and level, puts each hero in its
 * slot, puts the equipment into one dictionary that all heroes share, and adds Kavala entries to
 * EnemyParty.Kabbalah.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class NetWork_GuildWar_LoadAttackParty : NetWork_Base
{
	public NetWork_GuildWar_LoadAttackParty()
	{
		this.packet_code = PacketCode.COMM_PROTOCOL_GUILDWAR_LOADATTACK_PARTY;
	}

	public void Send(long user_seq, bool isRetry = false)
	{
		if (!isRetry)
		{
			// A retry calls only ClearList instead of running InitParty again.
			Singleton<AccountInfo>.instance.EnemyParty.InitParty(EnemyPartyInfo.eEnemyParty.GuildWar);
		}
		else
		{
			Singleton<AccountInfo>.instance.EnemyParty.ClearList();
		}
		Singleton<AccountInfo>.instance.EnemyParty.UserSeq = user_seq;
		base.packet.Add(packet_string.target_seq, user_seq);
		Singleton<NetWorkObject>.instance.Send(this);
	}

	public override void Recv(string Packet)
	{
		JSONObject root = JSONObject.Create(Packet, -2, false, false);

        int result = 0;
		root.GetField(ref result, packet_string.result, null);
		if (result != 0 && result != 559)
		{
			this.ErrorResult((ErrorCode)result, Packet);
			return;
		}
		if (result == 559)
		{
			string s = string.Empty;
			root.GetField(ref s, packet_string.time, null);
			DateTime dateTime;
			if (!DateTime.TryParse(s, out dateTime))
			{
				dateTime = DateTime.MaxValue;
			}
			TimeSpan timeSpan = dateTime.Subtract(AccountInfo.ServerTime);
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.AppendFormat(Localization.Get("GW_AttackedGuard"), timeSpan.Minutes, timeSpan.Seconds);
			Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, null, null, Utility.Game.sharedSB.ToString(), null, null, false);
			Utility.Game.sharedSB.Length = 0;
		}
		else
		{
			JSONObject info = root.GetField(packet_string.info);
			if (info != null)
			{
				info.GetField(ref Singleton<AccountInfo>.instance.EnemyParty.iPower, packet_string.power_guage, null);
				info.GetField(ref Singleton<AccountInfo>.instance.EnemyParty.lLeaderHeroSeq, packet_string.leader_hero_seq, null);
				info.GetField(ref Singleton<AccountInfo>.instance.EnemyParty.iLevel, packet_string.level, null);
				Dictionary<long, EquipmentInfo> sharedItems = new Dictionary<long, EquipmentInfo>();
				JSONObject heroes = info.GetField(packet_string.hero_info);
				if (heroes != null)
				{
					for (int i = 0; i < heroes.Count; i++)
					{
						int slot = 0;
						heroes[i].GetField(ref slot, packet_string.party_slot, null);
						JSONObject hero = heroes[i].GetField(packet_string.hero);
						if (hero != null)
						{
							HeroInfo heroInfo = RecvNetData.ReadHeroData(hero);
							// party_slot is 1-based, so slot 1 fills HeroSeq[0].
							Singleton<AccountInfo>.instance.EnemyParty.HeroSeq[slot - 1] = heroInfo.uid;
							Singleton<AccountInfo>.instance.EnemyParty.Heroes.Add(heroInfo.uid, heroInfo);
							// Every hero gets the same dictionary reference, so the items added
							// below, after the hero loop, are visible to every hero.
							heroInfo.DicItems = sharedItems;
							// SlotNum is set to 1 for every hero, whatever its party_slot.
							heroInfo.SlotNum = 1;
						}
					}
				}
				JSONObject items = info.GetField(packet_string.item_info);
				if (items != null)
				{
					for (int j = 0; j < items.Count; j++)
					{
						EquipmentInfo equipmentInfo = RecvNetData.ReadItemData(items[j]);
						// Items are keyed by uid, and a repeated uid makes Dictionary.Add throw.
						sharedItems.Add(equipmentInfo.uid, equipmentInfo);
					}
				}
				JSONObject kavala = info.GetField(packet_string.Kavala);
				if (kavala != null)
				{
					for (int k = 0; k < kavala.Count; k++)
					{
						int grade;
						int skillLevel;
						RecvNetData.ReadKavalaData(kavala[k], out grade, out skillLevel);
						// Each Kavala entry adds one skill from its grade and skill level, with 0
						// as the third argument.
						Singleton<AccountInfo>.instance.EnemyParty.Kabbalah.AddSkill(grade, skillLevel, 0);
					}
				}
			}
		}
		if (this.netCallback != null)
		{
			this.netCallback((ErrorCode)result);
		}
		this.ClearData();
	}
}
