/*
 * Shows a hero class icon on a sprite and, when clicked, opens a tooltip whose title and body are
 * localized from keys built from the class name.
 */
using UnityEngine;

public class ButtonHeroClass : MonoBehaviour {

	ResCreature.eClass HeroClass;

	// Use this for initialization
	public void SetData (ResCreature.eClass hero_class) {
		HeroClass = hero_class;
		GetComponent<UISprite>().spriteName = Utility.Game.GetHeroClassSprite(HeroClass);
	}
	
	void OnClick()
	{
		if(HeroClass == ResCreature.eClass.None)
			return;
		// The shared builder is cleared before each key and after use, because other buttons reuse
		// the same instance.
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append("eClass");
		Utility.Game.sharedSB.Append(HeroClass);
		string title = Localization.Get(Utility.Game.sharedSB.ToString());
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append("Class_");
		Utility.Game.sharedSB.Append(HeroClass);
		Singleton_AssetUI<Popup_Tooltip>.instance.ShowTooltip(title,Localization.Get(Utility.Game.sharedSB.ToString()));
		Utility.Game.sharedSB.Length = 0;
	}
}
