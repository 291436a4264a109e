/*
 * Keeps one scene-persistent component that forwards tracking events to Java methods on the Unity
 * player activity. Only the tutorial event sends anything, and only when gameUserId is non-empty.
 * Unlike the alarm code, these calls have no try/catch, so Java bridge exceptions reach the
 * caller.
 */
using UnityEngine;

public class AppTrackingManager : MonoBehaviour {
	
	private static AppTrackingManager Instance;
	public static AppTrackingManager instance{
		get{
			if(Instance == null)
			{
				GameObject obj = new GameObject("AppTrackingManager");
				DontDestroyOnLoad(obj);
				Instance = obj.AddComponent<AppTrackingManager>();
			}
			
			return Instance;
		}
	}

	private string gameUserId;
	/// <summary>
	/// False while gameUserId is null or empty.
	/// </summary>
	public bool isEnable
	{
		get{
			if(string.IsNullOrEmpty(gameUserId))
				return false;
			
			return true;
		}
	}

	public void OnEvent_RegisterNickName()
	{
	}

	private static readonly int PT_EventID_Login	= 54985;		// 로긴
	public void OnEvent_Login(string userId)
	{
	}
	
	private static readonly int PT_EventID_Tutorial	= 54986;		// 튜토리얼 끝 (가챠 전의 훈련장 종료시)
	public void OnEvent_Tutorial()
	{
		if(isEnable == false) return;
		
		// Sends the event ID and the user id to two separate activity methods.
		AndroidJavaClass unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject current_activity = unityActivity.GetStatic<AndroidJavaObject>("currentActivity");
		current_activity.Call("_Partytrack_sendEventID", PT_EventID_Tutorial);
		current_activity.Call("_Tune_Tutorial", gameUserId);
	}
}
