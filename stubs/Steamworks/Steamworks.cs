// Stand-in for the Steamworks.NET API and Steam's achievements service, for the run only: no sign-in is made.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamManager
    {
        public static bool Initialized
        {
            // Always true in this stub; the real SteamManager reports whether the Steam API
            // initialised.
            get { return true; }
        }
    }

    public static class SteamUser
    {
        public static bool BLoggedOn()
        {
            return false;
        }
    }

    public struct AppId_t
    {
        public uint m_AppId;
    }

    public static class SteamUtils
    {
        public const uint StandInAppId = 480;

        public static AppId_t GetAppID()
        {
            return new AppId_t { m_AppId = StandInAppId };
        }
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
    }

    public class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> registered = new List<Callback<T>>();

        private readonly DispatchDelegate func;

        private Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            registered.Add(callback);
            return callback;
        }

        internal static void Dispatch(T param)
        {
            foreach (var callback in registered.ToArray())
            {
                callback.func?.Invoke(param);
            }
        }
    }

    public static class SteamUserStats
    {
        private static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();

        public static bool GetAchievement(string name, out bool achieved)
        {
            achievements.TryGetValue(name, out achieved);
            // Returns true even for unknown names here; Steamworks returns false then.
            return true;
        }

        public static bool SetAchievement(string name)
        {
            achievements[name] = true;
            return true;
        }

        public static bool ClearAchievement(string name)
        {
            achievements[name] = false;
            return true;
        }

        public static bool StoreStats()
        {
            // Stored callbacks fire inside this call here; Steamworks delivers them later through
            // SteamAPI.RunCallbacks.
            Callback<UserStatsStored_t>.Dispatch(new UserStatsStored_t { m_nGameID = SteamUtils.StandInAppId });
            Callback<UserAchievementStored_t>.Dispatch(new UserAchievementStored_t { m_nGameID = SteamUtils.StandInAppId });
            return true;
        }

        public static bool RequestCurrentStats()
        {
            Callback<UserStatsReceived_t>.Dispatch(new UserStatsReceived_t { m_nGameID = SteamUtils.StandInAppId });
            return true;
        }
    }
}
