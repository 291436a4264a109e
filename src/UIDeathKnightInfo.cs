/*
 * Fills one death knight entry made of a hero portrait, a name label, a status label and a shadow
 * sprite. The first SetData chooses between an owned look and an unowned look based on the hero's
 * DeathKnightLevel; the second always shows the missing look for a given hero index.
 */
using UnityEngine;
using System;

using ClientNet;

public class UIDeathKnightInfo : MonoBehaviour {		
	
	protected GameObject mGo;					
	[HideInInspector]public new GameObject cachedGameObject
	{
		get
		{
			if (mGo == null) { mGo = gameObject; }
			return mGo;
		}
	}
	
	#region UI SerializeField

	[SerializeField] private UIHeroInfo 	uiHeroInfo;
	[SerializeField] private UILabel		LbHeroName;
	[SerializeField] private UILabel		LbHeroStatus;
	[SerializeField] private UISprite		SpShadowBG;
	#endregion
	
	
	public void SetData(DeathKnightCtrl InDeathKnightCtrl, HeroInfo InHeroInfo)
	{
		// A level above 0 counts as owned. The real hero is shown and the name shows the level,
		// using one color at the maximum level and another below it; the status label copies that
		// color, and the shadow is hidden.
		if (InHeroInfo.DeathKnightLevel > 0) {
									
			uiHeroInfo.SetData(InHeroInfo, false, false);
			LbHeroName.text = Utility.Game.GetDeathKnightLevelFormatString(InHeroInfo.DeathKnightLevel); // 각성도 표시..
			LbHeroStatus.text = Localization.Get (LocKeys.Possesion);
			if (InHeroInfo.DeathKnightLevel == Utility.Game.HeroDeathKnightMaxLevel)
				LbHeroName.color = new Color32(194, 071, 240, 255);
			else
				LbHeroName.color = new Color32(247, 148, 029, 255);
			LbHeroStatus.color = LbHeroName.color;
			
			if(SpShadowBG.cachedGameObject.activeSelf)
				SpShadowBG.cachedGameObject.SetActive(false);	
		} else {
			// Not owned: the hero's resource entry is used only for its GroupID, and the portrait
			// shows the group's death knight entry instead.
			ResCreature TargetHero = Singleton<ResourceManager>.instance.GetResCreature (InHeroInfo.heroIndex);
			TargetHero = Singleton<ResourceManager>.instance.GetResDeathKnightCharInfo (TargetHero.GroupID);
			uiHeroInfo.SetData (TargetHero.Index,
			                    Utility.Game.HeroMaxLevel [5], 
			                    1, 6, 
			                    false, false, true);
			// The status stays empty, and the name alone tells whether
			// DeathKnightCtrl.CanEvolution allows this hero to evolve now.
			LbHeroStatus.text = string.Empty;
			if (InDeathKnightCtrl.CanEvolution (InHeroInfo)) { // 법구 완료되고 진화 전인 경우.
				LbHeroName.text = Localization.Get (LocKeys.LocExistHero);
				LbHeroName.color = new Color32 (222, 169, 112, 255);
			} else {
				LbHeroName.text = Localization.Get (LocKeys.LocNoGrowHero);
				LbHeroName.color = new Color32 (112, 191, 049, 255);
			}
			
			
			if(!SpShadowBG.cachedGameObject.activeSelf)
				SpShadowBG.cachedGameObject.SetActive(true);	
		}		
	}
	
	public void SetData(int HeroIndex, int Level, int Grade, int DeathKnightLevel)
	{		
		uiHeroInfo.SetData(HeroIndex, Level, DeathKnightLevel, Grade, false, false, true);
		
		ResCreature TargetHero = Singleton<ResourceManager>.instance.GetResCreature(HeroIndex);
		
		// The name text, empty status and gray color are the same for any arguments, and the
		// shadow is shown so the entry reads as absent.
		LbHeroName.text  	= Localization.Get(LocKeys.LocNoExistHero);
		LbHeroStatus.text 	= string.Empty;		
		LbHeroName.color	= new Color32(130, 127, 127, 255);
						
		if(!SpShadowBG.cachedGameObject.activeSelf)
			SpShadowBG.cachedGameObject.SetActive(true);		
	}	
}
