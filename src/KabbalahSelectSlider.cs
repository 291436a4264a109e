using UnityEngine;

/// <summary>
/// Dropdown for choosing a saved skill loadout; hidden until the tutorial is cleared and the
/// content is unlocked.
/// </summary>
public class KabbalahSelectSlider : MonoBehaviour
{
	// 본체 슬라이더
	public ButtonSlider		slider;
	// 선택된 인덱스
	[HideInInspector]
	public int 				selectedIndex;
	
	protected GameObject mGo;
	
	/// <summary>
	/// The game object this component is attached to. A short-cut to 'gameObject'.
	/// </summary>
	[HideInInspector]
	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null) mGo = gameObject;
			return mGo;
		}
	}

	void Start( )
	{
		// 콜백 세팅. 
		slider.eventDele = SelectedKabbalahSkillTab;
		
		// Either condition hides the whole widget and skips the callback-driven setup below.
		if( !TutorialManager.CheckTutorialClear( TutorialManager.eTutorial.Kabbalah ) 
			|| Singleton<ResourceManager>.instance.isLockContents( GlobalLockInfo.CONTENTS_NAME.KABBALAH_EXPAND ) )
		{
			cachedGameObject.SetActive(false);
			return;
		}
		
		// 슬라이더 각 값을 갱신. 
		for( int i =0; i<slider.Buttons.Length; i++ )
		{
			if( i < Singleton<AccountInfo>.instance.Kabbalah.maxSlotCount )
			{
				// 슬롯 라벨 갱신
				UILabel lb = slider.Buttons[i].GetComponentInChildren<UILabel>();
				lb.text = Singleton<AccountInfo>.instance.Kabbalah.GetName(i);
			}
			else
			{
				slider.Buttons[i].cachedGameObject.SetActive(false);
			}
		}
		
		// 불열린 슬롯은 제외하고,  변경되는 갯수만큼 빼서 제하면.. 사이즈는 맞게된다더라.. l0l 
		if( Singleton<AccountInfo>.instance.Kabbalah.maxSlotCount < slider.Buttons.Length )
			slider.ResizeBG( slider.Buttons.Length - Singleton<AccountInfo>.instance.Kabbalah.maxSlotCount );
		
		slider.ForceClickButton( Singleton<AccountInfo>.instance.Kabbalah.GetKabbalahIndexOnMode() );
		slider.LbMainButton.text = Singleton<AccountInfo>.instance.Kabbalah.GetName( Singleton<AccountInfo>.instance.Kabbalah.GetKabbalahIndexOnMode() );
	}
	
	/// <summary>
	/// Defense-party modes never save the chosen index; other modes save it under eBattleMode.NONE.
	/// </summary>
	void SelectedKabbalahSkillTab(int index)
	{
		selectedIndex = index;
	
		// save kabbalah index on this mode
		if(  SceneController.Mode != eBattleMode.ARENA_DEFENSEPARTY
			&& SceneController.Mode != eBattleMode.ARENACUP_DEFENSEPARTY 
	 		&& SceneController.Mode != eBattleMode.GUILDWAR_DEFENSEPARTY )
		{
			Singleton<AccountInfo>.instance.Kabbalah.SaveKabbalahIndexOnMode( index, eBattleMode.NONE );
		}
		
		// button text update
		slider.LbMainButton.text = Singleton<AccountInfo>.instance.Kabbalah.GetName(index);
		slider.FoldSlider(false);
	}
}
