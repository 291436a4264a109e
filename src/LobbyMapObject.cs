/*
 * Keeps a lobby map object's name label, and its coming-soon label when that content is locked,
 * drawn over the object in the UI layer, and sets its notice badges. Init must run first, because
 * Update does nothing until both cameras are set. Init moves the labels under the lobby UI. Each
 * frame, Update then projects NamePosition from the main camera into the UI camera's space.
 * UpdateUI shows or hides the left mark for each UIType from account state. TouchActive switches
 * touch input and refreshes any LockContent on the object.
 */
using UnityEngine;

public class LobbyMapObject : MonoBehaviour
{
	public eUI UIType;
	public float fGab = 0.7f;

	public CommingSoon	cs = null;

    [SerializeField]
    GameObject LockIcon;

    [SerializeField]
    Transform NamePosition;

    [SerializeField]
    UILabel LbName;

    [SerializeField]
    UISprite	SpLeftMark;

	[SerializeField]
	GameObject	HideObjects;

	[SerializeField]
	UISprite	SpEventMark;

	Camera		SourceCamera;
	Camera		TargetCamera;

	Vector3 viewport_pos = Vector3.zero;

	/// <summary>
	/// Moves the name label under the lobby UI, using the UI_LOBBY screen from GetUI when mc.lobby
	/// is null. It sets layer 5, Unity's built-in UI layer, and resets the scale because changing a
	/// parent keeps the old world scale.
	/// </summary>
	public void Init(Camera main_camera, Camera ui_camera)
	{
		SourceCamera = main_camera;
		TargetCamera = ui_camera;

		#region Name
		LbName.text = Localization.Get(UIType.ToString()); 
		if(MainLobbyController.mc.lobby == null)
			LbName.cachedTransform.parent = ((UILobby)MainLobbyController.mc.GetUI(eUI.UI_LOBBY)).transform;
		else
			LbName.cachedTransform.parent = MainLobbyController.mc.lobby.transform;

		NGUITools.SetLayer(LbName.cachedGameObject, 5);
		LbName.cachedTransform.localScale = Vector3.one;
		LbName.cachedGameObject.SetActive(true);
		#endregion

		// The coming-soon label is moved into the UI only when its content type is locked; for
		// unlocked content it is left where it is.
		if (cs != null)
		{
			if (Singleton<ResourceManager>.instance.isLockContents(cs.contentsType))
		    {
				if(MainLobbyController.mc.lobby == null)
					cs.LbCommingSoon.cachedTransform.parent = ((UILobby)MainLobbyController.mc.GetUI(eUI.UI_LOBBY)).transform;
				else
					cs.LbCommingSoon.cachedTransform.parent = MainLobbyController.mc.lobby.transform;

				NGUITools.SetLayer(cs.LbCommingSoon.cachedGameObject, 5);
				cs.LbCommingSoon.cachedTransform.localScale = Vector3.one;
				cs.LbCommingSoon.cachedGameObject.SetActive(true);
		    }
		}
	}

	/// <summary>
	/// Recomputes the badge sprites from current account data, so it must be called again whenever
	/// that data changes.
	/// </summary>
	public void UpdateUI()
	{
		if(SpLeftMark != null)
		{
			switch(UIType)
			{
				case eUI.UI_TREASURE_SHOP:
					SpLeftMark.cachedGameObject.SetActive(Singleton<AccountInfo>.instance.TreasureShop.bIsForceRefresh(false));
				break;
				case eUI.UI_DESTINY_TEMPLE:
					SpLeftMark.cachedGameObject.SetActive(Singleton<AccountInfo>.instance.account.RefreshedDiceCount());
				break;	
				case eUI.UI_GUILD:
					SpLeftMark.cachedGameObject.SetActive((Singleton<AccountInfo>.instance.guild.hasWaitMemeber || Singleton<AccountInfo>.instance.guild.hasLetterNotice));
				break;
				case eUI.UI_TREASURE_HOUSE:
					SpLeftMark.cachedGameObject.SetActive(Singleton<AccountInfo>.instance.stage.TodayResetTreasure());
				break;
				case eUI.UI_LABORATORY:
					SpLeftMark.cachedGameObject.SetActive(Singleton<AccountInfo>.instance.account.CheckResearchComplete());
				break;
				// Any UIType without a rule hides the left mark.
				default:
					SpLeftMark.cachedGameObject.SetActive(false);
				break;	
			}
		}

		if( SpEventMark != null )
		{
			switch (UIType)
			{
				case eUI.UI_HERO_COMBINE:
				{
					if ( SpEventMark != null )
						SpEventMark.cachedGameObject.SetActive(Singleton<AccountInfo>.instance.HeroCombineEx.isExistEvent());
				}
				break;

				default:
				{
					SpEventMark.cachedGameObject.SetActive(false);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Turns the collider on or off. When turning it on, it also asks a LockContent component, if
	/// one exists, to recheck its lock.
	/// </summary>
	public void TouchActive(bool bActive)
	{
		GetComponent<Collider>().enabled = bActive;

		if (bActive)
		{
			var lobbyWorldUI_LockContent = GetComponent<LockContent>();
			if (lobbyWorldUI_LockContent != null) lobbyWorldUI_LockContent.UpdateLock();
		}
	}

    /// <summary>
    /// Follows the 3D object with a 2D label. Viewport (0.5, 0.5) maps to the UI camera's centre,
    /// and that point, made relative to the UI camera's transform, becomes the label's local
    /// position.
    /// </summary>
    void Update()
    {
		if (SourceCamera == null || TargetCamera == null)
			return;

        Vector3 pos = SourceCamera.WorldToViewportPoint(NamePosition.position);
        // Depth is zeroed so that only on-screen movement counts as a change, and so the UI point
        // lands on the UI camera's plane.
        pos.z = 0f;
        // Caching the last viewport point skips the conversion while neither the object nor the
        // camera moves.
        if (pos != viewport_pos)
        {
            viewport_pos = pos;
            pos = TargetCamera.ViewportToWorldPoint(pos);
            pos = TargetCamera.transform.InverseTransformPoint(pos);
            LbName.cachedTransform.localPosition = pos;

	        if (cs != null)
	        {
				if (Singleton<ResourceManager>.instance.isLockContents(cs.contentsType))
		            cs.LbCommingSoon.cachedTransform.localPosition = pos;
	        }
        }
    }

    /// <summary>
    /// A true value hides HideObjects; a false value shows them again.
    /// </summary>
    public void SetAciveLock(bool bActive)
    {
		if ( HideObjects != null )
			HideObjects.SetActive(!bActive);
    }

	public GameObject GetNameObject()
	{
		return LbName.cachedGameObject;
	}
}
