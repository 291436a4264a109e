/*
 * Lets the player pick which item slots and item sets to filter on, and keeps each choice as a
 * bitmask in PlayerPrefs where bit i matches toggle i. OpenUI builds the toggles once, then copies
 * both stored masks onto them. The select-all and deselect-all handlers write a full or empty mask
 * and refresh at once, while ordinary toggle clicks reach PlayerPrefs only through
 * RecordEquipmentFilter.
 */
using UnityEngine;

public class UIEquipmentFilter : MonoBehaviour
{
	/// <summary>
	/// Offset from toggle index to eITEMSLOT value: toggle 0 shows slot 1.
	/// </summary>
	private const int ItemSlotStartCount = 1;

	public EmptyDelegate 		ResultDelegate;

	private SimpleCheckToggle[]	ItemSlotToggles;
	private SimpleCheckToggle[] ItemSetToggles;
	private bool				isInit;

	[SerializeField]
	private UIGrid				ItemSlotGrid		= null;
	[SerializeField]
	private UIGrid				ItemSetGrid			= null;
	

	private void InitUI(  )
	{
		// The isInit guard keeps repeated OpenUI calls from instantiating a second set of toggles.
		if( isInit ) 
			return;

		int slotCount	= 8;
		int setCount 	= Singleton<ResourceManager>.instance.GetItemSetListCount( );
		if( ItemSlotToggles == null ) 	ItemSlotToggles		= new SimpleCheckToggle[slotCount];
		if( ItemSetToggles == null ) 	ItemSetToggles		= new SimpleCheckToggle[setCount];

		InitCheckLists();

		isInit = true;
	}

	// 아이템 필터에 넣을 인스턴스 초기 할당.
	void InitCheckLists()
	{
		Object prefab = SimpleCheckToggle.GetPrefab_SimpleCheckToggle();
		Transform tf = ItemSlotGrid.transform;
		GameObject instance;
		for( int i = 0; i < ItemSlotToggles.Length; ++i  )
		{
			instance = Instantiate( prefab ) as GameObject;
			Transform lTF = instance.transform;
			// Resets the local transform after parenting so each toggle sits at the grid's origin
			// and unit scale until the grid repositions it.
			lTF.parent = tf;
				lTF.localPosition = Vector3.zero;
				lTF.localRotation = Quaternion.identity;
				lTF.localScale = Vector3.one;
			ItemSlotToggles[i] =instance.GetComponent<SimpleCheckToggle>();
			// Grid에 사용되는 Bound값에 맞춰서 고정해준다. 
			instance.GetComponent<BoxCollider2D>().size = new Vector2( ItemSlotGrid.cellWidth, 45.0f );
			// WhichSlot( int ) 값에 따른 로컬라이징 텍스트 표시.
			UILabel temp = instance.GetComponentInChildren<UILabel>();
			if( temp != null )
			{
					temp.text = Utility.Game.GetLocItemSlot( (eITEMSLOT)(i+ItemSlotStartCount) );
			}
		}
		ItemSlotGrid.repositionNow = true;

		tf = ItemSetGrid.transform;
		for( int i = 0; i < ItemSetToggles.Length; ++i  )
		{
			instance = Instantiate( prefab ) as GameObject;
			Transform lTF = instance.transform;
			lTF.parent = tf;
				lTF.localPosition = Vector3.zero;
				lTF.localRotation = Quaternion.identity;
				lTF.localScale = Vector3.one;
			ItemSetToggles[i] =instance.GetComponent<SimpleCheckToggle>();
			instance.GetComponent<BoxCollider2D>().size = new Vector2( ItemSetGrid.cellWidth, 90.0f );
			// 세트 넘버 값에 따른 세트값 이름 로컬라이징 값.
			UILabel temp = instance.GetComponentInChildren<UILabel>();
			// Set numbers start at 1, so toggle i shows set i + 1.
			ResSetOption setRes = Singleton<ResourceManager>.instance.GetItemSet( i+1 );
			if( temp != null )
			{
				temp.text = setRes.SetName;
			}
		}
		ItemSetGrid.repositionNow = true;

		Utility.Game.sharedSB.Length = 0;
	}

	public void OpenUI( EmptyDelegate result_dele = null )
	{
		ResultDelegate = result_dele;

		InitUI();
		UpdateFilterFlag_ItemSlot();
		UpdateFilterFlag_ItemSet();

		gameObject.SetActive( true );
	}

	#region ItemSlot
	public void OnClickSelectAll_ItemSlot( )
	{
		// int.MaxValue sets bits 0 to 30, which turns on every toggle for up to 31 entries.
		PlayerPrefs.SetInt( Utility.PrefKeys.EQItemSlotFlag, int.MaxValue );
		UpdateFilterFlag_ItemSlot();
	}
	
	public void OnClickDeselectAll_ItemSlot( )
	{
		PlayerPrefs.SetInt( Utility.PrefKeys.EQItemSlotFlag, 0 );
		UpdateFilterFlag_ItemSlot();
	}
	
	private void UpdateFilterFlag_ItemSlot()
	{
		// With no stored key every bit counts as set, so the first opening shows every slot
		// selected; a stored 5, for example, turns on toggles 0 and 2 only.
		int value = PlayerPrefs.HasKey( Utility.PrefKeys.EQItemSlotFlag ) ? PlayerPrefs.GetInt( Utility.PrefKeys.EQItemSlotFlag ) : int.MaxValue;

		for ( int i = 0; i < ItemSlotToggles.Length; ++i )
		{
			ItemSlotToggles[i].isToggle = ( ( value & ( 1 << i ) ) > 0 );
		}
	}
	#endregion
	#region ItemSet
	public void OnClickSelectAll_ItemSet( )
	{
		PlayerPrefs.SetInt( Utility.PrefKeys.EQItemSetFlag, int.MaxValue );
		UpdateFilterFlag_ItemSet();
	}

	public void OnClickDeselectAll_ItemSet( )
	{
		PlayerPrefs.SetInt( Utility.PrefKeys.EQItemSetFlag, 0 );
		UpdateFilterFlag_ItemSet();
	}

	private void UpdateFilterFlag_ItemSet(  )
	{
		int value = PlayerPrefs.HasKey( Utility.PrefKeys.EQItemSetFlag ) ? PlayerPrefs.GetInt( Utility.PrefKeys.EQItemSetFlag ) : int.MaxValue;

		for ( int i = 0; i < ItemSetToggles.Length; ++i )
		{
			ItemSetToggles[ i ].isToggle = ( ( value & ( 1 << i ) ) > 0 );
		}

	}
	#endregion

	/// <summary>
	/// Rebuilds both masks from the current toggle states and overwrites the stored ones; until
	/// this runs, individual toggle changes are not saved.
	/// </summary>
	public void RecordEquipmentFilter()
	{
		int value = 0;
		for ( int i = 0; i < ItemSlotToggles.Length; ++i )
		{
			if ( ItemSlotToggles[i].isToggle )
			{
				// i & 31 keeps the shift inside an int's 32 bits.
				value |= ( 1 << ( i & 31 ) );
			}
		}
		PlayerPrefs.SetInt( Utility.PrefKeys.EQItemSlotFlag, value );
		
		
		value = 0;
		for ( int i = 0; i < ItemSetToggles.Length; ++i )
		{
			if ( ItemSetToggles[i].isToggle )
			{
				value |= ( 1 << ( i & 31 ) );
			}
		}
		PlayerPrefs.SetInt( Utility.PrefKeys.EQItemSetFlag, value );			
	}
}
