/*
 * Asks for a nickname during the tutorial while the game is paused. OpenPopup freezes time and
 * shows an NPC question, and the question's callback reveals the input box. Confirm checks the
 * name locally before sending the world selection. OnServerSelect then either shows an NPC error
 * message or closes the window, which restores the time scale.
 */
using UnityEngine;

public class Popup_TutorialNickname : Singleton_AssetUI<Popup_TutorialNickname>
{
	private const int script_question = 99000;
	private const int script_failed = 99001;
	private const int script_exist = 99002;

	[SerializeField] private UIInput input = null;

	// tutorial
	[SerializeField] private GameObject InputBox = null;

	private float OldTimeScale;

    public void OpenPopup(ResultDelegate resultDele = null)
    {
		// 튜토리얼임.
		if ( TutorialManager.isTutorial == false )
		{
			OldTimeScale = Time.timeScale;
			CloseWindow(false, false);
			return;
		}

		OldTimeScale = Time.timeScale;
		Time.timeScale = 0f;

		InputBox.SetActive(false);
		Popup_NPCmessage.instance.OpenPopup(Singleton<TutorialManager>.instance.DicNpcMessages[script_question], false, Callback_NpcMessage);

		OpenWindow(resultDele);
	}

	public void Callback_NpcMessage(bool bResult)
	{
		InputBox.SetActive(true);
		Popup_NPCmessage.instance.OpenPopup(Singleton<TutorialManager>.instance.DicNpcMessages[script_question], false, null);
		Popup_NPCmessage.instance.BtNext.SetActive(false);
	}

    public override void OnEnable()
	{

	}

	public override void OnDisable()
	{
	
	}

	public void OnClick_Confirm()
	{
		bool isPossible = true;

		// Accepts 4 to 14 characters that differ from the placeholder; e.g. a 3-character name
		// fails.
		isPossible = (string.IsNullOrEmpty(input.value) == true || input.value == input.defaultText || input.value.Length < 4 || input.value.Length > 14) ? false : true;
		
		if(isPossible == false || Utility.FilterManager.Check_Filter(input.value, input.label.bitmapFont) == false || Utility.FilterManager.Check_FilterNick(input.value) == false)
		{
			Popup_NPCmessage.instance.OpenPopup(Singleton<TutorialManager>.instance.DicNpcMessages[script_failed], false, null);
			return;
		}

		NetWork_AuthCheck packet = (NetWork_AuthCheck)Singleton<NetWorkObject>.instance.GetPacket(NetWork_AuthCheck.packetCode, null);
		NetWork_AuthCheck.SServer info = packet.GetSelectServerInfo();

		NetWork_SelectWorld world = (NetWork_SelectWorld)Singleton<NetWorkObject>.instance.GetPacket(PacketCode.COMM_PROTOCOL_SELECT_WORLD, new NetworkDelegate(OnServerSelect));

		// An existing account sends an empty nickname; only a new account sends the typed name.
		if(info.IsExist == true) world.Send(info, string.Empty, Singleton<NetWorkObject>.instance.m_AuthSeq);
		else world.Send(info, input.value, Singleton<NetWorkObject>.instance.m_AuthSeq);
	}

	#region==================================창 관련

	private void OnServerSelect(ErrorCode Code)
    {
		// A taken name and any other failure show different NPC messages, and the popup stays open
		// for another try.
		if (Code == ErrorCode.ERROR_Already_exists_Nickname)
		{
			Popup_NPCmessage.instance.OpenPopup(Singleton<TutorialManager>.instance.DicNpcMessages[script_exist], false, null);
		}
		else if ((Code != ErrorCode.ERROR_Success))
		{
			Popup_NPCmessage.instance.OpenPopup(Singleton<TutorialManager>.instance.DicNpcMessages[script_failed], false, null);
		}
		else
		{
			AppTrackingManager.instance.OnEvent_RegisterNickName();
			CloseWindow(true, true);
		}
	}

	public override void CloseWindow(bool bConfirm = false, bool bMuteCloseSound = false, bool bLive = false)
	{
		Popup_NPCmessage.instance.OnClick_Skip();

		// Restores the scale saved in OpenPopup, e.g. from 0 back to 1 when the tutorial paused
		// the game.
		if (OldTimeScale != Time.timeScale)
		{
			Time.timeScale = OldTimeScale;
		}

		base.CloseWindow(bConfirm, bMuteCloseSound, bLive);
	}

	#endregion
}
