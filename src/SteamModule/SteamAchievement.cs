using System.Collections.Generic;
using Steamworks;

namespace SteamModule
{
    /// <summary>
    /// Steam 업적
    /// </summary>
    public class SteamAchievement : Achievement
    {
        /// <summary>
        /// Every Steam id is this prefix plus an AchievementName member name. For example, a member
        /// Foo becomes SW_Foo.
        /// </summary>
        private const string PREFFIX = "SW_";

        private readonly uint appId;

        /// <summary>
        /// 유저의 통계치가 서버로부터 왔을 때 발생. 콜백의 결과로 받은 게임과 업적이 AppID와 같아야 한다.
        /// </summary>
        private readonly Callback<UserStatsReceived_t> OnUserStatsReceivedCallback;

        /// <summary>
        /// 통계치에 대한 업데이트 요청을 제출한 후 업데이트 시도가 완료되었을 때 트리거
        /// 업데이트가 유효한 경우 사용자의 통계는 로드되어있어야 한다.
        /// </summary>
        private readonly Callback<UserStatsStored_t> OnUserStatStoredCallback;

        /// <summary>
        /// 업적 저장 완료 시 트리거
        /// </summary>
        private readonly Callback<UserAchievementStored_t> OnUserAchievementStoredCallback;

        /// <summary>
        /// 달성 여부 (string은 업적 이름)
        /// </summary>
        private Dictionary<string, bool> info;

        /// <summary>
        /// Steam must already be running, because GetAppID and GetAchievement are called
        /// immediately. The callbacks are kept in fields so their registrations stay alive.
        /// </summary>
        public SteamAchievement()
        {
            currentUnlockedAchievementName = "";

            // 콜백 설정
            OnUserStatsReceivedCallback = Callback<UserStatsReceived_t>.Create(OnUserReceived);
            OnUserStatStoredCallback = Callback<UserStatsStored_t>.Create(OnUserStatStored);
            OnUserAchievementStoredCallback = Callback<UserAchievementStored_t>.Create(OnUserAchievementStored);

            // Steam App Id 접근
            appId = SteamUtils.GetAppID().m_AppId;

            info = new Dictionary<string, bool>();
            // Holds one entry per AchievementName, read once here. Later changes come only from
            // Lock and Unlock.
            var names = System.Enum.GetNames(typeof(AchievementName));
            string keyString;
            bool value;
            foreach (var name in names)
            {
                keyString = PREFFIX + name;
                // Its success result is ignored, and whatever value comes back is cached.
                SteamUserStats.GetAchievement(keyString, out value);
                info.Add(key: keyString, value: value);
            }
        }

        private string currentUnlockedAchievementName;

        /// <summary>
        /// 이미 해당 업적을 획득하였는가?
        /// </summary>
        /// <param name="id">업적 식별자</param>
        /// <returns></returns>
        public override bool IsAlreadyUnlocked(string id)
        {
            id = PREFFIX + id;
            // Unknown ids report false rather than throwing.
            return info.ContainsKey(id) && info[id];
        }

        public override void Lock(string id)
        {
            // Without Steam, nothing is recorded, not even the local cache.
            if (!SteamManager.Initialized)
            {
                return;
            }
            // Takes the bare name and adds the prefix itself, so an already prefixed id would get
            // it twice.
            id = PREFFIX + id;

            // 세이브 데이터 갱신
            info[id] = false;
            currentUnlockedAchievementName = id;

            // 업적 해제
            SteamUserStats.ClearAchievement(id);

            // 업적 저장
            SteamUserStats.StoreStats();
        }

        public override void Unlock(string id)
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            // The cache is updated before Steam is called, so it reads as unlocked even if storing
            // later fails.
            id = PREFFIX + id;

            // 세이브 데이터 갱신
            info[id] = true;
            currentUnlockedAchievementName = id;

            // 업적 달성
            SteamUserStats.SetAchievement(id);

            // 업적 저장
            SteamUserStats.StoreStats();
        }

        /// <summary>
        /// 현재 상태 요청
        /// </summary>
        /// <returns></returns>
        private bool RequestStates()
        {
            // Is Logged On
            if (!SteamUser.BLoggedOn())
            {
                // Stats can only be requested for a logged-on user.
                return false;
            }

            // Request user's stats
            return SteamUserStats.RequestCurrentStats();
        }

        /// <summary>
        /// 유저 데이터 수임 시 발생
        /// </summary>
        /// <param name="callback">스팀 데이터</param>
        private void OnUserReceived(UserStatsReceived_t callback)
        {
            // we may get callbacks for other games' stats arriving, ignore them
            if (appId != callback.m_nGameID)
            {
                return;
            }
        }

        /// <summary>
        /// 업적 및 통계 저장 후 발생
        /// </summary>
        /// <param name="callback">스팀 데이터</param>
        private void OnUserStatStored(UserStatsStored_t callback)
        {
            // Store results from other app ids are ignored.
            if (appId != callback.m_nGameID)
            {
                return;
            }
        }

        /// <summary>
        /// 유저 데이터 및 업적 저장 설공 풀 발생
        /// </summary>
        /// <param name="callback">스팀 데이터</param>
        private void OnUserAchievementStored(UserAchievementStored_t callback)
        {
            if (appId != callback.m_nGameID)
            {
                return;
            }
        }
    }
}
