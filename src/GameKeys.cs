/// <summary>Sound asset names.</summary>
public static class SoundKeys
{
	/// <summary>
	/// Each value is spelled exactly as its constant's name, with the same case. Any rename must
	/// keep the value and the sound asset name identical.
	/// </summary>
	public const string Sound_lobby_Heroawaken_Background_Effect = "Sound_lobby_Heroawaken_Background_Effect";
	public const string Sound_lobby_Heroevolution_Background_Effect = "Sound_lobby_Heroevolution_Background_Effect";
	public const string Sound_lobby_Heroevolution_Star_Effect = "Sound_lobby_Heroevolution_Star_Effect";
	public const string sound_combat_levelup = "sound_combat_levelup";
	public const string sound_combat_partyeauip = "sound_combat_partyeauip";
	public const string sound_combat_partyunequip = "sound_combat_partyunequip";
	public const string sound_combat_result_box = "sound_combat_result_box";
	public const string sound_combat_result_box_open = "sound_combat_result_box_open";
	public const string sound_combat_result_box_spawn = "sound_combat_result_box_spawn";
	public const string sound_combat_result_count = "sound_combat_result_count";
	public const string sound_combat_vs = "sound_combat_vs";
	public const string sound_combination_success_item = "sound_combination_success_item";
	public const string sound_deathknihgt_contract = "sound_deathknihgt_contract";
	public const string sound_deathknihgt_rankup = "sound_deathknihgt_rankup";
	public const string sound_lobby_hero_combination = "sound_lobby_hero_combination";
	public const string sound_lobby_hero_enchant = "sound_lobby_hero_enchant";
	public const string sound_lobby_hero_enchantgage = "sound_lobby_hero_enchantgage";
	public const string sound_lobby_hero_nirvana = "sound_lobby_hero_nirvana";
	public const string sound_lobby_item_enchant_fail = "sound_lobby_item_enchant_fail";
	public const string sound_lobby_item_enchant_hammer = "sound_lobby_item_enchant_hammer";
	public const string sound_lobby_item_enchant_success = "sound_lobby_item_enchant_success";
	public const string sound_lobby_item_equip = "sound_lobby_item_equip";
	public const string sound_lobby_item_sell = "sound_lobby_item_sell";
	public const string sound_lobby_store_buy = "sound_lobby_store_buy";
	public const string sound_lobby_touch_building = "sound_lobby_touch_building";
	public const string sound_lobby_touch_close = "sound_lobby_touch_close";
	public const string sound_lobby_touch_start = "sound_lobby_touch_start";
	public const string sound_looby_result_complete = "sound_looby_result_complete";
	public const string sound_research_completed = "sound_research_completed";
	public const string sound_research_ing = "sound_research_ing";
	public const string sound_slotmachine_hit = "sound_slotmachine_hit";
	public const string sound_success_lock_item = "sound_success_lock_item";
}

/// <summary>Asset bundle names.</summary>
public static class AssetBundleNames
{
	/// <summary>
	/// All bundle names are lowercase. EffectPool loads the shadow from "effect" and
	/// EffectDataStorage from "gd_7". The arena controllers load their screens from "uiarena" and
	/// "uiarenacup".
	/// </summary>
	public const string Effect = "effect";
	public const string Gd_7 = "gd_7";
	public const string Music = "music";
	public const string UIArena = "uiarena";
	public const string UIArenaCup = "uiarenacup";
	public const string UIBattle = "uibattle";
	public const string UICommon = "uicommon";
	public const string UIConstellation = "uiconstellation";
	public const string UIDeathKnight = "uideathknight";
	public const string UIFriend = "uifriend";
	public const string UIGuild = "uiguild";
	public const string UIGuildWar = "uiguildwar";
	public const string UIHeroCombine = "uiherocombine";
	public const string UIHeroMng = "uiheromng";
	public const string UIItemCombine = "uiitemcombine";
	public const string UIKakaoFriend = "uikakaofriend";
	public const string UILaboratory = "uilaboratory";
	public const string UILobby = "uilobby";
	public const string UIShop = "uishop";
	public const string UIShopSummon = "uishopsummon";
	public const string UISpell = "uispell";
	public const string UITreasure = "uitreasure";
	public const string UIWorldMap = "uiworldmap";
}

/// <summary>Atlas folders (AtlasNames.AtlasNN) and atlas names, joined into a path.</summary>
public static class AtlasNames
{
	/// <summary>
	/// The folder names end with a slash, so joining adds no separator. For example, Atlas01
	/// followed by Unit_Atlas gives "Atlas01/Unit_Atlas".
	/// </summary>
	public const string Atlas01 = "Atlas01/";
	public const string Atlas02 = "Atlas02/";
	public const string HeroSprite_Atlas = "HeroSprite_Atlas";
	public const string Loading_Hero_Atlas = "Loading_Hero_Atlas";
	public const string Unit_Atlas = "Unit_Atlas";
}

public static class Define
{
	/// <summary>
	/// A const is copied into every use when that code is compiled, so changing it needs all users
	/// rebuilt.
	/// </summary>
	public const string Version = "1.0.0";
	public const string PackageName = "com.game.client";
}

/// <summary>Server flags: 1 on, 0 off.</summary>
public static class Global
{
	/// <summary>
	/// Plain ints rather than bools, so they compare directly with the numeric flags the server
	/// sends.
	/// </summary>
	public const int ON = 1;
	public const int OFF = 0;
}

/// <summary>Localized text by key.</summary>
public static class LM
{
	/// <summary>
	/// Passes the key straight to Localization.Get and adds no fallback or caching of its own.
	/// </summary>
	public static string Text(string key)
	{
		return Localization.Get(key);
	}
}

/// <summary>The game's log (files alias Debug = Log.Debug): to the engine's console.</summary>
public static class Log
{
	/// <summary>
	/// Named Debug so calls written as Log.Debug.Log read like the engine's Debug calls, and a file
	/// alias can point Debug here.
	/// </summary>
	public static class Debug
	{
		/// <summary>
		/// The message object goes to the engine unchanged, and the engine formats it.
		/// </summary>
		public static void Log(object message) { UnityEngine.Debug.Log(message); }
		public static void LogWarning(object message) { UnityEngine.Debug.LogWarning(message); }
		public static void LogError(object message) { UnityEngine.Debug.LogError(message); }
	}
}
