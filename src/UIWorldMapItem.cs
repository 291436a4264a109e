/*
 * Draws one continent button on the world map. Start sets its number and localized name from
 * Continent, which the map assigns right after creating the item. UpdateLockWorld recolors the
 * button for the account's progress and picks a badge for the highest difficulty reached.
 * SetGlobalLock replaces the contents with a coming-soon overlay, and SelectedEff toggles the
 * pulse used while the continent is selected.
 */
using UnityEngine;

public class UIWorldMapItem : MonoBehaviour 
{
	public readonly static Color orange = new Color(1f, 0.5f, 0f, 1f); // 0xFF7F00FF
	
	private static readonly string[] DifficultyImage = new string[] {"starsystem_08", "starsystem_09", "starsystem_10", "starsystem_hellpoint", "starsystem_15"};
	private static readonly string[] DifficultyKey	 = new string[] {LocKeys.Difficulty_Normal, LocKeys.Difficulty_Hard, LocKeys.Difficulty_VeryHard, LocKeys.Difficulty_Hell, LocKeys.Difficulty_Master};
	private static readonly Color[] DifficultyColor  = new Color[] {Color.green, Color.magenta, orange, Color.red, Color.yellow};
	
	
	private static readonly Color32 LockColor 	 = new Color32(204, 204, 204, 255);	// 0xCCCCCCFF
	private static readonly Color32 UnLockColor  = new Color32(255, 247, 153, 255);	// 0xFFF799FF
	
	
	private static readonly string UnLockSprName = "wmap_14";
	private static readonly string LockSprName   = "wmap_15";
	
	private static readonly string ContinentName = "ContinentName";
	
	private Transform mTrans;
	[HideInInspector]
	public Transform cachedTransform 	{ get { if (mTrans == null) mTrans = transform;  return mTrans;  } }
	
	protected GameObject mGo;
	[HideInInspector]
	public GameObject cachedGameObject 	{ get { if (mGo == null) mGo = gameObject;       return mGo;     } }
	
	public UILabel Lb_WorldNum;
	public UILabel Lb_WorldName;
	
	public UIButton BtSelect;
	public TweenScale tweenScale;

	public UISprite SpDifficulty;
	public UILabel LbDifficulty;
	public GameObject FxMaster;

	public int Continent = 0;
	
	[HideInInspector]
	public bool bLock = false;
	
	void Start()
	{
		Lb_WorldNum.text = Continent.ToString();
		Lb_WorldName.text = Localization.Get(Utility.Game.AppendString(ContinentName, Continent.ToString()));
	}
	
	public void UpdateLockWorld()
	{
		SelectedEff(false);
		
		// A continent is locked when it is within ContinentNum but past the easy-story continent.
		// Example: ContinentNum 5 with easy continent 3 locks continents 4 and 5, while 1 to 3 and
		// 6 onward stay unlocked.
		bLock = (Continent <= Singleton<AccountInfo>.instance.stage.ContinentNum && Continent > Singleton<AccountInfo>.instance.stage.GetStory_EasyContinent());
		
		BtSelect.normalSprite = (!bLock) ? UnLockSprName : LockSprName;
		
		if(bLock)
		{
			Lb_WorldName.color = LockColor;
		}
		else
		{
			Lb_WorldName.color = UnLockColor;
		}
		
		Lb_WorldNum.color = Lb_WorldName.color;

		if(bLock)
		{
			if(SpDifficulty.cachedGameObject.activeSelf)
				SpDifficulty.cachedGameObject.SetActive(false);
		}
		else
		{
			if(!SpDifficulty.cachedGameObject.activeSelf)
				SpDifficulty.cachedGameObject.SetActive(true);	
			
			// Scans tiers 4 down to 1 for the highest tier with a positive sub-stage value. Tier t
			// uses array slot t-1, so slot 4 (master) is reached only by promotion. If no tier
			// qualifies, the badge keeps its earlier look.
			for(int i=DifficultyImage.Length-1; i>=1; --i)
			{
				int sub = Singleton<AccountInfo>.instance.stage.GetStory_SubStage(Continent, i);
				
				if(sub > 0)
				{
					// Hell with 9 or more sub-stages and its last map cleared is shown as master; while
					// hell is locked, very hard is.
					if((i == 4 || (i == 3 && Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.STORYMODE_HELL))) && sub >= 9)
					{
						var maps = Singleton<ResourceManager>.instance.GetMapsInContinent(Continent, i);
						if( Singleton<AccountInfo>.instance.stage.IsClearedMap( maps[maps.Count-1] ) )
							i++;
					}
					
					// After a very hard promotion with hell locked, i is 4, and this step skips
					// hell to master. Example: with hell locked, very hard with 9 sub-stages and
					// its last map cleared goes from 3 to 4 to 5.
					if(Singleton<ResourceManager>.instance.isLockContents(GlobalLockInfo.CONTENTS_NAME.STORYMODE_HELL) && i == 4)
						i++;
					
					SpDifficulty.spriteName = DifficultyImage[i-1];
					LbDifficulty.text = Localization.Get(DifficultyKey[i-1]);
					LbDifficulty.color = DifficultyColor[i-1];
					// The master effect shows only at tier 5.
					FxMaster.SetActive( i == DifficultyImage.Length ? true: false );
					break;
				}
			}
		}
	}
	
	public void SetGlobalLock()
	{
		BtSelect.cachedGameObject.SetActive(false);
		Lb_WorldNum.cachedGameObject.SetActive(false);
		Lb_WorldName.cachedGameObject.SetActive(false);
		SpDifficulty.cachedGameObject.SetActive(false);
		LbDifficulty.cachedGameObject.SetActive(false);
		
		// Loads the coming-soon object by its type name and attaches it at the item's origin with
		// unit scale and no rotation.
		Object obj = ResourceManager.LoadData<Object>(AssetBundleNames.UICommon, typeof(CommingSoon).Name, ResourceManager.StringKeys.ext);
		GameObject go = Instantiate(obj) as GameObject;
		CommingSoon commingSoon = go.GetComponent<CommingSoon>();

		if(commingSoon != null)
		{
			commingSoon.contentsType = GlobalLockInfo.CONTENTS_NAME.STORYMODE_MAP_OPEN;
			commingSoon.transform.parent = cachedTransform;
			commingSoon.transform.localPosition = Vector3.zero;
			commingSoon.transform.localScale = Vector3.one;
			commingSoon.transform.localRotation = Quaternion.identity;
		}
	}
	
	public void SelectedEff(bool bSelected)
	{
		// Turning the tween off leaves the button at whatever size it had reached, so its scale is
		// reset to one.
		tweenScale.enabled = bSelected;

		if(!tweenScale.enabled)
			BtSelect.transform.localScale = Vector3.one;
	}
}
