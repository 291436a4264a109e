/*
 * A lazily created singleton that handles Google Play Games sign-in through Unity's Social API and
 * Facebook login. Initialize must run first; it starts the Facebook SDK if needed and activates
 * Play Games with the profile scope. Authenticated signs in, or reuses an existing sign-in, then
 * requests a server auth code, keeps it as the token and reports success through the stored
 * callback. A busy flag drops overlapping requests, and a waiting indicator blocks input until the
 * result arrives. FB_Login follows the same shape, mapping the login result to an error string and
 * reporting success when that string is empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Facebook.Unity;

public delegate void ResultDelegate(bool success);

public class SocialHandler
{
	static private SocialHandler Instance;
	static public SocialHandler instance{
		get{
			if (Instance == null)
			{
				Instance = new SocialHandler ();
			}
			return Instance;
		}
	}


	private ResultDelegate delegateAuthenticated;

	static public bool bActiveGooglePlayGames = true;
	static public bool bActiveGameCenter = false;
	
	/// <summary>
	/// True from the start of Authenticated until its result is delivered; Initialize resets it.
	/// </summary>
	private bool bAuthenticating = false;
	
	// tocken which is recognized at server
	private string strToken = string.Empty;
	/// <summary>
	/// Name of the status code from the last server auth code request, kept even when that request
	/// fails.
	/// </summary>
	private string strResultServerAuthCode = string.Empty;


	private Dictionary<string, double> dictAchievements = new Dictionary<string, double>();

	// Facebook	
	private string strFBError = string.Empty;
	private ResultDelegate delegateFBLogin;

	public void Initialize ()
	{
		// Facebook
		if (!FB.IsInitialized) 
		{
			FB.Init(OnInitComplete, OnHideUnity);
		}

		// Google
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.AddOauthScope("profile")
			.Build();
		// InitializeInstance followed by Activate makes Play Games the active Social platform,
		// which isAuthenticated and the cast in SignOut rely on.
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();
		bAuthenticating = false;
	}



	public bool isAuthenticating {
		get { return bAuthenticating; }
	}

	public bool isAuthenticated {
		get { return Social.localUser.authenticated; }
	}

	public void Authenticated(ResultDelegate dele) {
		// A call made while another is running returns at once, and its callback is never invoked.
		if (bAuthenticating)
			return;

		bAuthenticating = true;
		this.delegateAuthenticated = dele;

		this.strToken = string.Empty;
		this.strResultServerAuthCode = string.Empty;

		// 스토어 로그인 요청은 백그라운드에서 처리
		Singleton_AssetUI<WaitingIndicator>.instance.ForceBlock();
		
		// Loggin on
		if (isAuthenticated)
			ProcessAuthentication(true);
		else
			Social.localUser.Authenticate(ProcessAuthentication);
	}


	public string resultServerAuthCode {
		get {
			return this.strResultServerAuthCode;
		}
	}

	void ProcessAuthentication (bool success) {
		if (success)
		{
			// get tocken
			PlayGamesPlatform.Instance.GetServerAuthCode(delegate(CommonStatusCodes codes, string token)
				{
					this.strToken = token;
					// Success needs both a success status and a non-empty token. Example:
					// SuccessCached with an empty token reports false.
					if(codes == CommonStatusCodes.Success || codes == CommonStatusCodes.SuccessCached)
					{
						success = !string.IsNullOrEmpty(this.strToken);
					}
					else
					{
						success = false;
					}
					
					this.strResultServerAuthCode = codes.ToString ();

					if(this.delegateAuthenticated != null)
						this.delegateAuthenticated(success);

					// Clearing the callback and the busy flag after the call lets the next
					// Authenticated call start fresh.
					this.delegateAuthenticated = null;
					this.bAuthenticating = false;

					Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();
				});
		}
		else
		{
			Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();

			if(this.delegateAuthenticated != null)
				this.delegateAuthenticated(success);
			this.delegateAuthenticated = null;
			this.bAuthenticating = false;
		}
	}
	
	
	private void LoadAchievements() {
		// Load achievements
		dictAchievements.Clear ();
		Social.LoadAchievements(HandleAchievementsLoaded);
	}
	
	private void HandleAchievementsLoaded(UnityEngine.SocialPlatforms.IAchievement[] achievements) {
		foreach(UnityEngine.SocialPlatforms.IAchievement achievement in achievements) {
			dictAchievements.Add(achievement.id, achievement.percentCompleted);
		}
	}
	
	void HandleAchievementDescriptionsLoaded(UnityEngine.SocialPlatforms.IAchievementDescription[] achievementDescriptions) {
		foreach(UnityEngine.SocialPlatforms.IAchievementDescription achievementDescription in achievementDescriptions) {
		}
	}
	
	
	// Progress achievement
	private void ReportProgress(string achievementId, double progress) {
		// Progress is skipped when not signed in. The cache changes only for ids already loaded,
		// and only when the report succeeds.
		if(isAuthenticated)
			Social.ReportProgress(achievementId, progress, delegate (bool success) {        
				// handle success or failure
				if(success && dictAchievements.ContainsKey(achievementId))
					dictAchievements[achievementId] = progress;
			});
	}
	
	public void SignOut (bool bReturnTitle = false) {
		// When Play Games is not signed in, this also returns before the Facebook logout and the
		// return to the title.
		if(!isAuthenticated)
			return;

		((PlayGamesPlatform)Social.Active).SignOut();

		Clear ();

		if(FB.IsLoggedIn)
		{
			FB.LogOut ();
		}
		if(bReturnTitle)
			Utility.Game.GoTitle();
	}

	public string GetToken ()
	{
		return this.strToken;
	}

	public string GetGameCenterInfo(){
		return string.Empty;
	}
	
	public string PlayerID()
	{
		if(isAuthenticated)
			return Social.localUser.id;
		else
			return string.Empty;
	}

	public void Clear()
	{
		this.strToken = string.Empty;
		this.strResultServerAuthCode = string.Empty;
	}

	// Facebook
	public void FB_Logout()
	{		
		if (FB.IsLoggedIn)
		{
				FB.LogOut ();
		}
	}

	public void FB_Login(ResultDelegate dele)
	{
		Singleton_AssetUI<WaitingIndicator>.instance.ForceBlock();

		{
			// A second call before the result arrives replaces the stored callback, so only the
			// latest caller is told.
			delegateFBLogin = dele;
			this.strFBError = string.Empty;

			var perms = new List<string>(){"public_profile", "email", "user_friends"};
			FB.LogInWithReadPermissions(perms, HandleResult);
		}
	}

	void FB_LoginResult()
	{
		Singleton_AssetUI<WaitingIndicator>.instance.ForceRelease();
		
		if (this.delegateFBLogin != null)
		{
			delegateFBLogin(string.IsNullOrEmpty(this.strFBError));
		}
		this.delegateFBLogin = null;
	}
	
	protected void HandleResult(IResult result) 
	{	
		if (result == null)
		{
			this.strFBError = "Null Response";
			FB_LoginResult ();
			return;
		} 

		// The checks run in order: error, cancel, non-empty raw result (success), otherwise empty.
		// Example: a cancelled login with no error text records Cancelled and reports false.
		if (!string.IsNullOrEmpty(result.Error))
		{
			this.strFBError = "Error Response";
		}
		else if (result.Cancelled) 
		{
			this.strFBError = "Cancelled";
		}
		else if (!string.IsNullOrEmpty(result.RawResult)) 
		{
			this.strFBError = string.Empty;
		}
		else
		{
			this.strFBError = "Empty Response";
		}
		
		FB_LoginResult ();
	}

	private void OnInitComplete() 
	{
		string message = string.Format("OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'", FB.IsLoggedIn, FB.IsInitialized);
	}

	private void OnHideUnity(bool isGameShown) 
	{
	}


}
