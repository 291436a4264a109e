/*
 * A popup that takes a code typed into an input field and sends it in an authentication-check
 * packet. It closes only after the server's callback reports no error. The instance property
 * reuses a copy already in the scene, or else loads the prefab and initializes it. Awake and
 * OnDestroy keep the static reference on a single live copy.
 */
using UnityEngine;

public class Popup_PlayCode : SingletonUiInterface
{
	protected static Popup_PlayCode s_Instance = null;
	public static Popup_PlayCode instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(Popup_PlayCode)) as Popup_PlayCode;
			}
			if (s_Instance == null)
			{
				// The prefab path is the prefab folder key with the class name appended, so the
				// prefab must carry the class's name.
				GameObject prefab = Resources.Load<GameObject>(Utility.Game.AppendString(Singleton_StringKeys.Path_Prefabs, typeof(Popup_PlayCode).Name));
				GameObject go = Instantiate(prefab) as GameObject;
				s_Instance = go.GetComponent(typeof(Popup_PlayCode)) as Popup_PlayCode;
				// Init runs only for a copy created here, not for one found in the scene.
				s_Instance.Init();
			}
			
			return s_Instance;
		}
	}
	
	public UIInput SeqInput;
	
	public void OnDestroy()
	{
		s_Instance = null;
	}
	
	protected virtual void Awake()
	{
		// The first copy to wake claims the static slot; any later copy destroys its own
		// Popup_PlayCode component.
		if (s_Instance == null)
			s_Instance = cachedGameObject.GetComponent<Popup_PlayCode>();
		else if (s_Instance != this)
			GameObject.Destroy(this);
	}
	
	public override void CloseWindow (bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		// Calls without confirmation are ignored, so only the success path in OnLoginCallback
		// closes the popup.
		if(bConfirm == false)
			return;
		base.CloseWindow (bConfirm, bMuteCloseSound, bLive);
	}
	public override void Init ()
	{
		base.Init ();
	}
	
	public void OnConfirm()
	{
		// The packet is fetched with OnLoginCallback registered before the input is checked; on
		// empty or placeholder input nothing is sent.
		var _packet = Singleton<NetWorkObject>.instance.GetPacket(NetWork_AuthCheck.packetCode, OnLoginCallback) as NetWork_AuthCheck;    			
		if (SeqInput.value != SeqInput.defaultText && string.IsNullOrEmpty(SeqInput.value) == false)
		{
			// Dashes and spaces are stripped, so "12-34 56" is sent as "123456".
			string targetSeq = SeqInput.value.Replace("-", string.Empty);
			targetSeq = targetSeq.Replace(" ", string.Empty);
			_packet.Send(AuthLinkInfo.EType.GUEST, string.Empty, "KakaoAccessToken", "KA", DeviceInfo.advertisingID, targetSeq);
		}					
	}
	
	void Callback_InvalidMessageBox(bool bResult) {
	}
	
	void OnLoginCallback(ErrorCode Code)
	{
		// On any error the popup stays open so the code can be entered again.
		if(Code != ErrorCode.NONE)
			return;	

		CloseWindow(true);		
	}	
}
