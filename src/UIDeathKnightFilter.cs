/*
 * Lets the player pick hero constellation and race filters and keeps each set as a bit mask in
 * PlayerPrefs, where bit i stands for toggle i. Opening reads the masks into the toggles, the
 * select-all and deselect-all buttons write a mask and then reread it, and closing writes the
 * toggle states back.
 */
using UnityEngine;

public class UIDeathKnightFilter : MonoBehaviour {
	
	[SerializeField]
	SimpleCheckToggle[]		ConstellationToggles;

	[SerializeField]
	SimpleCheckToggle[]		RaceToggles;
	
	GameObject 				cachedGameObejct;
	
	#region MonoBehaviour methods
	
	void Awake()
	{
		cachedGameObejct = this.gameObject;
	}
	#endregion
	
	/// <summary>
	/// open UI
	/// </summary>
	public void OpenUI(EmptyDelegate result_dele = null)
	{				
		UpdateFilterFlag_HeroConstellation();
		UpdateFilterFlag_HeroRace();
		
		cachedGameObejct.SetActive(true);	
	}		
	
	/// <summary>
	/// Close UI
	/// </summary>
	public void CloseUI()
	{	
		RecordHeroFilter();
		
		cachedGameObejct.SetActive(false);
	}
	
	public void OnClickSelectAll_HeroConstellation()
	{
		PlayerPrefs.SetInt(Utility.PrefKeys.HeroConstellationFlag, int.MaxValue);
		UpdateFilterFlag_HeroConstellation();
	}
	
	public void OnClickDeselectAll_HeroConstellation()
	{
		PlayerPrefs.SetInt(Utility.PrefKeys.HeroConstellationFlag, 0);
		UpdateFilterFlag_HeroConstellation();
	}
	
	void UpdateFilterFlag_HeroConstellation()
	{
		// A missing key counts as all selected, because int.MaxValue sets bits 0 through 30. With
		// a stored mask of 5 (bits 0 and 2), toggles 0 and 2 are on.
		int filter_flags = PlayerPrefs.HasKey(Utility.PrefKeys.HeroConstellationFlag) ? PlayerPrefs.GetInt(Utility.PrefKeys.HeroConstellationFlag) : int.MaxValue;
		for(int i = 0; i < ConstellationToggles.Length; i++)
			ConstellationToggles[i].isToggle = (filter_flags & 1 << i) > 0;
	}
	
	public void OnClickSelectAll_HeroRace()
	{
		PlayerPrefs.SetInt(Utility.PrefKeys.HeroRaceFlag, int.MaxValue);
		UpdateFilterFlag_HeroRace();
	}
	
	public void OnClickDeselectAll_HeroRace()
	{
		PlayerPrefs.SetInt(Utility.PrefKeys.HeroRaceFlag, 0);
		UpdateFilterFlag_HeroRace();
	}
	
	void UpdateFilterFlag_HeroRace()
	{
		int filter_flags = PlayerPrefs.HasKey(Utility.PrefKeys.HeroRaceFlag) ? PlayerPrefs.GetInt(Utility.PrefKeys.HeroRaceFlag) : int.MaxValue;
		for(int i = 0; i < RaceToggles.Length; i++)
			RaceToggles[i].isToggle = (filter_flags & 1 << i) > 0;
	}
	
	public void RecordHeroFilter()
	{
		// The mask is rebuilt from scratch, so toggles 0 and 3 on give 1 | 8 = 9. Turning every
		// toggle off stores 0, which later reads back as none selected, unlike a missing key.
		int filter_flags = 0;
		for(int i = 0; i < ConstellationToggles.Length; i++){
			if(ConstellationToggles[i].isToggle)
				filter_flags |= 1 << i;
		}
		
		PlayerPrefs.SetInt(Utility.PrefKeys.HeroConstellationFlag, filter_flags);	
		
		// The race mask is rebuilt the same way and stored under its own key.
		filter_flags = 0;
		for(int i = 0; i < RaceToggles.Length; i++) {
			if(RaceToggles[i].isToggle)
				filter_flags |= 1 << i;
		}
		
		PlayerPrefs.SetInt(Utility.PrefKeys.HeroRaceFlag, filter_flags);
	}
	
}
