/*
 * Shows a race icon and opens a localized race tooltip on click. Static helpers build localization
 * and sprite keys by appending an enum name to a prefix in the shared builder. GetFontColorKey
 * maps races to label colors.
 */
using UnityEngine;

public class ButtonRace : MonoBehaviour {

	/// <summary>
	/// Indexed by GetFontColorKey in this order: Alliance, Nature, Emperor, Angel, then one entry
	/// shared by every other race.
	/// </summary>
	public static readonly Color[] FontColorKey = new Color[]{
		new Color(1f, 0.145098041f, 0.145098041f, 1)
		,new Color(0.635294138f, 0.964705884f, 0.0627450985f, 1)
		,new Color(0f, 0.384313732f, 0.960784314f, 1)
		,new Color(0.541176498f, 0.992156863f, 0.945098042f, 1)
		,new Color(0.854901969f, 0.0431372561f, 1, 1)
	};
	public static readonly string KeyRace = "Race_";
	public static readonly string KeyRaceDesc = "RaceDesc_";
	public static readonly string KeyIconName = "Icon_Race_";

	public int HeroIndex = 0;
	public ResCreature.eRace Race = ResCreature.eRace.Alliance;

	public static Color GetFontColorKey(ResCreature.eRace InRaceType)
	{
		switch(InRaceType)
		{
		case ResCreature.eRace.Alliance:	return FontColorKey[0];
		case ResCreature.eRace.Nature:		return FontColorKey[1];
		case ResCreature.eRace.Emperor:		return FontColorKey[2];
		case ResCreature.eRace.Angel:		return FontColorKey[3];
		default:							return FontColorKey[4];
		}
	}

	// Use this for initialization
	public void SetData (ResCreature.eRace race, int heroIndex) {
		Race = race;
		HeroIndex = heroIndex;
		GetComponent<UISprite>().spriteName = GetRaceIconName(Race);
	}
	
	void OnClick()
	{
		// None, and any value ordered below it, gets no tooltip.
		if(Race <= ResCreature.eRace.None)
			return;

		string title = Localization.Get(GetRaceNameKey(Race));

		Utility.Game.sharedSB.Length = 0;

		Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(title, Localization.Get(GetRaceDescKey(Race)));

		Utility.Game.sharedSB.Length = 0;
	}

	/// <summary>
	/// Each helper returns a new string but reuses the shared builder, so a call must finish before
	/// the next one starts. For example, Alliance gives Race_Alliance.
	/// </summary>
	public static string GetRaceNameKey(ResCreature.eRace rc)
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(KeyRace);		
		Utility.Game.sharedSB.Append(rc.ToString());	//race 이름
		return Utility.Game.sharedSB.ToString();
	}

	public static string GetRaceDescKey(ResCreature.eRace rc)
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(KeyRaceDesc);		
		Utility.Game.sharedSB.Append(rc.ToString());	//race 설명
		return Utility.Game.sharedSB.ToString();		
	}

	public static string GetRaceIconName(ResCreature.eRace rc)
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(KeyIconName);
		Utility.Game.sharedSB.Append(rc.ToString());
		return Utility.Game.sharedSB.ToString();
	}

	/// <summary>
	/// Overload for treasure dungeon types that uses the same icon prefix; a type named X gives
	/// Icon_Race_X.
	/// </summary>
	public static string GetRaceIconName(ResTreasureMap.eTreasureDungeonType type)
	{
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(KeyIconName);
		Utility.Game.sharedSB.Append(type.ToString());
		return Utility.Game.sharedSB.ToString();
	}
}
