// Stand-in for Google Play Games (GooglePlayGames): configuration, and a social platform that
// Activate makes Social.Active; no player signs in, so no server auth code is given.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes { SuccessCached = -1, Success = 0, SignInRequired = 4 }

	public class PlayGamesClientConfiguration
	{
		public readonly List<string> Scopes = new List<string>();

		public class Builder
		{
			readonly PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();
			public Builder AddOauthScope(string scope) { config.Scopes.Add(scope); return this; }
			public PlayGamesClientConfiguration Build() => config;
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		class User : ILocalUser
		{
			public string userName => string.Empty;
			public string id => string.Empty;
			public bool authenticated => false;
			/// <summary>
			/// Sign-in always fails here without any prompt, where Play Games would try to sign the
			/// player in. ReportProgress and LoadAchievements likewise report failure and no
			/// achievements.
			/// </summary>
			public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
		}

		readonly User user = new User();
		public ILocalUser localUser => user;
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback?.Invoke(false);
		public void LoadAchievements(Action<IAchievement[]> callback) => callback?.Invoke(new IAchievement[0]);

		public static PlayGamesPlatform Instance { get; private set; }
		public PlayGamesClientConfiguration Configuration { get; private set; }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration) =>
			Instance = new PlayGamesPlatform { Configuration = configuration };

		public static PlayGamesPlatform Activate()
		{
			if (Instance == null) InitializeInstance(new PlayGamesClientConfiguration());
			Social.Active = Instance;
			return Instance;
		}

		public void GetServerAuthCode(Action<CommonStatusCodes, string> callback) =>
			callback?.Invoke(CommonStatusCodes.SignInRequired, string.Empty);

		public void SignOut() { }
	}
}
