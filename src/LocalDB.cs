/*
 * Keeps the game's saved settings and progress in Unity PlayerPrefs behind one static class:
 * sound, a top-20 score list, the selected and unlocked cars, gold, the rating flag, promotion
 * links and a versioned block of extra server data. Init must run first, since it loads the cached
 * fields and subscribes to the server-extra event. Gold is held in memory with an offset and is
 * written only by save. initExtraData and initExtraDataServerResult share the pending callback and
 * the extraDataGetted flag, so whichever result comes first, server or local, wins.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public sealed class LocalDB {
    /// <summary>
    /// Gold is stored as value + SALT, so a stored default of SALT means 0 gold; for example, 100
    /// gold is held as -920716.
    /// </summary>
    public const int SALT = -920816;
    const string SOUND_OFF = ".soundOff";
    const string RANK_LIST = ".ranklist";
    const string SELECT_CAR = ".selectCar";
    const string UNLOCK_CAR = ".unlockCar";
    const string GOLD = ".gold";
    const string GAME_RATED = ".rated";
    const string CROSS_PROMOTION_URL = "MktUrl";
    const string CROSS_PROMOTION_IMG_URL = "MktImgUrl";
    const string GAME_EXTRA_DATA_VERSION = "VerExtDt";
    const string GAME_EXTRA_DATA = "ExtDt";
    const string FIRST_OPEN = "FstOp";

    public static string promotionUrl = string.Empty; //跨推广
    public static string promotionImgUrl = string.Empty; //跨推广图
    static Action<string> getExtraDataCallBack;
    public static bool gameRated = false;
    public static bool firstOpen = true;
    public static bool extraDataGetted = false; //是否获得了服务器的数据
    private static List<RankObj> _rankList;
    private static int _selectCar = -1;
    private static int _gold = SALT;
    private static string extraData = string.Empty;

    private LocalDB()
    {
    }

    /// <summary>
    /// 清除所有数据
    /// </summary>
    public static void Clear()
    {
        PlayerPrefs.DeleteAll();
        _rankList = null;
        _selectCar = 0;
        _gold = SALT;
    }

    private static bool _hasInit = false;
    public static void Init()
    {
        if (_hasInit) { return; }
        RiseSdkListener.OnReceiveServerExtra += initExtraDataServerResult;
        _hasInit = true;

        _rankList = rankList;
        soundOff = soundOff;
        _selectCar = PlayerPrefs.GetInt(SELECT_CAR, 0);
        // The saved car is kept only if its bit is set in the unlock mask; for example, car 2 with
        // mask 1 gives 4 & 1 = 0, so selection falls back to car 0.
        _selectCar = ((1 << _selectCar) & unlockCar) == 0 ? 0 : _selectCar;
        _gold = PlayerPrefs.GetInt(GOLD, SALT);
        gameRated = intToBool(PlayerPrefs.GetInt(GAME_RATED, 0));
        promotionUrl = PlayerPrefs.GetString(CROSS_PROMOTION_URL, promotionUrl);
        promotionImgUrl = PlayerPrefs.GetString(CROSS_PROMOTION_IMG_URL, promotionImgUrl);
        extraData = PlayerPrefs.GetString(GAME_EXTRA_DATA, extraData);
    }

    #region 游戏数据x
    public static List<RankObj> rankList
    {
        get
        {
            // The list is loaded lazily, once, from a JSON array of objects with "name" and
            // "score"; a missing or empty string yields an empty list.
            if (_rankList == null)
            {
                string localStr = PlayerPrefs.GetString(RANK_LIST, null);
                _rankList = new List<RankObj>();
                if (localStr != null && localStr != string.Empty)
                {
                    List<JsonData> datalist = JsonMapper.ToObject<List<JsonData>>(localStr);
                    foreach (JsonData jo in datalist)
                    {
                        RankObj tRankOjb = new RankObj();
                        tRankOjb.name = (string)jo["name"];
                        tRankOjb.score = (int)jo["score"];
                        _rankList.Add(tRankOjb);
                    }
                }
            }
            return _rankList;
        }
    }

    public static bool soundOff
    {
        get { return PlayerPrefs.GetInt(SOUND_OFF, 0) > 0; }
        set { PlayerPrefs.SetInt(SOUND_OFF, value ? 1 : 0); }
    }

    public static RankObj addScore(string pname, int score)
    {
        RankObj tRankObj = new RankObj();
        tRankObj.name = pname;
        tRankObj.score = score;
        rankList.Add(tRankObj);
        // Sorting highest score first and then trimming from index 20 keeps the 20 best scores;
        // with 21 entries, tD is 1 and the lowest one is dropped.
        rankList.Sort(_compareTo);
        //保存最近20条
        int tD = rankList.Count - 20;
        if (tD > 0) { rankList.RemoveRange(20, tD); }
        PlayerPrefs.SetString(RANK_LIST, JsonMapper.ToJson(rankList));
        Debug.Log(PlayerPrefs.GetString(RANK_LIST));
        return tRankObj;
    }

    /// <summary>
    /// Orders by score, descending; equal scores compare as 0, and List.Sort does not promise to
    /// keep their order.
    /// </summary>
    static int _compareTo(RankObj obj1, RankObj obj2)
    {
        int result;
        if (obj1.score > obj2.score)
        {
            result = -1;
        }
        else if (obj1.score == obj2.score)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    #endregion

    #region 玩家数据
    public static int selectCar
    {
        get { return _selectCar; }
        // Unlike gold, the selection is written to PlayerPrefs at once.
        set
        {
            _selectCar = value;
            PlayerPrefs.SetInt(SELECT_CAR, value);
        }
    }

    /// <summary>
    /// 车辆解锁情况
    /// unlock[0] == 1 时表示第一辆已解锁
    /// unlock[2] == 1 时表示第三辆已解锁
    /// </summary>
    public static byte unlockCar
    {
        get
        {
            // The default of 1 means only car 0 is unlocked; bit n stands for car n, which caps
            // the mask at eight cars.
            return (byte)PlayerPrefs.GetInt(UNLOCK_CAR, 1);
        }
        set
        {
            PlayerPrefs.SetInt(UNLOCK_CAR, value);
        }
    }

    public static int gold
    {
        get { return _gold - SALT; }
        // The setter changes only memory; call save to persist it.
        set { _gold = value + SALT; }
    }

    public static void save()
    {
        // PlayerPrefs.Save also writes to disk every other pref set since the last save.
        PlayerPrefs.SetInt(GOLD, _gold);
        PlayerPrefs.Save();
    }
    #endregion

    private static bool intToBool(int num)
    {
        return num > 0 ? true : false;
    }
    private static int boolToInt(bool value)
    {
        return value ? 1 : 0;
    }

    /// <summary>
    /// 评分
    /// </summary>
    /// <param name="state"></param>
    public static void updateGameRated(bool state)
    {
        gameRated = state;
        PlayerPrefs.SetInt(GAME_RATED, boolToInt(state));
    }

    /// <summary>
    /// 跨推广
    /// </summary>
    /// <param name="url"></param>
    public static void updatePromotionUrl(string url)
    {
        promotionUrl = url;
        PlayerPrefs.SetString(CROSS_PROMOTION_URL, url);
    }

    public static void updatePromotionImgUrl(string url)
    {
        promotionImgUrl = url;
        PlayerPrefs.SetString(CROSS_PROMOTION_IMG_URL, url);
    }

    /// <summary>
    /// 获取extraData，超时则使用本地数据
    /// </summary>
    /// <param name="callBack"></param>
    public static void initExtraData(Action<string> callBack)
    {
        // Once data has been received, the cached extraData is handed over at once and no new wait
        // is started.
        if (extraDataGetted)
        {
            if (callBack != null)
            {
                callBack(extraData);
            }
        }
        else
        {
            // Only one caller is kept; a second call before any result replaces the first
            // callback.
            getExtraDataCallBack = callBack;
            if (nd == null)
            {
                // The delegate is built once and reused; if still no server data has come when it
                // runs, the locally cached extraData goes through the same path as a server reply.
                nd = delegate
                {
                    if (extraDataGetted == false)
                    {
                        Debug.Log("get extra data time out, use local data");
                        initExtraDataServerResult(extraData);
                    }
                };
            }
            DelayInvoke.delayDo(nd, 5f);
        }
    }
    static Action nd;

    static void initExtraDataServerResult(string serverData)
    {
        // Only the first non-empty result is processed; later server events or timeouts return
        // early.
        if (extraDataGetted)
        {
            return;
        }

        Debug.Log("serverData: " + serverData);
        // An empty string leaves extraDataGetted false and the event subscribed, but the pending
        // callback still gets the empty string.
        if (serverData.Length > 0)
        {
            extraDataGetted = true;

            RiseSdkListener.OnReceiveServerExtra -= initExtraDataServerResult;
            JSONObject dataJson = new JSONObject(serverData);
            int version = (int)dataJson["Version"].n;
            Debug.Log("ExtraData.version: " + version);

            // The stored version defaults to -1, so the first data with any version of 0 or more
            // is adopted; the cached local data has the stored version and so never passes this
            // check.
            if (version > getExtraDataVersion()) //使用服务器数据
            {
                extraData = serverData;
                // Backslashes are stripped from the URLs before they are saved.
                updatePromotionImgUrl(dataJson["PromotionImg"].str.Replace("\\", string.Empty));
                updatePromotionUrl(dataJson["PromotionUrl"].str.Replace("\\", string.Empty));
                updateExtraDataVersion(version);
                PlayerPrefs.SetString(GAME_EXTRA_DATA, serverData);
            }
        }
        // The callback gets the raw data even when its version was not newer, and is cleared so it
        // fires only once.
        if (getExtraDataCallBack != null)
        {
            getExtraDataCallBack(serverData);
            getExtraDataCallBack = null;
        }
    }

    /// <summary>
    /// 获取game_extraData的版本号，没有返回-1
    /// </summary>
    public static int getExtraDataVersion()
    {
        return PlayerPrefs.GetInt(GAME_EXTRA_DATA_VERSION, -1);
    }

    public static void updateExtraDataVersion(int version)
    {
        PlayerPrefs.SetInt(GAME_EXTRA_DATA_VERSION, version);
    }

    /// <summary>
    /// 第一次打开，包括从宣传页面打开
    /// </summary>
    public static bool getFirstOpen()
    {
        // With no stored value this returns true.
        return intToBool(PlayerPrefs.GetInt(FIRST_OPEN, 1));
    }
    public static void updateFirstOpen(bool state)
    {
        PlayerPrefs.SetInt(FIRST_OPEN, boolToInt(state));
    }

}
