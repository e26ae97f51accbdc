// Stand-in for the outside services: the Google Play Games plug-in with Unity's Social API (signs this machine's user in at once), Unity Analytics and Unity Ads (both only log).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;
        internal static bool active, signedIn;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => instance ??= new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            active = true;
            return Instance;
        }

        internal static void Reset() => active = signedIn = false;

        /// <summary>
        /// Once signed in, gives TRUCO_TOKEN, or else "token-" and the machine's user name, where
        /// the plug-in returns a token issued by Google.
        /// </summary>
        public string GetAccessToken()
        {
            if (!signedIn)
            {
                return null;
            }
            string token = Environment.GetEnvironmentVariable("TRUCO_TOKEN");
            return string.IsNullOrEmpty(token) ? "token-" + Environment.UserName : token;
        }
    }

    internal sealed class PlayGamesLocalUser : UnityEngine.SocialPlatforms.ILocalUser
    {
        public void Authenticate(Action<bool> callback)
        {
            // Signs in at once and calls back synchronously, succeeding only after Activate; the
            // plug-in authenticates against Play Games and answers later.
            PlayGamesPlatform.signedIn = PlayGamesPlatform.active;
            callback(PlayGamesPlatform.signedIn);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder RequireGooglePlus() => this;
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.ILocalUser localUser { get; } = new GooglePlayGames.PlayGamesLocalUser();
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            IEnumerable<string> pairs = (eventData ?? new Dictionary<string, object>()).Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture));
            Debug.Log("Analytics: " + customEventName + " {" + string.Join(", ", pairs) + "}");
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static void Initialize(string gameId, bool testMode) => Debug.Log("Advertisement.Initialize: " + gameId);
    }
}
