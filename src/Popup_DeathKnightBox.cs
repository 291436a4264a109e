/*
 * Popup that wraps a UIDeathKnightFilter: Init opens the filter, Search records the filter choice
 * and closes with true, and Close just closes. The instance property finds a live popup or
 * instantiates the class-named prefab from the UIDeathKnight bundle. Awake and OnDestroy keep the
 * static field pointing at a single live component.
 */
using UnityEngine;

public class Popup_DeathKnightBox : SingletonUiInterface
{
	[SerializeField]	UIDeathKnightFilter			DeathKnightFilter;
	
	protected static Popup_DeathKnightBox s_Instance = null;
	public override void Init()
	{
		base.Init();
		DeathKnightFilter.OpenUI(null);
	}

	public void OpenPopup(ResultDelegate resultDele)
	{
		OpenWindow(resultDele);
	}
	
	public void OnClickClose()
	{
		CloseWindow();
	}
	
	public void OnClickSearch()
	{
		DeathKnightFilter.RecordHeroFilter();
		CloseWindow(true);
	}

    //------------------------------------------------------
    // Singleton
    //------------------------------------------------------
    public static Popup_DeathKnightBox instance
	{
		get
		{		
			if(s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(Popup_DeathKnightBox)) as Popup_DeathKnightBox;
			}
			
			if(s_Instance == null)
			{
				GameObject obj = Instantiate(ResourceManager.LoadData<GameObject>(AssetBundleNames.UIDeathKnight, typeof(Popup_DeathKnightBox).Name, ResourceManager.StringKeys.ext)) as GameObject;
				s_Instance = obj.GetComponent(typeof(Popup_DeathKnightBox)) as Popup_DeathKnightBox;
				// Init runs here only for a newly instantiated prefab; an instance found in the
				// scene is returned as it is.
				s_Instance.Init();
			}
			
			return s_Instance;
		}
	}
	
	public void OnDestroy()
	{
		s_Instance = null;
	}
	//------------------------------------------------------
	//------------------------------------------------------

	protected virtual void Awake()
	{
		if( s_Instance == null )
		{
			s_Instance = cachedGameObject.GetComponent<Popup_DeathKnightBox>();
		}
		else
		{
			if( s_Instance != this )
			{
				// Destroys just this duplicate component, not its GameObject.
				Destroy(this);
			}
		}
	}
}
