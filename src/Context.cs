/*
 * Collects the game's shared constants: scene names and numeric codes for SDK callbacks, popups,
 * popup notifications, network messages and player actions. It also holds direction values,
 * payment SDK strings, time scales and ad status values. Every field is const or static, so
 * callers read them without an instance even though the class derives from MonoBehaviour. GameData
 * uses SCENE_TITLE and SCENE_GAME, and FocusController scales its focus pulse by the time scale
 * pair.
 */
using UnityEngine;

public class Context : MonoBehaviour
{
    public const string STR_null = "null";

    public const string UNITY_EXTENTION = ".asb";

    public const string SCENE_TITLE = "Title";
    public const string SCENE_CHAPTER = "Chapter";
    public const string SCENE_GAME = "Game";

	public enum AppearType
	{
        Door, Left, Right, Drop
	}

    /// <summary>
    /// This is static but not const, so any code can change it at run time and every reader then
    /// sees the new value.
    /// </summary>
    public static float ORTHOGRAPHICS_SIZE = 1f;

    /// <summary>
    /// SDK callback types run from 0 to 6 without gaps.
    /// </summary>
    public const int SDK_TYPE_CHANGE_LAYER = 0;
    public const int SDK_TYPE_OPEN_EXIT = 1;
    public const int SDK_TYPE_PAY_SUCCESS = 2;
    public const int SDK_TYPE_PAY_FAILURE = 3;
    public const int SDK_TYPE_PAY_CANCLE = 4;
    public const int SDK_TYPE_AD_REWARD = 5;
    public const int SDK_TYPE_AD_FAILURE = 6;

    // 팝업타입
    public const int POPUP_TYPE_EXIT = 0;
    /// <summary>
    /// The values are not consecutive (0, 2, 4, 5, 11), so compare them as identifiers rather than
    /// treating them as a range or an index.
    /// </summary>
    public const int POPUP_TYPE_RESTART = 2;
    public const int POPUP_TYPE_PAUSE = 4;
    public const int POPUP_TYPE_NOT_OPEN = 5;
    public const int POPUP_TYPE_MATCH = 11;

    // 팝업 Notify
    public const int POPUP_NOTIFY_CLOSE = 0;
    /// <summary>
    /// Notify codes also skip numbers, for example 1, 2, 26 and 27; each value must stay distinct
    /// from the others in this group.
    /// </summary>
    public const int POPUP_NOTIFY_RESTART = 3;
    public const int POPUP_NOTIFY_BACK = 4;
    public const int POPUP_NOTIFY_REPLAY = 7;
    public const int POPUP_NOTIFY_EXIT = 8;
    public const int POPUP_NOTIFY_BUY_MATCH = 9;
    public const int POPUP_NOTIFY_CONTINUE = 12;
    public const int POPUP_NOTIFY_DIE = 13;
    public const int POPUP_NOTIFY_RESOURCE_DOWNLOAD = 14;
    public const int POPUP_NOTIFY_APP_CLOSE = 15;
    public const int POPUP_NOTIFY_NET_ERR_FIRST = 16;
    public const int POPUP_NOTIFY_NET_ERR_NONE = 17;
    public const int POPUP_NOTIFY_COMP_PURCHASE = 18;
    public const int POPUP_NOTIFY_FAIL_PURCHASE = 19;
    public const int POPUP_NOTIFY_OPEN_SHOP = 20;
    public const int POPUP_NOTIFY_SET_SDK_LISTENER = 21;
    public const int POPUP_NOTIFY_LANGUAGE = 22;
    public const int POPUP_NOTIFY_REWARD_MATCH = 23;
    public const int POPUP_NOTIFY_SHORTAGE_CONTINUE = 24;
    public const int POPUP_NOTIFY_OPEN_SHOP_CONTINUE = 25;
    public const int POPUP_NOTIFY_CLOSE_SHOP = 28;

    // 네트워크 타입
    public const int NETWORK_ERROR = -3;
    public const int NETWORK_TIMEOUT = -2;
    public const int NETWORK_SOCKET_CLOSE = -1;
    public const int NETWORK_REQUEST_CONNECT = 0;
    public const int NETWORK_LOGIN_UPDATE = 1;
    public const int NETWORK_REQUEST_DEFAULT_CHAPTER = 2;
    public const int NETWORK_PURCHASE_BEGIN = 3;
    public const int NETWORK_PURCHASE_END = 4;
    public const int NETWORK_UPDATE_CHAPTER = 5;
    public const int NETWORK_USE_CONTINUE = 6;
    public const int NETWORK_MATCH_BUY = 7;
    public const int NETWORK_CHAPTER_BUY = 8;

    // GameManager에서 사용하는 Action type 정의
    public const int ACTION_STAND = 0;
    public const int ACTION_MOVE = 1;
    public const int ACTION_MOVE_LEFT = 11;
    public const int ACTION_MOVE_RIGHT = 12;
    public const int ACTION_MOVE_UP = 13;
    public const int ACTION_MOVE_DOWN = 14;
    public const int ACTION_MOVE_CLIMB = 2;
    public const int ACTION_MOVE_CLIMB_SLIDE = 21;
    public const int ACTION_MOVE_CLIMB_UP = 22;
    public const int ACTION_MOVE_CLIMB_DOWN = 23;
    public const int ACTION_MOVE_CRAWL = 3;
    public const int ACTION_MOVE_CRAWL_LEFT = 31;
    public const int ACTION_MOVE_CRAWL_STOP = 32;
    public const int ACTION_MOVE_CRAWL_RIGHT = 33;
    public const int ACTION_MOVE_CRAWL_READY = 34;
    public const int ACTION_MOVE_CRAWL_STAND = 35;
    public const int ACTION_MOVE_LADDER = 4;
    public const int ACTION_MOVE_LADDER_UP = 41;
    public const int ACTION_MOVE_LADDER_DOWN = 42;
    public const int ACTION_MOVE_LADDER_STOP = 43;
    public const int ACTION_MOVE_LADDER_EDGE_UP = 44;
    public const int ACTION_MOVE_LADDER_EDGE_DOWN = 45;
    public const int ACTION_HOLD = 5;
    public const int ACTION_HOLD_PUSH_LEFT = 51;
    public const int ACTION_HOLD_PUSH_RIGHT = 52;
    public const int ACTION_HOLD_BOTH_PUSH_LEFT = 53;
    public const int ACTION_HOLD_BOTH_PUSH_RIGHT = 54;
    public const int ACTION_HOLD_BOTH_PULL_LEFT = 55;
    public const int ACTION_HOLD_BOTH_PULL_RIGHT = 56;
    public const int ACTION_HIDE = 6;
    public const int ACTION_HIDE_LEFT = 61;
    public const int ACTION_HIDE_RIGHT = 62;
    public const int ACTION_MATCH = 7;
    public const int ACTION_MATCH_LEFT = 71;
    public const int ACTION_MATCH_RIGHT = 72;
    public const int ACTION_LAND = 8;

    // 좀비 방향
    public const int LEFT = 0;
    public const int RIGHT = 1;

    // 결제시스템 
    public const string SDK_PRODUCT_CODE = "YOUR_PRODUCT_CODE";
    public const string SDK_PRODUCT_KEY = "YOUR_PRODUCT_KEY";
    public const string SDK_CALLBACK_KEY = "YOUR_CALLBACK_KEY";
    public const string SDK_MD5_KEY = "YOUR_MD5_KEY";
    public const string SDK_CALLBACK_URL = "";

    // Time scale
    public const float TURBO_TIMESCALE = 3f;
    public const float NORMAL_TIMESCALE = 1f;

    // Ad status check
    public static string YFCheckUrl = "http://assist.publisher.example/index.php/Home/ad/getStatus";
    /// <summary>
    /// There are three distinct values: -1, 0 and 1. Because they are static fields rather than
    /// const, they can be reassigned at run time.
    /// </summary>
    public static int YF_NOT_CHECK = -1;
    public static int YF_AD_INVISIBLE = 0;
    public static int YF_AD_VISIBLE = 1;
}
