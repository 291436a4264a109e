/*
 * Shows the player's raid rank icon, rank number and accumulated raid score, all read from
 * AccountInfo. The labels are filled in Init, which the instance getter calls only when it
 * instantiates the prefab, so the values are those of that moment.
 */
using UnityEngine;

public class Popup_RaidGradeTable : SingletonUiInterface
{
	
	[SerializeField]UISprite	SpRaidIcon;
	[SerializeField]UILabel		LbRaidRank;
	[SerializeField]UILabel		LbMyScore;
	
	protected static Popup_RaidGradeTable s_Instance = null;
	
	/////////////////////////////////////////////////
	// Singleton
	/////////////////////////////////////////////////
	public override void Init()
	{
		base.Init();
		
		// A rank of 0 or less hides the icon, and the rank label is then left unset.
		if(Singleton<AccountInfo>.instance.account.RaidRank <= 0)
		{
			SpRaidIcon.cachedGameObject.SetActive(false);
		}
		else
		{
			SpRaidIcon.cachedGameObject.SetActive(true);
			SpRaidIcon.spriteName = Utility.Game.GetRaidRankOfSprite( Singleton<AccountInfo>.instance.account.RaidRank );
			LbRaidRank.text = Singleton<AccountInfo>.instance.account.RaidRank.ToString();
		}
		
		// The shared StringBuilder is cleared before formatting and again afterwards.
		Utility.Game.sharedSB.Length = 0;
		Utility.Game.sharedSB.AppendFormat( Localization.Get(LocKeys.RaidScoreInfo), Singleton<AccountInfo>.instance.account.RaidScore_Stacked);
		LbMyScore.text = Utility.Game.sharedSB.ToString();
		
		Utility.Game.sharedSB.Length = 0;
	}
	
	/// <summary>
	/// Reuses a scene instance, or instantiates the prefab from the UIGuild bundle and calls Init
	/// on it.
	/// </summary>
	public static Popup_RaidGradeTable instance
	{
		get 
		{
			if (s_Instance == null)
				s_Instance = FindObjectOfType(typeof(Popup_RaidGradeTable)) as Popup_RaidGradeTable;
			
			if(s_Instance == null)
			{
				GameObject	NewObject = GameObject.Instantiate( ResourceManager.LoadData<GameObject>(AssetBundleNames.UIGuild, typeof(Popup_RaidGradeTable).Name, ResourceManager.StringKeys.ext) ) as GameObject;
				s_Instance = NewObject.GetComponent(typeof(Popup_RaidGradeTable)) as Popup_RaidGradeTable;
				s_Instance.Init();
			}
			return s_Instance;
		}
	}
	
	public void OnDestroy()
	{
		s_Instance = null;
	}
	
	/// <summary>
	/// A later duplicate removes only its own component.
	/// </summary>
	protected virtual void Awake()
	{
		// Retrieve singleton reference in editor
		if (s_Instance == null)
			s_Instance = cachedGameObject.GetComponent<Popup_RaidGradeTable>();
		else if (s_Instance != this)
			Destroy(this);
	}
}
