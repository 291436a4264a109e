/*
 * Chat options popup with two tabs that toggle bits in ChatManager's flag fields. The first tab
 * lists notice chat types and any other tab lists the languages in langs. Each tab change resizes
 * a shared pool of UIOptionItem rows under Grid and fills each visible row with its checked state
 * and localized name. A row click sets or clears the bit, saves the whole flag value to
 * PlayerPrefs and redraws the same list.
 */
using System.Collections.Generic;
using UnityEngine;

using Utility;

public class Popup_ChatOption : Singleton_AssetUI<Popup_ChatOption>
{
	/// <summary>
	/// Filled once in Init, one chat type per bit, so option i is the flag 2^i.
	/// </summary>
	private ChatManager.eChatType []	options;
	
	public Game.eLanguage []			langs;
	
	List<UIOptionItem>					optionItems	= new List<UIOptionItem>();

	public SimpleTabs					Tabs;

	public UIScrollView					Scroll;
	public UIGrid						Grid;

	public override void Init ()
	{
		base.Init ();

		Tabs.Init ();
		Tabs.SelectedCallback = OnSelectTab;

		// NOTICE : 마지막 아이템 기준
		float		temp = 0.0f;
		// Counts the low bits set in the mask 1023: 2^0 to 2^9 each share a bit with it, while
		// 2^10 = 1024 does not, so the loop stops with temp = 10.
		while( true )
		{
			if( 0 == (1023 & (int)Mathf.Pow( 2.0f, temp )) )
				break;

			temp += 1.0f;
		}

		// With temp = 10 this builds the flags 1, 2, 4, …, 512.
		options = new ChatManager.eChatType[(int)temp];
		for( int i = 0; i < options.Length ; ++i )
		{
			options[i] = (ChatManager.eChatType)(int)Mathf.Pow( 2.0f, i );
		}//end for
	}//end function

	public void OpenPopup (ResultDelegate resultDele = null)
	{
		OpenWindow (resultDele);

		// Every opening starts on the first tab, the notice options.
		Tabs.ForceClickTab (0);

	}//end function

	public void ClosePopup()
	{
		CloseWindow (false, false);
	}//end of ClosePopup

	public void OnSelectTab( int index )
	{
		Scroll.ResetPosition();
		Scroll.DisableSpring();

		// Index 0 or below shows notice options, and any other index shows languages.
		if( 0 >= index )
		{
			UpdateOption_Notice();
		}
		else
		{
			UpdateOption_Language();
		}//end if

		Grid.Reposition();
	}//end function

	/// <summary>
	/// Grows the row pool to NeedCount but never shrinks it. Extra rows are only hidden, so the
	/// first NeedCount rows are always the visible ones.
	/// </summary>
	void AdjustOptionItems( int NeedCount )
	{
		int		loopCnt = NeedCount - optionItems.Count;
		if( 0 < loopCnt )
		{
			UnityEngine.Object	prefab			= UIOptionItem.GetPrefab_UIOptionItem();

			for( int i = 0; i <loopCnt; ++i )
			{
				GameObject temp = Instantiate( prefab ) as GameObject;
				temp.transform.parent		= Grid.transform;
				// New rows start at the grid origin with a neutral transform; Grid.Reposition in
				// OnSelectTab lays them out afterwards.
				temp.transform.localPosition= Vector3.zero;
				temp.transform.localRotation= Quaternion.identity;
				temp.transform.localScale	= Vector3.one;
				
				optionItems.Add( temp.GetComponent<UIOptionItem>() );
			}//end for
		}//end if

		for( int i = 0; i < NeedCount ; ++i )
		{
			optionItems[i].cachedGameObject.SetActive(true);
		}//end for

		for( int i = NeedCount; i < optionItems.Count ; ++i )
		{
			optionItems[i].cachedGameObject.SetActive(false);
		}//end for
	}//end function

	void UpdateOption_Notice()
	{
		AdjustOptionItems( options.Length );

		for( int i = 0; i < optionItems.Count ; ++i )
		{
			// Only the first options.Length rows are active, so skipping hidden rows keeps i
			// inside options.
			if( false == optionItems[i].cachedGameObject.activeSelf )
				continue;

			optionItems[i].SetData( i, (ChatManager.optionFlag & options[i]) > 0, Localization.Get( options[i].ToString() ), OnClick_OptionNotice );
		}//end for
	}//end function

	void OnClick_OptionNotice( int index, bool bOn )
	{
		// Sets or clears only this row's bit, leaving the other options untouched.
		if( bOn )
			ChatManager.optionFlag |= options[index];
		else
			ChatManager.optionFlag &= ~options[index];

		PlayerPrefs.SetInt( PrefKeys.ChatOption, (int)ChatManager.optionFlag );

		// Redraws so every row reflects the updated flag value.
		UpdateOption_Notice();
	}//end function

	void UpdateOption_Language()
	{
		// The row count follows the length of langs, and row i maps to langs[i].
		AdjustOptionItems( langs.Length );

		for( int i = 0; i < optionItems.Count ; ++i )
		{
			if( false == optionItems[i].cachedGameObject.activeSelf )
				continue;
			
			optionItems[i].SetData( i, (ChatManager.langFlag & langs[i]) > 0, Localization.Get( langs[i].ToString() ), OnClick_OptionLanguage );
		}//end for
	}//end function
	
	void OnClick_OptionLanguage( int index, bool bOn )
	{
		if( bOn )
			ChatManager.langFlag |= langs[index];
		else
			ChatManager.langFlag &= ~langs[index];
		
		PlayerPrefs.SetInt( PrefKeys.ChatOptionLang, (int)ChatManager.langFlag );

		UpdateOption_Language();
	}//end function
};
