/*
 * Plain data holders for player state, configuration table rows and account and version settings,
 * with public fields and no behavior. GsGameData's loaders turn each JSON row of a config table
 * into one of these objects with JsonUtility or LitJson. Both match JSON keys to field names, so a
 * renamed field keeps its default value. Several fields serve as dictionary keys in GsGameData,
 * and Config reads Integral and FlagInfo rows to set the player's title, attack bonus and flag HP.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Framework
{
    /// <summary>
    /// 玩家属性
    /// </summary>
    public class PlayerInfo
    {
        public string nickname;
        public string uid;
        public string face;
        public int faceType;
        public int diamond;
        public int gold;
        public int integral;
        /// <summary>
        /// 主城x 与 主城 y
        /// </summary>
        public int posx;
        public int posy;
        public int nCount;
        public int nTotal;
        /// <summary>
        /// 仓库里的军备数量
        /// </summary>
        public int Warehouse;
        public int scnum;
        public int hzhjnum;
        public int NavalCamp;
        public int PirateCamp;
        
    }
    /// <summary>
    /// 点
    /// </summary>
    public class Point
    {
        public int x;
        public int y;
    }
    /// <summary>
    /// 本地物品
    /// </summary>
    public class PropInfo
    {
        public int id;
        public int level;
        public int armid;
        public int mood;//士气
        public int type;//0 ,战船升级 1，小兵增益 2，武器增益，3，航行距离增加,4羽毛笔，5信鸽，6藏宝图，7航海日志
        public int isUsed;//0,还没用,1，已经使用
    }
    /// <summary>
    /// 本地旗帜
    /// </summary>
    public class FlagInfo
    {
        public int id;
        public int price;
        /// <summary>
        /// Config.GetFlagHp finds the row whose icon equals PlayerInfo.face and copies its addhp
        /// into GsGameData.FlagHp; id is the key in GsGameData.flagCfg.
        /// </summary>
        public string icon;
        public int type;//0,钻石，1，金币
        public int addhp;
    }

    /// <summary>
    /// 本地船
    /// </summary>
    public class BoatInfo
    {
        public int id;
        public string name;
        public int price;
        public int pricetype;//0神钻购买，1金币购买
        public string icon;
        public string data;
    }

    /// <summary>
    /// 本地积分
    /// </summary>
    public class Integral
    {
        /// <summary>
        /// dec and integral bound one score band. Config.getTitleByIntegral accepts a score inside
        /// it in either direction, returns nickname, and copies id and addattack into GsGameData.
        /// Rows are kept in a list, so duplicate ids are not rejected.
        /// </summary>
        public int id;
        public string nickname;
        public int integral;
        public int dec;
        public float addattack;

    }

    /// <summary>
    /// 本地地图
    /// </summary>
    public class MapItem
    {
        /// <summary>
        /// posx and posy build the mapitemCfg key, e.g. posx 12 and posy 5 give "12_5", so two rows
        /// at the same position can't both be loaded.
        /// </summary>
        public int posx;
        public int posy;
        public string icon;
        public int easy;//难度0 ,简单，1是中等，2是困难
    }

    public class SearchInfo
    {
        /// <summary>
        /// 主城x y
        /// </summary>
        public int x;
        public int y;
        public int uid;
        public string data;
        public string flag;
    }

    /// <summary>
    /// 进攻放置的小兵信息
    /// </summary>
    public class TermInfo
    {
        /// <summary>
        /// 小兵编号
        /// </summary>
        public int code;
        public int level;//等级
        public int armid;//军备编号
        public int type;//0:小兵，1:成名就
        public double x;
        public double y;
        public double rotation;
        public double scale;
    }
   /// <summary>
   /// 属性
   /// </summary>
    public class BaseInfo
    {
        /// <summary>
        /// Each arms row is keyed twice in GsGameData: by id in soldierCfg_2, and by armid and
        /// level in soldierCfg_1, e.g. armid 3 at level 2 becomes "3_2".
        /// </summary>
        public int id;
        public int armid;
        public int Hp;
        public string name;
        public string desc;
        public int price;
        /// <summary>
        /// 购买类型 0是神钻购买,1金币购买,2冒险币购买
        /// </summary>
        public int pricetype;
        public int soldierType;
        public int level;
        public int quality;
        public int moodprice;
    }

    /// <summary>
    /// 小兵
    /// </summary>
    public class SoldierInfo:BaseInfo
    {
        /// <summary>
        /// These fields add to the inherited BaseInfo ones, so one arms JSON row fills both sets in
        /// a single object.
        /// </summary>
        public string weaponID;
        public float moveCD;
        public int moveDis;
        public int canFloat;//陆地上可以行走，浮游
        public int canMoveInSea;
        public int canAttackInSea;
        public float penetrationcd;
    }

    /// <summary>
    /// 武器
    /// </summary>
    public class WeaponInfo
    {
        public int id;
        public string name;
        public int property;
        public int colliderType;
        public int Hp;
        public int propeffect;//增益属性
        public int hptype;
        public int propvalue;//属性增加值
        public int attackDis;
        public float attackCD;
        public int bulletNum;
        public int bulletID;
    }

    /// <summary>
    /// 子弹
    /// </summary>
    public class BulletInfo
    {
        public int id;
        public int shootType;//0,直射，1，抛物线
        public int damage;
        public int shootSpeed;
        public float leftTime;
        public int canSplit;
        public int splitNum;
        public int canTrace;
        public int canMoveInSea;
        public int colliderType;
        public int angle;
    }

    /// <summary>
    /// Adds no fields, so it carries exactly the BaseInfo columns.
    /// </summary>
    public class Auxiliary : BaseInfo
    {

    }

    /// <summary>
    /// 女郎
    /// </summary>
    public class GirlInfo
    {
        public string condition;
        public string effect;
        public float effectvalue;
        public int effectType;
        public int givePric;
        public string icon;
        /// <summary>
        /// id is a string here, unlike the int ids of the other config types.
        /// </summary>
        public string id;
        public string information;
        public int isme;
        public int level;
        public int price;
        public int priceType;//购买类型 0是神钻购买,1金币购买,2冒险币购买
        public int upprice;
        public int uppriceType;//0是神钻购买,1金币购买,2冒险币购买
        public int lastusedtime;
        public GirlState state;
    }

    public class GirlState
    {
        public int canopend;
        public int curnum;
        public int maxnum;
    }

    /// <summary>
    /// One entry of the configversion file. table becomes the key in GsGameData.configCfgMap. Both
    /// fields are read with LitJson string casts, so a numeric JSON value makes that cast throw.
    /// </summary>
    public class ConfigVersion
    {
        public string table;
        public string value;
    }

    public class UserAccount
    {
        public string userName;
        public string secretUserName;
        /// <summary>
        /// 是否自动登录
        /// </summary>
        public int autoLogin;
    }

    /// <summary>
    /// Filled from the conf_version file; when its data array holds several rows, only the last one
    /// remains.
    /// </summary>
    public class VersionCfg
    {
        public string downurl;
        public string updatecontent;
        public int isMust;
        public string version;
    }

    /// <summary>
    /// Keyed by code in GsGameData.rechargeCfg, not by amount or diamond.
    /// </summary>
    public class Recharge
    {
        public int amount;
        public int diamond;
        public int code;
        public int getgold;
    }

    public class ErrorInfo
    {
        public string code;
        public string msg;
    }

    /// <summary>
    /// Keyed by ID in GsGameData.guideCfgMap, so a repeated ID stops the guide load with an
    /// exception.
    /// </summary>
    public class zGuideCfg
    {
        public int ID;
        public int openbtn;//需要解锁的按钮
        public string triggerid; //触发条件
        public string picdesc;
        public string dialogmodel;//提示框描述
        public string arrowmodel;
        public string fingermodel;
        public string highlight; //需要高亮的按钮
    }

    /// <summary>
    /// Keyed by id in GsGameData.DicXploreCfg, so two rows for one armament id can't both load.
    /// </summary>
    public class XploreCfg
    {
        /// <summary>
        /// 军备id
        /// </summary>
        public int id;
        public float percent;
        public string picdesc;
        public int type;
        public int diamond;
    }

    /// <summary>
    /// Keyed by id in GsGameData.DicFAQCfg.
    /// </summary>
    public class FAQCfg
    {
        public int id;
        public string picdesc;
    }

    public class MessBoardInfo
    {
        public string msg;
        public int uid;
        public int id;
        public int integral;
        public string nickname;
    }

}
