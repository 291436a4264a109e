using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Root of the title scene: version check, physical server choice, patch, the terms, log-in
/// (a platform sign-in, else as a guest), the server list, entering the world, then the lobby
/// through the loading scene.
/// </summary>
public class TitleController : MonoBehaviour
{
	public enum eStep { VersionCheck, Patch, Agreement, WaitTouch, Login, ServerSelect, SelectWorld, Done, Error }

	static readonly string PrefKey_Agreement = "AgreeTerms";
	/// <summary>The forced tutorial's battle map.</summary>
	public static readonly int TutorialMapIndex = 1000;

	public UISlider ProcessBar;
	public UILabel LbProcess;
	public UILabel LbVersion;
	/// <summary>"Touch to start": tapped to log in.</summary>
	public UIButton BtStart;

	eStep step = eStep.VersionCheck;
	public eStep Step { get { return step; } }
	AssetBundlePatcher patcher;
	long lDownloadSize = 0;
	/// <summary>No language stored yet: InitLanguage stores English, and the picker shows after the version check.</summary>
	bool bFirstLanguage = false;

	void Start()
	{
		Time.timeScale = 1f;
		bFirstLanguage = PlayerPrefs.HasKey(Utility.PrefKeys.LanguageValue) == false;
		Utility.Game.InitLanguage();
		LbVersion.text = Define.Version;
		EventDelegate.Add(BtStart.onClick, OnClick_Start);
		BtStart.cachedGameObject.SetActive(false);
		SocialHandler.instance.Initialize();
		AlarmManager.instance.WakeUp();
		StartCoroutine(Process());
	}

	public void SetProcessBar(float f)
	{
		ProcessBar.value = Mathf.Clamp01(f);
	}

	public void SetProcessText(string text)
	{
		LbProcess.text = text;
	}

	/// <summary>The player agreed to download lDownloadSize bytes.</summary>
	public void StartAssetBundleDownload(long size)
	{
		lDownloadSize = size;
		SetProcessBar(0f);
	}

	IEnumerator Process()
	{
		// Version check: the server's addresses and switches.
		step = eStep.VersionCheck;
		SetProcessText(Localization.Get(LocKeys.Title_VersionCheck));
		VersionChecker version = Singleton<VersionChecker>.instance;
		yield return StartCoroutine(version.CheckVersion());
		if (!version.isChecked)
		{
			Fail(version.error);
			yield break;
		}
		if (bFirstLanguage)
		{
			bool bChosen = false;
			Popup_SelectLanguage.instance.OpenWindow(version.servers, delegate(bool b) { bChosen = true; });
			while (!bChosen)
				yield return null;
		}
		if (version.servers.Count > 1 && string.IsNullOrEmpty(version.SelectedServer))
		{
			bool bPicked = false;
			Popup_SelectPhysicalServer.instance.OpenWindow(version.servers, delegate(bool b) { bPicked = true; });
			while (!bPicked)
				yield return null;
		}

		// The patch: the patcher runs by itself and reports progress here.
		step = eStep.Patch;
		SetProcessText(Localization.Get(LocKeys.Title_PatchCheck));
		patcher = gameObject.AddComponent<AssetBundlePatcher>();
		patcher.SetTitleController(this);
		while (patcher.step != AssetBundlePatcher.eStep.Completed)
		{
			if (patcher.isError)
				yield break;	// the patcher shows its own message
			yield return null;
		}
		SetProcessBar(1f);

		// The terms, once.
		if (PlayerPrefs.GetInt(PrefKey_Agreement, 0) == 0)
		{
			step = eStep.Agreement;
			bool bAgreed = false;
			Popup_Agreement agreement = Singleton_AssetUI<Popup_Agreement>.instance;
			for (int i = 0; i < agreement.Toggles.Length; ++i)
				EventDelegate.Add(agreement.Toggles[i].onChange, agreement.ChangeToggleButtons);
			agreement.OpenWindow(delegate(bool b) { bAgreed = b; });
			while (!bAgreed)
				yield return null;
			PlayerPrefs.SetInt(PrefKey_Agreement, 1);
		}

		step = eStep.WaitTouch;
		SetProcessText(Localization.Get(LocKeys.Title_TouchToStart));
		BtStart.cachedGameObject.SetActive(true);
	}

	void Fail(string error)
	{
		step = eStep.Error;
		Singleton_AssetUI<PopupMessagebox>.instance.OpenPopup(MessageBoxType.MBT_Confirm, Utility.Game.GameExit,
			Localization.Get(LocKeys.Error), Utility.Game.AppendString(Localization.Get(LocKeys.Title_VersionCheckFailed), " " + error), Localization.Get(LocKeys.LOC_Confirm), null, false);
	}

	public void OnClick_Start()
	{
		if (step != eStep.WaitTouch)
			return;
		step = eStep.Login;
		BtStart.cachedGameObject.SetActive(false);
		SetProcessText(Localization.Get(LocKeys.Title_Login));
		// A platform sign-in first; without a signed-in user the account logs in as a guest.
		SocialHandler.instance.Authenticated(Callback_Authenticated);
	}

	void Callback_Authenticated(bool bSuccess)
	{
		AuthLinkInfo.SetLinkType(bSuccess ? AuthLinkInfo.EType.GOOGLEPLAYGAMES : AuthLinkInfo.EType.GUEST);
		NetWork_AuthCheck packet = (NetWork_AuthCheck)Singleton<NetWorkObject>.instance.GetPacket(NetWork_AuthCheck.packetCode, NetCallback_Auth);
		packet.Send(AuthLinkInfo.GetLinkType(), AuthLinkInfo.GetPlatformSequence(), AuthLinkInfo.GetAccessToken(), AuthLinkInfo.GetHeader(), DeviceInfo.advertisingID);
	}

	void NetCallback_Auth(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS)
		{
			step = eStep.WaitTouch;
			BtStart.cachedGameObject.SetActive(true);
			return;
		}
		step = eStep.ServerSelect;
		SetProcessText(Localization.Get(LocKeys.Title_ServerSelect));
		NetWork_AuthCheck packet = (NetWork_AuthCheck)Singleton<NetWorkObject>.instance.GetPacket(NetWork_AuthCheck.packetCode, null);
		Popup_ServerSelect.instance.OpenWindow(packet.servers, Callback_ServerSelect);
	}

	void Callback_ServerSelect(bool bResult)
	{
		if (!bResult)
			return;
		StartCoroutine(SelectWorld());
	}

	/// <summary>Connects the chosen world's TCP side (waiting two seconds at most), then enters the world.</summary>
	IEnumerator SelectWorld()
	{
		step = eStep.SelectWorld;
		NetWorkObject net = Singleton<NetWorkObject>.instance;
		net.WebGlCreate();
		net.Connect();
		float fEnd = RealTime.time + 2f;
		while (!(net.IsConnected() && net.TcpState == NetWorkObject.eTcpState.Enable) &&
			net.TcpState != NetWorkObject.eTcpState.Disable && RealTime.time < fEnd)
			yield return null;

		NetWork_AuthCheck auth = (NetWork_AuthCheck)net.GetPacket(NetWork_AuthCheck.packetCode, null);
		NetWork_AuthCheck.SServer info = auth.GetSelectServerInfo();
		if (info == null)
			yield break;
		// A new account names its character in the server list's input.
		string nick = info.IsExist ? string.Empty : Popup_ServerSelect.instance.input.value;
		NetWork_SelectWorld world = (NetWork_SelectWorld)net.GetPacket(PacketCode.COMM_PROTOCOL_SELECT_WORLD, NetCallback_SelectWorld);
		world.Send(info, nick, net.m_AuthSeq);
	}

	void NetCallback_SelectWorld(ErrorCode Code)
	{
		if (Code != ErrorCode.SUCCESS)
		{
			NetWork_AuthCheck packet = (NetWork_AuthCheck)Singleton<NetWorkObject>.instance.GetPacket(NetWork_AuthCheck.packetCode, null);
			Popup_ServerSelect.instance.OpenWindow(packet.servers, Callback_ServerSelect);
			return;
		}
		step = eStep.Done;
		MainLobbyController.StackOpenUI.Clear();
		// A new account (the world's tutorial flag unset) plays the forced tutorial's battle before the lobby.
		ResMap map = null;
		if (TutorialManager.isTutorial && TutorialManager.instance.CurrentStep == TutorialManager.eTutorial.ForceTutorial)
		{
			map = Singleton<ResourceManager>.instance.GetResMap(TutorialMapIndex);
			SceneController.SetMapInfo(map, eBattleMode.TUTORIAL);
		}
		LoadingController.SetLoadSceneInfo(map);
		SceneManager.LoadScene(LoadingController.LoadingScene);
	}
}
