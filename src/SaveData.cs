/*
 * Persists game progress through EzPrefs, and every save wraps its value with EzPrefs.Encrypt
 * using a small integer encrypt key. Every load passes a default that stands in when nothing is
 * stored yet. Three addressing schemes coexist. String keys take their encrypt key from the
 * ENCRYPT_KEYS table, and numeric ikeys take theirs from their last digit. Nested structs each
 * hold their own key or key pieces, default and encrypt key behind a static VALUE property or
 * SAVE/LOAD methods. Per-slot cube data and upgrade levels use key names built from a type and an
 * index. Several setters also broadcast Messenger events or change Time.timeScale, so a write can
 * drive UI as well. InitVersion should run before the version getters are read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ez.DataManager.Prefs;


/// <summary>
/// Holds only static members; the nested structs act as named groups for single saved values, and
/// all their state sits in static fields.
/// </summary>
public class SaveData
{
    /// <summary>
    /// Both are filled by InitVersion: the version read from storage at startup (or the running one
    /// when unchanged) and the running Application.version.
    /// </summary>
    static private string PREV_VERSION_ = "";
    static private string CURR_VERSION_ = "";



    #region ikey 저장 & 불러오기 구현


    // ------------------------------------------------
    // ikey 저장
    // ------------------------------------------------
    public const string STRING_FALLBACK = "";
    /// <summary>
    /// Returned by GetIntArray when the caller passes no fallback array.
    /// </summary>
    public static int[] INTARRAY_FALLBACK = new int[0];
    public static long[] LONGARRAY_FALLBACK = new long[0];

    /// <summary>
    /// These string keys are read and written through GetInt/SetInt(string), which accept only keys
    /// listed in ENCRYPT_KEYS. The two achievement prefixes are not in that table; they are
    /// completed with an id and use fixed encrypt keys 3 and 4.
    /// </summary>
    public const string KEY_MONSTER_KILLS = "exmonster_kills";
    public const string KEY_BOSS_KILLS    = "exboss_kills";
    public const string KEY_ELITE_KILLS    = "exelite_kills";
    public const string KEY_COUNT_CUBE_MERGES    = "excount_cube_merges";
    public const string KEY_COUNT_CUBE_MERGES_BLUE    = "excount_cube_merges_blue";
    public const string KEY_COUNT_CUBE_MERGES_GREEN    = "excount_cube_merges_green";
    public const string KEY_COUNT_CUBE_MERGES_RED    = "excount_cube_merges_red";
    public const string KEY_COUNT_CUBE_MERGES_YELLOW    = "excount_cube_merges_yellow";
    public const string KEY_WATCH_AD    = "exwatchad";
    public const string KEY_CUBE_UPGRADES    = "excube_upgrades";
    public const string KEY_COUNT_BUY_CUBE    = "exbuycube";
    public const string KEY_CLICK_UFO    = "exclickufo";
    public const string KEY_ACTIVE_AUTOMERGE    = "exactam2";
    public const string KEY_ACTIVE_SPEEDX2    = "exacspd2";
    public const string KEY_ACHIEVEMENT_STATE_PREFIX = "exachi_";
    public const string KEY_ACHIEVEMENT_PHASE_PREFIX = "exachipha_";

    /// <summary>
    /// Also resolved through ENCRYPT_KEYS, so each of these needs an entry there or its reads fall
    /// back to the default.
    /// </summary>
    public const string KEY_NUM_ACTIVE_SPEEDX2 = "exactspdx2";
    public const string KEY_NUM_ACTIVE_AUTOMERGE = "exactautomerge";
    public const string KEY_NUM_ACTIVE_ATTACKX2 = "exactatkx2";
    public const string KEY_NUM_ACTIVE_GOLDX2 = "exactgldx2";


    /// <summary>
    /// For numeric keys the stored name is the number as text and the encrypt key is its last
    /// digit, via GetEncryptKey. For example, 8903 saves under "8903" with key 3, and 8910 uses key
    /// 0. Changing a constant's last digit makes later loads use a different encrypt key from the
    /// one the stored value was written with.
    /// </summary>
    public const int IKEY_BASE = 8900;
    public const int IKEY_DAILYTASK_START_DATE = 8901;
    public const int IKEY_CURR_TASKES = 8902;
    public const int IKEY_MONSTER_KILL_DAILY = 8903;
    public const int IKEY_ELITE_KILL_DAILY = 8904;
    public const int IKEY_BOSS_KILL_DAILY = 8905;
    public const int IKEY_WATCH_AD_DAILY = 8906;
    public const int IKEY_ACTIVE_AUTOMERGE_DAILY = 8907;
    public const int IKEY_ACTIVE_ATTACKX2_DAILY = 8908;
    public const int IKEY_UPGRADE_CRYSTAL_YELLOW = 8909;
    public const int IKEY_UPGRADE_CRYSTAL_BLUE = 8910;
    public const int IKEY_UPGRADE_CRYSTAL_GREEN = 8911;
    public const int IKEY_UPGRADE_CRYSTAL_RED = 8912;
    public const int IKEY_CURR_TASK_LIST = 8913;
    public const int IKEY_CURR_TASK_STATE = 8914;
    public const int IKEY_CLICK_UFO_DAILY = 8915;
    public const int IKEY_BUY_CUBE_DAILY = 8916;
    public const int IKEY_MERGE_CUBE_DAILY = 8917;
    public const int IKEY_ACTIVE_SPEEDX2_DAILY = 8918;
    public const int IKEY_GOLD_SUM = 8919;
    public const int IKEY_GEM_SUM = 8920;
    public const int IKEY_TASK_TUTORIAL = 8921;
    public const int IKEY_SIGNUP_STATE = 8922;
    public const int IKEY_CHECKIN_NOTIFICATION = 8923;
    public const int IKEY_SAVE_VERSION = 8924;
    public const int IKEY_CHECKIN_TUTOR = 8926;



    /// <summary>
    /// Maps each string key to the encrypt key used for both saving and loading it. Values repeat
    /// across keys; boss, elite and watch-ad all use 1. A key missing here is refused by the public
    /// string GetInt/SetInt with a logged error.
    /// </summary>
    static readonly Dictionary<string, int> ENCRYPT_KEYS = new Dictionary<string, int>()
    {
        {KEY_MONSTER_KILLS,      0},
        {KEY_BOSS_KILLS,         1},
        {KEY_ELITE_KILLS,         1},
        {KEY_COUNT_CUBE_MERGES,      2},
        {KEY_COUNT_CUBE_MERGES_BLUE,      3},
        {KEY_COUNT_CUBE_MERGES_GREEN,      4},
        {KEY_COUNT_CUBE_MERGES_RED,      5},
        {KEY_COUNT_CUBE_MERGES_YELLOW,      6},
        {KEY_WATCH_AD,      1},
        {KEY_CUBE_UPGRADES,      3},
        {KEY_COUNT_BUY_CUBE,      2},
        {KEY_CLICK_UFO,      3},
        {KEY_ACTIVE_SPEEDX2,      4},
        {KEY_ACTIVE_AUTOMERGE,      5},
        {KEY_NUM_ACTIVE_SPEEDX2,      2},
        {KEY_NUM_ACTIVE_AUTOMERGE,      3},
        {KEY_NUM_ACTIVE_ATTACKX2,      4},
        {KEY_NUM_ACTIVE_GOLDX2,      5},
    };




    /// <summary>
    /// Fixed encrypt keys for the four per-slot cube values and for upgrade levels; the save and
    /// load of each value must use the same constant.
    /// </summary>
    private const int CubeEncryptKey_type = 1;
    private const int CubeEncryptKey_index = 4;
    private const int CubeEncryptKey_color = 5;
    private const int CubeEncryptKey_level = 7;
    private const int UpgradesEncryptKey = 8;

    /// <summary>
    /// Private overload that takes an explicit encrypt key. It is used by the public string
    /// overload after the table lookup and directly by the achievement accessors.
    /// </summary>
    static int GetInt(string key, int defValue, int encryptKey)
    {
        return EzPrefs.Load(defValue, key , true, encryptKey);
    }


    /// <summary>
    /// The last decimal digit of the ikey; for example 8924 gives 4 and 8913 gives 3.
    /// </summary>
    static int GetEncryptKey(int ikey)
    {
        return ikey % 10;
    }

    /// <summary>
    /// An unknown key logs an error and returns defValue without touching storage, so a misspelled
    /// key reads as the default instead of failing.
    /// </summary>
    public static int GetInt(string key, int defValue = 0)
    {
        int encryptKey;
        if (!ENCRYPT_KEYS.TryGetValue(key, out encryptKey))
        {
            Debug.LogErrorFormat("Failed to get encrypt key: {0}", key);
            return defValue;
        }
        return GetInt(key, defValue, encryptKey);
    }

    /// <summary>
    /// Encrypts value with encryptKey and stores it under key; pairs with the private GetInt, which
    /// must use the same encrypt key.
    /// </summary>
    static void SetInt(string key, int value, int encryptKey)
    {
        EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), key);
    }
    /// <summary>
    /// An unknown key logs an error and the value is discarded unsaved.
    /// </summary>
    public static void SetInt(string key, int value)
    {
        int encryptKey;
        if (!ENCRYPT_KEYS.TryGetValue(key, out encryptKey))
        {
            Debug.LogErrorFormat("Failed to get encrypt key: {0}", key);
            return;
        }

        SetInt(key, value, encryptKey);
    }



    /// <summary>
    /// Check if the save data key exist
    /// </summary>
    /// <param name="ikey">a key that defined in SaveData</param>
    public static bool ContainsData(int ikey)
    {
        // Looks up the ikey by its decimal text, the same name the ikey accessors save under.
        return ContainsData(ikey.ToString());
    }

    /// <summary>
    /// Check if a given key exist
    /// </summary>
    /// <param name="key">a key that not defined in SaveData</param>
    public static bool ContainsData(string key)
    {
        // Queries PlayerPrefs by the raw key name, with no encrypt key involved.
        return PlayerPrefs.HasKey(key);
    }


    /// <summary>
    /// Callers pass only the ikey and a fallback; the stored name and the encrypt key are both
    /// derived from the ikey.
    /// </summary>
    public static int GetInt(int ikey, int fallback)
    {
        return EzPrefs.Load(fallback, ikey.ToString(), true, GetEncryptKey(ikey));
    }

    public static void SetInt(int ikey, int value)
    {
        EzPrefs.Save(EzPrefs.Encrypt(value, GetEncryptKey(ikey)), ikey.ToString());
    }


    /*
        2019-04-30 start date는 long type 이 필요해 추가된 기능~
        유닉스 타임으로 추가 하도록 수정
    */
    public static long GetLong(int ikey, long fallback = 0)
    {
        // The long is kept as text. The fallback is converted to a string so that an absent key
        // yields it, and the loaded string is parsed with Convert.ToInt64. Use it with values
        // written by SetLong, which stores the same string form.
        return Convert.ToInt64(EzPrefs.Load(fallback.ToString(), ikey.ToString(), true, GetEncryptKey(ikey)));
    }

    public static void SetLong(int ikey, long value)
    {
        // Stores value.ToString(), the form GetLong parses back.
        EzPrefs.Save(EzPrefs.Encrypt(value.ToString(), GetEncryptKey(ikey)), ikey.ToString());
    }


    public static string GetString(int ikey, string fallback)
    {
        // A null fallback is replaced by STRING_FALLBACK, so Load always receives a non-null
        // default.
        if (fallback == null)
        {
            fallback = STRING_FALLBACK;
        }

        return EzPrefs.Load(fallback, ikey.ToString(), true, GetEncryptKey(ikey));
    }

    public static void SetString(int ikey, string value)
    {
        // Null values are saved as STRING_FALLBACK instead.
        if (value == null)
        {
            value = STRING_FALLBACK;
        }

        EzPrefs.Save(EzPrefs.Encrypt(value, GetEncryptKey(ikey)), ikey.ToString());
    }


    public static int[] GetIntArray(int ikey, int[] fallback = null)
    {
        // A missing fallback becomes the shared INTARRAY_FALLBACK instance.
        if (fallback == null)
        {
            fallback = INTARRAY_FALLBACK;
        }

        return EzPrefs.Load(fallback, ikey.ToString(), true, GetEncryptKey(ikey));
    }

    public static void SetIntArray(int ikey, int[] value)
    {
        EzPrefs.Save(EzPrefs.Encrypt(value, GetEncryptKey(ikey)), ikey.ToString());
    }



    /// <summary>
    /// 업적 데이터의 상태를 불러온다.
    /// </summary>
    public static int GetAchievementState(int achId)
    {
        // The key is the prefix plus the id, so achId 12 gives "exachi_12". It uses encrypt key 3
        // and reads 0 when nothing is saved.
        return GetInt($"{KEY_ACHIEVEMENT_STATE_PREFIX}{achId}", 0, 3);
    }

    /// <summary>
    /// 업적 데이터의 상태를 저장한다.
    /// </summary>
    public static void SetAchievementState(int achId, int state)
    {
        // Must keep encrypt key 3 to match GetAchievementState.
        SetInt($"{KEY_ACHIEVEMENT_STATE_PREFIX}{achId}", state, 3);
    }

    /// <summary>
    /// 업적 데이터의 단계를 불러온다.
    /// </summary>
    public static int GetAchievementPhase(int achId)
    {
        // The key is "exachipha_" plus the id, with encrypt key 4. It defaults to 1 rather than 0,
        // so an achievement with no saved phase reads as phase 1.
        return GetInt($"{KEY_ACHIEVEMENT_PHASE_PREFIX}{achId}", 1, 4);
    }

    /// <summary>
    /// 업적 데이터의 단계를 저장한다.
    /// </summary>
    public static void SetAchievementPhase(int achId, int phase)
    {
        // Encrypt key 4 must match GetAchievementPhase.
        SetInt($"{KEY_ACHIEVEMENT_PHASE_PREFIX}{achId}", phase, 4);
    }





    /// <summary>
    /// Returns what InitVersion stored; before InitVersion runs it still holds the field
    /// initializer.
    /// </summary>
    public static string GetPrevVersion()
    {
        return PREV_VERSION_;
    }

    public static string GetCurrVersion()
    {
        return CURR_VERSION_;
    }

    /// <summary>
    /// Compares Application.version with the version saved under IKEY_SAVE_VERSION. When they
    /// differ, including a first launch where the fallback is read, prev keeps the stored text and
    /// the running version is written. Otherwise both fields equal the running version. For
    /// example, with A stored and B running, p=A and c=B and B is saved; the next launch of B gives
    /// p=B and c=B.
    /// </summary>
    public static void InitVersion()
    {
        var curr = Application.version;
        var prev = GetString(IKEY_SAVE_VERSION, "");
        if(curr != prev)
        {
            //pre
            PREV_VERSION_ = prev;

            //curr
            CURR_VERSION_ = curr;
            // Written only when the version changed, so an unchanged launch does not write.
            SetString(IKEY_SAVE_VERSION, curr);
        }
        else
        {
            //pre
            PREV_VERSION_ = curr;

            //curr
            CURR_VERSION_ = curr;
        }
        Debug.LogFormat("Save Version: p={0} c={1}", PREV_VERSION_, CURR_VERSION_);
    }

    #endregion





    #region 유니티 배열 저장 & 불러오기 구현


    // ------------------------------------------------
    // 유니티 배열 기본 저장, 불러오기 구현
    // ------------------------------------------------

    // Save All PlayerPrefs Datas
    public static void SAVE_ALL_TO_PLAYER_PREFS() { PlayerPrefs.Save(); }




    // ------------------------------------------------
    // do with cube
    // ------------------------------------------------

    public enum CONTAINER_DATA_TYPE
    {
        /// <summary>
        /// The enum's numeric value doubles as the type segment in slot key names. 0 is left for a
        /// cube outside both container kinds.
        /// </summary>
        MERGE = 1,
        TURRET = 2
    }

    /// <summary>
    /// Four key names exist per slot. For example, type 2 and index 5 give
    /// "CONTAINER_CUBE_DATA_LEVEL_X2_5" and its TYPE, INDEX and COLOR siblings.
    /// </summary>
    private static string GET_SAVE_KEY_TYPE( int type, int index )   { return "CONTAINER_CUBE_DATA_TYPE_X" + type + "_" + index; }
    private static string GET_SAVE_KEY_INDEX( int type, int index )  { return "CONTAINER_CUBE_DATA_INDEX_X" + type + "_" + index; }
    private static string GET_SAVE_KEY_LEVEL( int type, int index )  { return "CONTAINER_CUBE_DATA_LEVEL_X" + type + "_" + index; }
    private static string GET_SAVE_KEY_COLOR( int type, int index )  { return "CONTAINER_CUBE_DATA_COLOR_X" + type + "_" + index; }

    /// <summary>
    /// Classifies the cube's container by its runtime type and asks CubeManager for that
    /// container's index within its kind. A null container or any other kind yields (0, 0), which
    /// callers treat as no slot.
    /// </summary>
    private static Tuple<int, int> GET_CONTAINER_DATA_TYPE_AND_INDEX( Cube cube )
    {
        int _type = 0;  // 0 = None, 1 = Merge, 2 = Turret
        int _index = 0;

        if( cube.Container is ContainerOnMerge )
        {
            _type = (int)CONTAINER_DATA_TYPE.MERGE;
            _index = DLSingleton<GameManager>.Instance.CubeManager.ContainerIndexOnMerge( cube.Container );
            return new Tuple<int, int>( _type, _index );
        }
        else if( cube.Container is ContainerOnTurret )
        {
            _type = (int)CONTAINER_DATA_TYPE.TURRET;
            _index = DLSingleton<GameManager>.Instance.CubeManager.ContainerIndexOnTurret( cube.Container );
            return new Tuple<int, int>( _type, _index );
        }

        return new Tuple<int, int>( 0, 0 );
    }


    // ------------------------------------------------
    // do with container, cube data         == 해당 컨테이너의 큐브 데이터 저장
    // ------------------------------------------------

    // 컨테이너에 큐브가 추가 될 때 바로 바로. 지워질 때도.
    public static void CONTAINER_CUBE_DATA_SAVE( Cube cube )
    {
        // The slot identity comes from where the cube currently sits, so call this after the cube
        // has been placed in its container.
        Tuple<int, int> _type_and_index = GET_CONTAINER_DATA_TYPE_AND_INDEX( cube );

        // Type 0 means the cube is in no merge or turret container, and nothing is written for it.
        if( _type_and_index.Item1 < (int)CONTAINER_DATA_TYPE.MERGE ) return;

        int _container_type = _type_and_index.Item1;
        int _container_index = _type_and_index.Item2;

        int     _cube_level = cube.CubeLevel;
        // Color is saved as text through StringFromColorType and read back with
        // ColorTypeFromString, so the two conversions must stay inverses.
        string  _cube_color = CubeSetting.StringFromColorType( cube.ColorType );

        // Writes type, index, level and color for the slot. Only level and color are read back by
        // CONTAINER_CUBE_DATA_LOAD; type and index are stored alongside them.
        EzPrefs.Save( EzPrefs.Encrypt( _container_type, CubeEncryptKey_type ),      GET_SAVE_KEY_TYPE( _container_type, _container_index )  );
        EzPrefs.Save( EzPrefs.Encrypt( _container_index, CubeEncryptKey_index ),    GET_SAVE_KEY_INDEX( _container_type, _container_index ) );
        EzPrefs.Save( EzPrefs.Encrypt( _cube_level, CubeEncryptKey_level ),         GET_SAVE_KEY_LEVEL( _container_type, _container_index ) );
        EzPrefs.Save( EzPrefs.Encrypt( _cube_color, CubeEncryptKey_color ),         GET_SAVE_KEY_COLOR( _container_type, _container_index ) );
    }

    // 해당 컨테이너 정보 읽어 옴.
    public static Tuple<CubeSetting.ColorType, int> CONTAINER_CUBE_DATA_LOAD( CONTAINER_DATA_TYPE containerType, int containerIndex )
    {
        // 디폴트 값
        string  _cube_color = "";
        // These are the defaults for a slot with no saved data: level 1 with no color text, which
        // the check below rejects.
        int     _cube_level = 1;

        int type = (int)containerType;

        // load
        _cube_level = EzPrefs.Load( _cube_level, GET_SAVE_KEY_LEVEL( type, containerIndex ), true, CubeEncryptKey_level );
        // Reads only level and color, using the same encrypt keys CONTAINER_CUBE_DATA_SAVE wrote
        // them with.
        _cube_color = EzPrefs.Load( _cube_color, GET_SAVE_KEY_COLOR( type, containerIndex ), true, CubeEncryptKey_color );

        // check
        if( _cube_level > 0 && _cube_color != "" )  // None, Empty 가 있다면 위험
            return new Tuple<CubeSetting.ColorType, int>( CubeSetting.ColorTypeFromString( _cube_color ), _cube_level );

        // Null means the slot holds no cube. A never-saved slot has level 1 but no color, so it
        // gets null. A cleared slot has level 0 and "no_color", so it fails on level. A saved slot
        // with level 3 and a color returns (color type, 3). Callers must check for null.
        return null;
    }

    // 머지 버튼 클릭, 드래그 시에 벽돌 빠지면 지워줌
    public static void CONTAINER_CUBE_DATA_CLEAR( Cube cube )
    {
        // A cube in no container yields type 0, which the overload below ignores.
        Tuple<int, int> _type_and_index = GET_CONTAINER_DATA_TYPE_AND_INDEX( cube );
        CONTAINER_CUBE_DATA_CLEAR( _type_and_index.Item1, _type_and_index.Item2 );
    }

    public static void CONTAINER_CUBE_DATA_CLEAR( int containerType, int containerIndex )
    {
        // Rejects any type not defined in CONTAINER_DATA_TYPE, including 0. The values written
        // below mark the slot empty, and the level of 0 alone makes CONTAINER_CUBE_DATA_LOAD
        // return null.
        if (!Enum.IsDefined(typeof(CONTAINER_DATA_TYPE), containerType)) return;

        // 타입이 None(0) 일 때는 pref 를 save 하지 않는다..
        EzPrefs.Save( EzPrefs.Encrypt( 0, CubeEncryptKey_type ),          GET_SAVE_KEY_TYPE( containerType, containerIndex )  );   // Type
        EzPrefs.Save( EzPrefs.Encrypt( 1000, CubeEncryptKey_index ),      GET_SAVE_KEY_INDEX( containerType, containerIndex ) );   // Index 는 1000 번대 ( 강제 ). merge, turret 이었음
        EzPrefs.Save( EzPrefs.Encrypt( 0, CubeEncryptKey_level ),         GET_SAVE_KEY_LEVEL( containerType, containerIndex ) );   // level 은 강제
        EzPrefs.Save( EzPrefs.Encrypt( "no_color", CubeEncryptKey_color ),GET_SAVE_KEY_COLOR( containerType, containerIndex ) );  // color 는 string
    }




    // ------------------------------------------------
    // do with upgrades level, progress data
    // ------------------------------------------------

    private static string GET_UPGRADES_SAVE_KEY( int type )     { return "UPGRADES_TYPE_" + type; }

    /// <summary>
    /// Saves under "UPGRADES_TYPE_" plus the numeric type with UpgradesEncryptKey, then broadcasts
    /// UI_UPGRADES with the type. Listeners therefore hear every write, including one that repeats
    /// the current level.
    /// </summary>
    public static void SET_UPGRADES_LEVEL( UpgradeData.UpgradeDataType type, int lv )
    {
        EzPrefs.Save( EzPrefs.Encrypt( lv, UpgradesEncryptKey ), GET_UPGRADES_SAVE_KEY( (int)type ) );

        Messenger<UpgradeData.UpgradeDataType>.Broadcast( DLEvents.UI_UPGRADES, type );
    }

    public static int GET_UPGRADES_LEVEL( UpgradeData.UpgradeDataType type )
    {
        // An upgrade with nothing saved reads as level 1.
        return EzPrefs.Load( 1, GET_UPGRADES_SAVE_KEY( (int)type ), true, UpgradesEncryptKey );
    }

    #endregion






    #region 유니티 PlayerPrefs --> C# Properties 고 나발고 구현


    // ------------------------------------------------
    // do with an One-Action
    // ------------------------------------------------

    public struct HAS_SAVE_DATA
    {
        /// <summary>
        /// Becomes true once the key is seen and stays true for the rest of the session.
        /// </summary>
        static bool defaultValue = false;
        static int encryptKey = 0;
        static string saveKey = "HAS_SAVE_DATA";

        /// <summary>
        /// On the first read with the key absent, this writes true and returns false. Every later
        /// read finds the key, sets defaultValue to true and returns true. Only the first reader in
        /// a fresh install sees false, and the check relies on PlayerPrefs.HasKey seeing the key
        /// once EzPrefs has saved it.
        /// </summary>
        public static bool VALUE
        {
            get
            {
                if (PlayerPrefs.HasKey(saveKey))
                    defaultValue = true;
                else
                    EzPrefs.Save(EzPrefs.Encrypt(true, encryptKey), saveKey);
                return defaultValue;
            }
        }
    }



    // ------------------------------------------------
    // do with Integer
    // ------------------------------------------------

    public struct MAP_LEVEL
    {
        /// <summary>
        /// MAP_LEVEL is read by the container-level structs each time they build their key names.
        /// </summary>
        static int defaultValue = 1;
        static int encryptKey = 4;
        static string saveKey = "MAP_LEVEL";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }
            set
            {
                // Values below 1 are raised to 1, so 0 or -2 become 1. Changing the map level also
                // switches which keys the merge and turret container counts refer to.
                if (value < defaultValue)
                    value = defaultValue;

                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    public struct MISSION_LEVEL
    {
        static int defaultValue = 1;
        static int encryptKey = 3;
        static string saveKey = "MISSION_LEVEL";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }
            set
            {
                // The clamp keeps mission level at least 1: -3 becomes 1, and 7 stays 7.
                EzPrefs.Save(EzPrefs.Encrypt( Mathf.Clamp(value, 1, int.MaxValue), encryptKey), saveKey);
            }
        }
    }

    public struct HISTORY_MAX_MISSION_LEVEL
    {
        static int defaultValue = 1;
        static int encryptKey = 4;
        static string saveKey = "hmml1046";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }
            set
            {
                // Same clamp as MISSION_LEVEL. The setter does not compare against the stored
                // value, so keeping this a maximum is left to the caller.
                EzPrefs.Save(EzPrefs.Encrypt( Mathf.Clamp(value, 1, int.MaxValue), encryptKey), saveKey);
            }
        }
    }

    public struct UNLOCKED_CUBE
    {
        static int defaultValue = 1;
        static int encryptKey = 5;
        static string saveKey = "UNLOCKED_CUBE";

        public static int VALUE
        {
            get
            {
                // 잠금 풀린 큐브 갯수가 1개는 보장 하고 있어~
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }
            set
            {
                // 잠금 풀린 큐브 갯수가 1개는 보장 하고 있어~
                if (value < defaultValue)
                    value = defaultValue;

                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }



    // ------------------------------------------------
    // do with Gold
    // ------------------------------------------------

    public struct GOLD
    {
        /// <summary>
        /// A new install reads NEW_USER_GOLD_VALUE. Gold is stored as the text of a uint and parsed
        /// back in GetGold.
        /// </summary>
        static uint defaultValue = GameSettings.NEW_USER_GOLD_VALUE;
        static int encryptKey = 1;
        static string saveKey = "GOLD";



        // Add Gold
        public static void AddGold(uint value, bool showTip, bool sendMessage = true)
        {
            // Reads the current total, adds value, and stores the sum as text. The UI_ADD_GOLD
            // event carries the added amount, showTip and the new total, and is sent only when
            // sendMessage is true. The "g-add-gold" statistics event is sent on every call, with
            // the amount cast to int.
            uint _value = GetGold() + value;
            EzPrefs.Save( EzPrefs.Encrypt( _value.ToString(), encryptKey ), saveKey );

            // messege.
            if( sendMessage ) Messenger<uint, bool, uint>.Broadcast( DLEvents.UI_ADD_GOLD, value, showTip, _value );

            // statistics
            Messenger<int>.Broadcast("g-add-gold", (int)value);
        }

        // Cut Gold
        public static void CutGold(uint value, bool showTip, bool sendMessage = true)
        {
            // Subtraction stops at zero: 100 minus 30 gives 70, while 50 minus 80 gives 0 rather
            // than wrapping. UI_CUT_GOLD reports the requested amount and the new total, not the
            // amount actually removed. No statistics event is sent for cuts.
            uint _curr = GetGold();
            uint _value = 0;

            if( _curr > value )
                _value = _curr - value;

            EzPrefs.Save( EzPrefs.Encrypt( _value.ToString(), encryptKey ), saveKey );

            // message.
            if( sendMessage ) Messenger<uint, bool, uint>.Broadcast( DLEvents.UI_CUT_GOLD, value, showTip, _value );
        }

        public static uint GetGold()
        {
            // The default is converted to text so that an absent key parses to
            // NEW_USER_GOLD_VALUE.
            return Convert.ToUInt32(EzPrefs.Load( defaultValue.ToString(), saveKey, true, encryptKey ));
        }
    }



    // ------------------------------------------------
    // do with Gem
    // ------------------------------------------------

    public struct GEM
    {
        static int defaultValue = 0;
        static int encryptKey = 2;
        static string saveKey = "GEM";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                // Negative values are clamped to 0 before saving.
                EzPrefs.Save(EzPrefs.Encrypt( Mathf.Clamp(value, 0, int.MaxValue), encryptKey), saveKey);
            }
        }
    }




    // ------------------------------------------------
    // do with Time Leap
    // ------------------------------------------------

    public struct NUMBER_OF_LEAPT_THROUGH_TIME
    {
        static int defaultValue = 0;
        static int encryptKey = 6;
        static string saveKey = "NUMBER_OF_LEAPT_THROUGH_TIME";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }
            set
            {
                // Stored as given, with no range check.
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }




    // ------------------------------------------------
    // do with Building Level
    // ------------------------------------------------

    public struct CONTAINER_ON_MERGE_LEVEL_MAP_X
    {
        /// <summary>
        /// With nothing saved for a map, the count reads as NEW_USER_MERGE_COUNT.
        /// </summary>
        static int defaultValue = GameSettings.NEW_USER_MERGE_COUNT;
        static int encryptKey = 5;
        /// <summary>
        /// The key is built on each use from the current MAP_LEVEL. For example, with map level 2
        /// the key is "CONTAINER_ON_MERGE_LEVEL_MAP_X2".
        /// </summary>
        static string saveKey => "CONTAINER_ON_MERGE_LEVEL_MAP_X" + SaveData.MAP_LEVEL.VALUE;

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }
            set
            {
                // Clamped into the range from NEW_USER_MERGE_COUNT to MAX_MERGE_CONTAINER_VALUE.
                // saveKey re-reads MAP_LEVEL on every access, so the value lands under the map
                // level current at the moment of the write.
                value = Mathf.Clamp(value, defaultValue, GameSettings.MAX_MERGE_CONTAINER_VALUE);
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    public struct CONTAINER_ON_TURRET_LEVEL_MAP_X
    {
        static int defaultValue = GameSettings.NEW_USER_TURRET_COUNT;
        static int encryptKey = 8;
        /// <summary>
        /// Same key construction as the merge container, from the current map level.
        /// </summary>
        static string saveKey => "CONTAINER_ON_TURRET_LEVEL_MAP_X" + SaveData.MAP_LEVEL.VALUE;

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }
            set
            {
                // Same clamp as the merge count, bounded by NEW_USER_TURRET_COUNT and
                // MAX_TURRET_CONTAINER_VALUE.
                value = Mathf.Clamp(value, defaultValue, GameSettings.MAX_TURRET_CONTAINER_VALUE);
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }




    // ------------------------------------------------
    // do with Battle Boss
    // ------------------------------------------------

    public struct READY_TO_FIGHT_BOSS
    {
        /// <summary>
        /// Getter and setter share saveKey and encryptKey. Changing either one makes previously
        /// saved data unreachable, and reads return the default. The same holds for every struct
        /// below.
        /// </summary>
        static bool defaultValue = false;
        static int encryptKey = 7;
        static string saveKey = "READY_TO_FIGHT_BOSS";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }
            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }



    public struct AUTO_MERGE_SWITCH
    {
        static bool defaultValue = false;
        static int encryptKey = 3;
        static string saveKey = "AUTO_MERGE_SWITCH";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);

                // Only switching on broadcasts UI_AUTO_MERGE_SWITCH; switching off just saves.
                if( value ) Messenger.Broadcast( DLEvents.UI_AUTO_MERGE_SWITCH );
            }
        }
    }


    public struct AUTO_MERGE_SWITCH_UNLOCKED
    {
        static bool defaultValue = false;
        static int encryptKey = 8;
        static string saveKey = "AUTO_MERGE_SWITCH_UNLOCKED";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);

                // Broadcasts only when MessengerInternal.eventTable has an entry for
                // UI_AUTO_MERGE_UNLOCKED, so a set before any listener registers only saves.
                if (MessengerInternal.eventTable.ContainsKey(DLEvents.UI_AUTO_MERGE_UNLOCKED))
                    Messenger.Broadcast( DLEvents.UI_AUTO_MERGE_UNLOCKED );
            }
        }
    }


    public struct ADS_AUTO_MERGE_TIME
    {
        static int defaultValue = 0;
        static int encryptKey = 2;
        static string saveKey = "ADS_AUTO_MERGE_TIME";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }


    public struct DOUBLE_GAME_SPEED_SWITCH
    {
        static bool defaultValue = false;
        static int encryptKey = 6;
        static string saveKey = "DOUBLE_GAME_SPEED_SWITCH";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);


                // Normal speed is baseTimeScale, and DOUBLE_GAME_SPEED replaces it when the switch
                // is on.
                float timeScale = 1 * GameSettings.baseTimeScale;
                if( value ) timeScale = GameSettings.DOUBLE_GAME_SPEED;

                // OLD_TIME_SCALE is updated on every set. Time.timeScale changes only when
                // GAME_PAUSED_UI is false; while it is set, the engine time scale is left alone
                // and only OLD_TIME_SCALE records the choice.
                GameSettings.OLD_TIME_SCALE = timeScale;
                if (!GameSettings.GAME_PAUSED_UI)
                    Time.timeScale = timeScale;
            }
        }
    }

    public struct DOUBLE_GAME_SPEED_UNLOCKED
    {
        static bool defaultValue = false;
        static int encryptKey = 0;
        static string saveKey = "DOUBLE_GAME_SPEED_UNLOCKED";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);

                // Broadcasts on every set, without checking the event table as
                // AUTO_MERGE_SWITCH_UNLOCKED does.
                Messenger.Broadcast(DLEvents.UI_DOUBLE_SPEED_UNLOCKED);
            }
        }
    }


    public struct ADS_DOUBLE_GAME_SPEED_TIME
    {
        static int defaultValue = 0;
        static int encryptKey = 3;
        static string saveKey = "ADS_DOUBLE_GAME_SPEED_TIME";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }



    public struct ADS_DOUBLE_COIN
    {
        static bool defaultValue = false;
        static int encryptKey = 2;
        static string saveKey = "ADS_DOUBLE_COIN";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }


    public struct ADS_DOUBLE_COIN_TIME
    {
        static int defaultValue = 0;
        static int encryptKey = 7;
        static string saveKey = "ADS_DOUBLE_COIN_TIME";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }


    public struct ADS_DOUBLE_ATTACK
    {
        static bool defaultValue = false;
        static int encryptKey = 7;
        static string saveKey = "ADS_DOUBLE_ATTACK";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
                // Broadcasts UI_DOUBLE_ATTACK on every set, for true and false alike.
                Messenger.Broadcast( DLEvents.UI_DOUBLE_ATTACK );

            }
        }
    }


    public struct ADS_DOUBLE_ATTACK_TIME
    {
        static int defaultValue = 0;
        static int encryptKey = 6;
        static string saveKey = "ADS_DOUBLE_ATTACK_TIME";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }


    public struct IS_LEAPTING_THROUGH_TIME
    {
        static bool defaultValue = false;
        static int encryptKey = 6;
        static string saveKey = "IS_LEAPTING_THROUGH_TIME";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }


   public struct IS_PREMIUM_USER
    {
        static bool defaultValue = false;
        static int encryptKey = 5;
        static string saveKey = "IS_PREMIUM_USER";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
                // The broadcast carries the new premium state to listeners.
                Messenger<bool>.Broadcast( DLEvents.UI_PREMIUM_USER, value );
            }
        }
    }


    public struct PREMIUM_ACTIVED_BEFORE
    {
        static bool defaultValue = false;
        static int encryptKey = 5;
        static string saveKey = "pab0331";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    public struct PREMIUM_ACTIVE_TIME
    {
        static long defaultValue = 0;
        static int encryptKey = 9;
        const string saveKey = "pat01:37";

        public static long VALUE
        {
            get
            {
                // The long is stored as text and parsed with Convert.ToInt64, and an absent key
                // reads 0. The save key here is a const, unlike most of the other structs.
                return Convert.ToInt64(EzPrefs.Load(defaultValue.ToString(), saveKey, true, encryptKey));
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value.ToString(), encryptKey), saveKey);
            }
        }
    }

    public struct PREMIUM_LAST_CHECK_TIME
    {
        static long defaultValue = 0;
        static int encryptKey = 7;
        const string saveKey = "plct01:39";

        public static long VALUE
        {
            get
            {
                // Same text-stored long pattern as PREMIUM_ACTIVE_TIME, with its own key and
                // encrypt key 7.
                return Convert.ToInt64(EzPrefs.Load(defaultValue.ToString(), saveKey, true, encryptKey));
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value.ToString(), encryptKey), saveKey);
            }
        }
    }


    public struct PREMIUM_BONUS_GAIN_TIME
    {
        static long defaultValue = 0;
        static int encryptKey = 9;
        const string saveKey = "pbgt0020";

        public static long VALUE
        {
            get
            {
                // Same text-stored long pattern, sharing encrypt key 9 with PREMIUM_ACTIVE_TIME
                // but under a separate key.
                return Convert.ToInt64(EzPrefs.Load(defaultValue.ToString(), saveKey, true, encryptKey));
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value.ToString(), encryptKey), saveKey);
            }
        }
    }



    public struct CURRENT_TIME
    {
        static long defaultValue = 0;
        static int encryptKey = 8;
        static string saveKey = "UTSNj8f9283SJ*@*22*&";

        public static long VALUE
        {
            get
            {
                // A long stored as text; an absent key parses to 0.
                return Convert.ToInt64(EzPrefs.Load(defaultValue.ToString(), saveKey, true, encryptKey));
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value.ToString(), encryptKey), saveKey);
            }
        }
    }



    public struct GEM_AD_NEXT_ENABLE_TIME
    {
        static long defaultValue = 0;
        static int encryptKey = 3;
        static string saveKey = "GEM_AD_NEXT_ENABLE_TIME";

        /// <summary>
        /// The key is saveKey plus the tag, so tag 2 gives "GEM_AD_NEXT_ENABLE_TIME2". SAVE and
        /// LOAD must receive the same tag to address the same value.
        /// </summary>
        public static void SAVE( long time, int adTag )
        {
            string key = saveKey + adTag.ToString();
            EzPrefs.Save(EzPrefs.Encrypt(time.ToString(), encryptKey ), key );
        }

        public static long LOAD( int gemAdTag )
        {
            string key = saveKey + gemAdTag.ToString();
            return Convert.ToInt64( EzPrefs.Load( defaultValue.ToString(), key, true, encryptKey ) );
        }
    }

    public struct COIN_AD_NEXT_ENABLE_TIME
    {
        static long defaultValue = 0;
        static int encryptKey = 5;
        static string saveKey = "COIN_AD_NEXT_ENABLE_TIME";

        public static void SAVE( long time, int adTag )
        {
            string key = saveKey + adTag.ToString();
            EzPrefs.Save(EzPrefs.Encrypt(time.ToString(), encryptKey ), key );
        }

        /// <summary>
        /// The parameter named gemAdTag serves the coin key here; the key is
        /// "COIN_AD_NEXT_ENABLE_TIME" plus the tag.
        /// </summary>
        public static long LOAD( int gemAdTag )
        {
            string key = saveKey + gemAdTag.ToString();
            return Convert.ToInt64( EzPrefs.Load( defaultValue.ToString(), key, true, encryptKey ) );
        }
    }


    public struct CARD_SHOP_NEXT_FLUSH_TIME
    {
        static long defaultValue = 0;
        static int encryptKey = 7;
        static string saveKey = "CARD_SHOP_NEXT_FLUSH_TIME";

        public static void SAVE( long time )
        {
            // A single key with no tag; the time is stored as text and parsed back by LOAD.
            EzPrefs.Save(EzPrefs.Encrypt(time.ToString(), encryptKey ), saveKey );
        }

        public static long LOAD()
        {
            return Convert.ToInt64( EzPrefs.Load( defaultValue.ToString(), saveKey, true, encryptKey ) );
        }
    }



    public struct NUMBER_OF_OVERAGE_CUBE
    {
        static int defaultValue = 0;
        static int encryptKey = 3;
        static string saveKey = "NUMBER_OF_OVERAGE_CUBE";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }
            set
            {
                // Negative values are raised to 0.
                if (value < defaultValue)
                    value = defaultValue;

                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }


    public struct CARD
    {
        /// <summary>
        /// Indexed by card type to choose the encrypt key for every card key of that type. One
        /// encrypt key is therefore shared across all qualities, open states and shop products of a
        /// type.
        /// </summary>
        static int[] encryptKeys = new int[20];
        /// <summary>
        /// Key fragment per card type, 18 entries, combined with a fragment per quality from
        /// saveKeysQ, 6 entries. Type and quality values must fall inside these arrays, or indexing
        /// throws IndexOutOfRangeException.
        /// </summary>
        static string[] saveKeysT = new string[]
        {
            "ashudi21fc3",   "f76dd12as87",    "h8732qyq2d4#!",  "F$Rw3E%ded2",  "Tw2f65eviuqwd",
            "d3&*j3GV%H^3df","mnhfc#G^&2w",    "nh32FY6H^5#",    "fju823dhiHS21", "j(*UJ32faiu",
            "fcehiuw787J2*", "UH*Y&fh8721HS7", "hnuf4378hdd1",   "h7hh*&Hdd3a",  "SD89Djnfc9283",
            "DHFC*&FF*Fh",   "SD7BHCF87h2@#",  "S*&hfH9fhc28d1"
        };

        static string[] saveKeysQ = new string[]{ "jds2fr32", "H*&fewui2", "PI276tgd2", "f28HJ*&Y", "J983J(*&-", "8dj2J(*J22d" };
        /// <summary>
        /// Appended for unopened cards, so opened and unopened counts of the same type and quality
        /// live under separate keys.
        /// </summary>
        static string closedKey = "u8wU*(SfJoi";

        static string productSaveKey = "S*U22811";
        static string soldOutKey = "jUs2&@*101";
        static int soldOutEncryptKey = 5;

        public static void SAVE( CardsData.Data card )
        {
            string key = saveKeysT[(int)card.type] + saveKeysQ[(int)card.quality];
            if( false == card.isOpened ) key += closedKey;

            // Adds card.Amount to the stored count instead of replacing it: stored 3 with Amount 2
            // saves 5. A negative Amount lowers the count.
            EzPrefs.Save(EzPrefs.Encrypt(LOAD(card.type, card.quality, card.isOpened) + card.Amount, encryptKeys[(int)card.type] ), key );
        }

        public static int LOAD( CardsData.CardType type, CardsData.Quality quality, bool isOpened )
        {
            string key = saveKeysT[(int)type] + saveKeysQ[(int)quality];
            if( false == isOpened ) key += closedKey;

            // An absent key reads as 0.
            return EzPrefs.Load(0, key, true, encryptKeys[(int)type] );
        }


        // 상점에서 뽑은 카드는 저장이 필요 없적화~
        public static void CLEAN_BACK_CARD( CardsData.Data card )
        {
            string key = saveKeysT[(int)card.type] + saveKeysQ[(int)card.quality];
            // Writes 0 under the unopened key for this type and quality, whatever card.isOpened
            // holds.
            EzPrefs.Save(EzPrefs.Encrypt(0, encryptKeys[(int)card.type] ), key + closedKey );  // opened card = 0
        }


        // 상점 상품에서 에픽카드 (보유 >= 0) 을 판매한 수량은 저장하여 제한 행위 필요
        public static void SAVE_SHOP_CARD_PRODUCT( CardsData.Data card, int productTag )
        {
            // Shop product counts append productSaveKey and the product tag to the card key. The
            // sold amount accumulates the same way as SAVE.
            string key = saveKeysT[(int)card.type] + saveKeysQ[(int)card.quality] + productSaveKey + productTag.ToString();
            EzPrefs.Save(EzPrefs.Encrypt(LOAD_SHOP_CARD_PRODUCT(card.type, card.quality, productTag) + card.Amount, encryptKeys[(int)card.type] ), key );
        }

        public static int LOAD_SHOP_CARD_PRODUCT( CardsData.CardType type, CardsData.Quality quality, int productTag )
        {
            string key = saveKeysT[(int)type] + saveKeysQ[(int)quality] + productSaveKey + productTag.ToString();
            return EzPrefs.Load(0, key, true, encryptKeys[(int)type] );
        }

        // 기존 내용은 지워.. 리셋 시간 될 때~
        public static void CLEAN_OLD_SHOP_CARD_PRODUCT( CardsData.Data card, int productTag )
        {
            string key = saveKeysT[(int)card.type] + saveKeysQ[(int)card.quality] + productSaveKey + productTag.ToString();
            // Resets this product's count for the card's type and quality to 0.
            EzPrefs.Save(EzPrefs.Encrypt(0, encryptKeys[(int)card.type] ), key );
        }


        public static void PRODUCT_SOLD_OUT_STATUS_SAVE( bool value, int productTag )
        {
            // A sold-out flag per product tag, with its own encrypt key; an absent key reads
            // false.
            string key = soldOutKey + productTag.ToString();
            EzPrefs.Save(EzPrefs.Encrypt( value, soldOutEncryptKey ), key );
        }

        public static bool PRODUCT_SOLD_OUT_STATUS_LOAD( int productTag )
        {
            string key = soldOutKey + productTag.ToString();
            return EzPrefs.Load( false, key, true, soldOutEncryptKey );
        }
    }





    public struct SOLD_CUBE
    {
        static bool defaultValue = false;
        static int encryptKey = 2;
        /// <summary>
        /// Saved under the key "SAW_TUTORIAL_MERGE", so anything reading that key reads this flag.
        /// </summary>
        static string saveKey = "SAW_TUTORIAL_MERGE";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    public struct CUBE_SELLING_PASSED
    {
        static bool defaultValue = false;
        static int encryptKey = 2;
        static string saveKey = "CUBE_SELLING_PASSED";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    // ------------------------------------------------
    // do with Boss Challenge. ( 실패부터 필요해서 미리 이전 버전부터 제작 )
    // ------------------------------------------------
    public struct BOSS_CHALLENGE_LOST_STAGE
    {
        static int defaultValue = 0;
        static int encryptKey = 3;
        static string saveKey = "BOSS_CHALLENGE_LOST_STAGE";

        public static int VALUE
        {
            get
            {
                // Stored as given; an absent key reads 0.
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    // 보스도전 실패한 스테이지 최초. 스테이지가 가장 높은 값 저장.
    public struct BOSS_CHALLENGE_LOST_FIRSTTIME
    {
        static int defaultValue = 0;
        static int encryptKey = 3;
        static string saveKey = "BOSS_CHALLENGE_LOST_FIRSTTIME";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                // The setter does not compare with the stored value, so keeping the highest stage
                // here is up to the caller.
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    // 보스도전 실패한 스테이지 최초. 클릭한 여부
    public struct BOSS_CHALLENGE_CLICKED
    {
        static bool defaultValue = false;
        static int encryptKey = 3;
        static string saveKey = "BOSS_CHALLENGE_CLICKED";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    // 보스도전 실패한 스테이지 최초. 말풍선 팁
    public struct BOSS_CHALLENGE_TIP
    {
        static int defaultValue = 0;
        static int encryptKey = 3;
        static string saveKey = "BOSS_CHALLENGE_TIP";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    public struct TUTORIAL_UPGRADE_CRYSTAL
    {
        static int defaultValue = 0;
        static int encryptKey = 3;
        static string saveKey = "TUTORIAL_UPGRADE_CRYSTAL";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    public struct TUTORIAL_PHASE
    {
        /// <summary>
        /// Phase numbers compared against VALUE. The default of 0 sits below PHASE_BUY_CUBE.
        /// </summary>
        public const int PHASE_BUY_CUBE             = 1;
        public const int PHASE_MERGE_CUBES          = 2;
        public const int PHASE_DEPLOY_CUBE_WEAPON   = 3;
        public const int PHASE_DOUBLE_GOLD          = 4;
        public const int PHASE_UPGRADE_CUBE         = 5;
        public const int PHASE_CUBE_MERGE_TIP       = 6;

        static int defaultValue = 0;
        static int encryptKey = 2;
        static string saveKey = "TUTORIAL_PHASE";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    public struct SAW_TUTORIAL_MERGE_TIP_WINDOW
    {
        static bool defaultValue = false;
        static int encryptKey = 8;
        static string saveKey = "SAW_TUTORIAL_MERGE_TIP_WINDOW";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    public struct AUDIO_STATE
    {
        /// <summary>
        /// Reads 3 when nothing is saved; the setter stores any int without a range check.
        /// </summary>
        static int defaultValue = 3;
        static int encryptKey = 6;
        static string saveKey = "as1425";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    // ------------------------------------------------
    // auto upgrade save data
    // ------------------------------------------------

    public struct UPGRADE_BEFORE
    {
        static bool defaultValue = false;
        static int encryptKey = 8;
        static string saveKey = "UPGRADE_BEFORE";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    // ------------------------------------------------
    // Rating
    // ------------------------------------------------
    public struct RATING_HISTORY_1
    {
        static bool defaultValue = false;
        static int encryptKey = 3;
        static string saveKey = "RATING_HISTORY_1";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    public struct RATING_HISTORY_2
    {
        static bool defaultValue = false;
        static int encryptKey = 5;
        static string saveKey = "RATING_HISTORY_2";

        public static bool VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    // ------------------------------------------------
    // Ufo
    // ------------------------------------------------
    public struct LOST_COUNT_FOR_UFO
    {
        /// <summary>
        /// Stored as given, with no clamp; an absent key reads 0.
        /// </summary>
        static int defaultValue = 0;
        static int encryptKey = 2;
        static string saveKey = "LOST_COUNT_FOR_UFO";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }

    public struct FREE_UFO_AMOUNT_PER_DAY
    {
        static int defaultValue = 0;
        static int encryptKey = 1;
        static string saveKey = "FREE_UFO_AMOUNT_PER_DAY";

        public static int VALUE
        {
            get
            {
                return EzPrefs.Load(defaultValue, saveKey, true, encryptKey);
            }

            set
            {
                // Nothing here resets the amount by day; the setter only stores the value it
                // receives.
                EzPrefs.Save(EzPrefs.Encrypt(value, encryptKey), saveKey);
            }
        }
    }



    #endregion
}
