// Stand-in for the Facebook SDK (Facebook.Unity): initializes, and sign-in reports no signed-in user.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; private set; }
		public string UserId { get; private set; }
		public string TokenString { get; private set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		/// <summary>
		/// onInitComplete runs before Init returns, and onHideUnity is never called; the SDK
		/// reports completion later by callback.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		/// <summary>No one signs in here: the login ends as cancelled, with no token.</summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			callback?.Invoke(new LoginResult());
		}

		public static void LogOut() { }

		class LoginResult : ILoginResult
		{
			public string Error => null;
			public bool Cancelled => true;
			public string RawResult => string.Empty;
			public AccessToken AccessToken => null;
		}
	}
}
