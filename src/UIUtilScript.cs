/*
 * Runs the loading screen. UILoading instantiates a hero panel under GoParent and writes a map tip
 * chosen at random by weight. UILoadingHero fills that panel from a hero picked at random from the
 * sprites in its image atlas. Sprite names are built in the utility class's shared string builder;
 * each step clears it before appending and clears it again when done, so other users of it start
 * with an empty builder.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDynamicSprite : UISprite
{
}

public class UILoading : MonoBehaviour
{
	public UISlider Progress;
	public UISprite SpBackGround;
	public UILabel  LbMapTip;
	protected GameObject mGo;
	[HideInInspector]
	public UILoadingHero loadingHeroUI;
	public static string    PrevSpriteName;
	
	public GameObject LoadingAccount;	//계정(누적)경험치 로딩
	
	public UIDownloadLoadingImageTexture dliTexture;	//업로드한 로딩배경 이미지 다운로드/사용
	
	public GameObject GoParent;
	
	public readonly int newbieAccountLevel = 10;

	#region prefab
	public static readonly string prefab_UILoadingHero = "UILoadingHero";
	#endregion
	
	[HideInInspector]
	public new GameObject cachedGameObject 
	{
		get{
			if(mGo == null)
			{
				mGo = gameObject;
			}
			
			return mGo;
		}
	}
	
	public static UnityEngine.Object GetPrefab_UILoadingHero()
	{
		return ResourceManager.LoadData<UnityEngine.Object>(AssetBundleNames.UICommon, prefab_UILoadingHero, ResourceManager.StringKeys.ext, false);
	}
	
	/// <summary>
	/// Takes the prefab from the common UI bundle and resets the copy's local position, rotation
	/// and scale so it sits exactly on GoParent whatever transform the prefab was saved with.
	/// </summary>
	public void PreloadLoadingHeroUI()
	{
		var parent = GoParent.transform;
		
		var obj = GetPrefab_UILoadingHero();
		var go = Instantiate(obj) as GameObject;
		go.name = prefab_UILoadingHero;
		var tr = go.transform;
		tr.parent = parent;
		tr.localPosition = Vector3.zero;
		tr.localRotation = Quaternion.identity;
		tr.localScale = Vector3.one;
		
		loadingHeroUI = go.GetComponent<UILoadingHero>();
	}

	public void initLoadingTip()
	{
		int iMapTipID = 0;
		if (SceneController.MapInfo != null)
			iMapTipID = SceneController.MapInfo.TipID;
		
		// Accounts at level 10 or below read the tip set one ID above the map's own.
		if (newbieAccountLevel  >= Singleton<AccountInfo>.instance.account.Level)
			iMapTipID++;
		
		//멀티로딩팁 출력.
		List<ResLoadingTip>	loadingTipList = Singleton<ResourceManager>.instance.GetResLoadingTip(iMapTipID);
		if (null == loadingTipList)
		{
			LbMapTip.text = string.Empty;
		}
		else
		{
			int iLoadingTipIdx = GetRandLoadingTipIdx(loadingTipList);
			
			Utility.Game.sharedSB.Length = 0;
			Utility.Game.sharedSB.Append("[F7941D]TIP. [FFFFFF]");
			Utility.Game.sharedSB.Append(Localization.Get(loadingTipList[iLoadingTipIdx].DescriptionKey));
			int prevHeight = LbMapTip.height;
			LbMapTip.text = Utility.Game.sharedSB.ToString();
			Utility.Game.sharedSB.Length = 0;

			// If the label grew taller after the text was set, the tip has wrapped, so it is
			// allowed two lines, left-aligned and raised to Y 48; otherwise it stays centred at Y
			// 36.
			if (LbMapTip.height > prevHeight) {
				LbMapTip.maxLineCount = 2;
				LbMapTip.alignment = NGUIText.Alignment.Left;
				LbMapTip.transform.localPosition = new Vector3(0,48,0);
			}
			else {
				LbMapTip.alignment = NGUIText.Alignment.Center;
				LbMapTip.transform.localPosition = new Vector3(0,36,0);
			}
		}
	}
	
	/// <summary>
	/// Weighted pick: each tip owns a range as wide as its Frequence. Example: weights 3 and 1 give
	/// maxIndex 5; draws 0 to 2 pick index 0 and a draw of 3 picks index 1, while a draw of 4 falls
	/// in no range and leaves the result at 0.
	/// </summary>
	private int GetRandLoadingTipIdx(List<ResLoadingTip> list)
	{
		int maxIndex = 1;
		for(int i = 0; i < list.Count; i++)
		{
			maxIndex +=  list[i].Frequence;
		}
		
		int random = Random.Range(0, maxIndex);
		
		int tempValue = 0;
		int returnValue = 0;
		for(int i = 0; i < list.Count; i++)
		{
			int saveValue = tempValue;
			tempValue += list[i].Frequence;
			
			if(random < tempValue && random >= saveValue)
			{
				returnValue = i;
				break;
			}
		}
		
		if(returnValue < list.Count)
			return returnValue;
		
		return 0;
	}
}

public class UILoadingHero : MonoBehaviour
{
	public UILabel LbHeroName;
	public UISprite SpHeroNameBG;
	public UISprite SpHeroRace;
	public UILabel LbHeroSay;
	public UISprite SpHeroImage;
	public UISprite SpBG;
	
	public UISprite[] SpHeroGradeStar;
	
	public void SetHeroLoadingUI()
	{
		string layerName = "loading_";
		string imageName = "img_";
		string bgName = "BG_";
		string lineName = "_line";
		string heroName = "Character_";
		// Each sprite name in the image atlas is cut after its first ten characters and parsed as
		// a creature index, so a name that is shorter or has no number there makes Substring or
		// int.Parse throw.
		int maxRnd = SpHeroImage.atlas.spriteList.Count;
		int[] heroIndex = new int[maxRnd];
		for(int i=0;i<maxRnd;i++)
		{
			string sTemp = SpHeroImage.atlas.spriteList[i].name.Substring(10);
			heroIndex[i] = int.Parse(sTemp);
		}
		int r = UnityEngine.Random.Range(0, heroIndex.Length);
		// If the index has no creature data, the panel is left unchanged.
		if(Singleton<ResourceManager>.instance.GetResCreature(heroIndex[r]) == null)
			return;
		ResCreature hero = Singleton<ResourceManager>.instance.GetResCreature(heroIndex[r]);
		
		ResSkill skill = Singleton<ResourceManager>.instance.GetResSkill(hero.UltimateSkill);
		
		LbHeroName.text = hero.Name;
		
		string baseAtlasName = Utility.Game.AppendString(AtlasNames.Atlas02, AtlasNames.Loading_Hero_Atlas);
		string heroAtlasName = Utility.Game.AppendString(AtlasNames.Atlas01, AtlasNames.HeroSprite_Atlas);

		switch(hero.Race)
		{
		case ResCreature.eRace.Angel:
			LbHeroName.gradientTop = Color.cyan;
			LbHeroName.gradientBottom = new Color(0f,131f/255f,129f/255f);
			LbHeroSay.gradientTop = Color.cyan;
			LbHeroSay.gradientBottom = new Color(0f, 110f/255f, 108f/255f);
			break;
		case ResCreature.eRace.Alliance:
			LbHeroName.gradientTop = new Color(1f, 247f/255f, 153f/255f);
			LbHeroName.gradientBottom = new Color(247f/255f, 148f/255f, 29f/255f);
			LbHeroSay.gradientTop = new Color(1f, 1f*204f/255f, 95f/255f);
			LbHeroSay.gradientBottom = new Color(243f/255f, 108f/255f, 0.253f);
			break;
		case ResCreature.eRace.Devil:
			LbHeroName.gradientTop = new Color(246f/255f, 204f/255f, 1f);
			LbHeroName.gradientBottom = new Color(191f/255f, 79f/255f, 249f/255f);
			LbHeroSay.gradientTop = new Color(246f/255f, 204f/255f, 1f);
			LbHeroSay.gradientBottom = new Color(191f/255f, 79f/255f, 249f/255f);
			break;
		case ResCreature.eRace.Emperor:
			LbHeroName.gradientTop = new Color(200f/255f, 244f/255f, 1f);
			LbHeroName.gradientBottom = new Color(1f/255f, 129f/255f, 213f/255f);
			LbHeroSay.gradientTop = new Color(200f/255f, 244f/255f, 1f);
			LbHeroSay.gradientBottom = new Color(1f/255f, 129f/255f, 213f/255f);
			break;
		case ResCreature.eRace.Nature:
			LbHeroName.gradientTop = new Color(230f/255f, 250f/255f, 1f*111f/255f);
			LbHeroName.gradientBottom = new Color(123f/255f, 165f/255f, 8f/255f);
			LbHeroSay.gradientTop = new Color(1f, 245f/255f, 104f/255f);
			LbHeroSay.gradientBottom = new Color(91f/255f, 158f/255f, 0f);
			break;
		}
		
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(baseAtlasName);
		Utility.Game.sharedSB.Append(layerName);
		Utility.Game.sharedSB.Append(imageName);

		// The millions digit of the creature index chooses the star sprite, and every star shown
		// uses that one name.
		switch( (heroIndex[r] / 1000000 ) %10 )
		{
		case 1: Utility.Game.sharedSB.Append("04"); break; //3성
		case 2: Utility.Game.sharedSB.Append("06"); break; //5성
		case 3: Utility.Game.sharedSB.Append("05"); break; //4성
		default: Utility.Game.sharedSB.Append("03"); break; //2성
		}

		// SpHeroGradeStar must hold at least hero.Grade entries; stars beyond the grade are not
		// hidden here, so any turned on by an earlier call stay on.
		for(int i = 0; i < hero.Grade; i++)
		{
			SpHeroGradeStar[i].spriteName = Utility.Game.sharedSB.ToString();
			SpHeroGradeStar[i].cachedGameObject.SetActive(true);
		}
		
		
		if(skill != null)
		{
			LbHeroSay.text = skill.Speech;
		}
		
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(baseAtlasName);
		Utility.Game.sharedSB.Append(layerName);
		Utility.Game.sharedSB.Append(imageName);
		Utility.Game.sharedSB.Append(hero.Race.ToString());
		SpHeroRace.spriteName = Utility.Game.sharedSB.ToString();
		SpHeroRace.MakePixelPerfect();
		// The race sprite name is still in the builder, so appending the line suffix to it gives
		// the name-background sprite.
		Utility.Game.sharedSB.AppendFormat(lineName);
		SpHeroNameBG.spriteName = Utility.Game.sharedSB.ToString();
		
		
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(baseAtlasName);
		Utility.Game.sharedSB.Append(layerName);
		Utility.Game.sharedSB.Append(bgName);
		Utility.Game.sharedSB.Append(hero.Race.ToString());
		SpBG.spriteName = Utility.Game.sharedSB.ToString();
		
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.Append(heroAtlasName);
			Utility.Game.sharedSB.Append(heroName);
		Utility.Game.sharedSB.Append(heroIndex[r].ToString());
		SpHeroImage.spriteName = Utility.Game.sharedSB.ToString();
		SpHeroImage.MakePixelPerfect();
		// Enlarges the image by an eighth after pixel-perfect sizing; for example, 400 by 320
		// becomes 450 by 360.
		SpHeroImage.width += System.Convert.ToInt32(SpHeroImage.width * 0.125f);
		SpHeroImage.height += System.Convert.ToInt32(SpHeroImage.height * 0.125f);
		
		Utility.Game.sharedSB.Length = 0;
	}
}
