// Stand-in for the Unity engine's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the
// built-in platform has no signed-in user; a plug-in platform may be made Active in its place.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
    }

    public interface IAchievementDescription
    {
        string id { get; set; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
    }

    // The platform used when no plug-in is active: sign-in fails, nothing is reported or loaded.
    public class Local : ISocialPlatform
    {
        class User : ILocalUser
        {
            public string userName => string.Empty;
            public string id => string.Empty;
            public bool authenticated => false;
            /// <summary>
            /// Sign-in always fails here, whereas Unity's own Local platform signs in a placeholder
            /// local user and calls back with true, so code that waits for authentication never
            /// takes its signed-in path under this stub.
            /// </summary>
            public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
        }

        readonly User m_User = new User();
        public ILocalUser localUser => m_User;
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
        public void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(new IAchievement[0]); }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform s_Active;
        public static ISocialPlatform Active { get => s_Active ??= new Local(); set => s_Active = value; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void LoadAchievements(Action<IAchievement[]> callback) => Active.LoadAchievements(callback);
    }
}
