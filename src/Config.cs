/*
 * Maps a score to a title from the integral table, and picks the flag HP bonus that matches the
 * player's face icon. Both write their results into GsGameData fields that other code reads.
 */
using UnityEngine;
using LitJson;
using Assets.Scripts.Game.Framework;
using System.Collections.Generic;
using System.Linq;



/// <summary>
/// 游戏内容管理器
/// </summary>
public class Config : Singleton<Config>{

    private static Config _instance;
    [SerializeField]
    public bool GAME_LOG = true;


    /// <summary>
    /// Returns the instance stored by Awake, so it is null until a Config has woken; a later Config
    /// does not replace the first.
    /// </summary>
    public static Config Instance
    {
        get
        {
            return Config._instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }



    public string getTitleByIntegral(int integ)
    {

        // Rows are sorted by their upper bound, and the first match wins. The first test takes dec
        // ≤ score < integral, e.g. dec 100, integral 200 and score 150. The second test takes the
        // reversed band. If nothing matches, IntegAddattack and IntegId keep their old values and
        // an empty string is returned.
        List<Integral> list = GsGameData.Instance.integCfg.OrderBy(o => o.integral).ToList();


        for (int i = 0; i < list.Count; i++)
        {
            if (integ >= list[i].dec && integ < list[i].integral)
            {
                GsGameData.Instance.IntegAddattack = list[i].addattack;
                GsGameData.Instance.IntegId = list[i].id;

                return list[i].nickname;
            }
            if (integ <= list[i].dec && integ > list[i].integral)
            {
                GsGameData.Instance.IntegAddattack = list[i].addattack;
                GsGameData.Instance.IntegId = list[i].id;

                return list[i].nickname;
            }
        }
        return string.Empty;
    }

    public int GetFlagHp()
    {
        // Sets FlagHp to the addhp of the flag whose icon equals player.face. If several flags
        // match, the last one enumerated wins; if none match, FlagHp is left unchanged. The method
        // returns 0 in every case, so callers read FlagHp.
        foreach(FlagInfo info in Singleton<GsGameData>.Instance.flagCfg.Values)
        {
            if(info.icon == Singleton<GsGameData>.Instance.player.face)
            {
                Singleton<GsGameData>.Instance.FlagHp = info.addhp;
            }
           
        }
       
        return 0;
    }

}
