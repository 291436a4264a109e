/*
 * Shows one slot of the combine screen. A filled slot shows its equipment and selection line, and
 * an empty slot hides them and shows the notice label only when the slot is marked essential.
 * Visibility changes are made only when the active state differs.
 */
using UnityEngine;

public class UICombineEQSlot : MonoBehaviour {

	public bool 					isEssentialSlot {get; private set;}
	public bool 					isLock {get; private set;}

	[SerializeField]
	private UIEquipments			EquipemtInfo = null;
	[SerializeField]
	private UISprite				SpSelectLine = null;
	[SerializeField]
	private UILabel					LbSlotNotice = null;
	[SerializeField]
	private UISprite				SpLockIcon	 = null;

	[HideInInspector]
	public EquipmentInfo			SelectedItem = null;

	public void SetData( EquipmentInfo InInfo )
	{
		SelectedItem = InInfo;

		// 널인 경우에는 텍스트와 백그라운드를 지운다. 
		if( SelectedItem != null )
		{
			if( !EquipemtInfo.cachedGameObject.activeSelf )
			{
				EquipemtInfo.cachedGameObject.SetActive( true );
			}
			EquipemtInfo.SetData( InInfo );

			if( !SpSelectLine.cachedGameObject.activeSelf )
			{
				SpSelectLine.cachedGameObject.SetActive( true );
			}			
			if( LbSlotNotice.cachedGameObject.activeSelf )
			{
				LbSlotNotice.cachedGameObject.SetActive( false );
			}			
		}
		else
		{
			// 슬롯 공백에 대한 처리.
			if( EquipemtInfo.cachedGameObject.activeSelf )
			{
				EquipemtInfo.cachedGameObject.SetActive( false );
			}
			if( SpSelectLine.cachedGameObject.activeSelf )
			{
				SpSelectLine.cachedGameObject.SetActive( false );
			}

			// 슬롯 잠김, 편집 비활성화 처리... 
			if( isEssentialSlot )
			{
				if( !LbSlotNotice.cachedGameObject.activeSelf )
				{
					LbSlotNotice.cachedGameObject.SetActive( true );
				}			
			}
			else
			{
				if( LbSlotNotice.cachedGameObject.activeSelf )
				{
					LbSlotNotice.cachedGameObject.SetActive( false );
				}			
			}
		}
	}

	/// <summary>
	/// Shows or hides the notice at once, even while an item is in the slot; the next SetData with
	/// an item hides it again.
	/// </summary>
	public void SetEssentialSlot( bool chkVal )
	{
		if( LbSlotNotice.cachedGameObject.activeSelf != chkVal )
		{
			LbSlotNotice.cachedGameObject.SetActive( chkVal );
		}
		isEssentialSlot = chkVal;
	}

	/// <summary>
	/// Only the icon and the flag change; the slot's content and select callback are left as they
	/// are.
	/// </summary>
	public void SetLock( bool chkLock )
	{
		if( SpLockIcon.cachedGameObject.activeSelf != chkLock )
		{
			SpLockIcon.cachedGameObject.SetActive( chkLock );
		}
		isLock = chkLock;
	}

	/// <summary>
	/// Selection events come from the inner UIEquipments, which stays hidden while the slot is
	/// empty.
	/// </summary>
	public void SetOnSelectEvent( UIEquipments.SelectCallback eventDele )
	{
		EquipemtInfo.eventDele = eventDele;
	}
}
