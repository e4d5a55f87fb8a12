/*
 * Fills one leaderboard row from a JSON entry with no, nickname and integral, and from its list
 * index.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class RankingEditioninfo : MonoBehaviour 
{
    public Font num1;
    public Font num2;
    public Text teRanking;
    public Text teName;
    public Text teIntegral;

    public GameObject text_rangk;
    public GameObject goYellow;
    public GameObject goRed;

	//初始化
    public void InitInfo(JsonData json,int num)
    {
        // A rank of 0 shows text_rangk instead of a number; ranks 1 to 3 use font num2 and higher
        // ranks use num1.
        if ((int)json["no"] == 0)
        {
            text_rangk.SetActive(true);
        }
        else
        {
            teRanking.gameObject.SetActive(true);
            teRanking.font = (int)json["no"] <= 3 ? num2 : num1;
            teRanking.text = ((int)json["no"]).ToString();
        }

        // Even indexes get the yellow background and odd ones get none, but the player's own row,
        // matched by nickname, shows goRed either way.
        if ((num % 2) == 0)
        {
            if ((string)json["nickname"] == Singleton<GsGameData>.Instance.player.nickname)
            {
                goRed.SetActive(true);
            }
            else
            {
                goYellow.SetActive(true);
            }
        }
        else
        {
            if ((string)json["nickname"] == Singleton<GsGameData>.Instance.player.nickname)
            {
                goRed.SetActive(true);
            }
        }

        teName.text = (string)json["nickname"];
        // E.g. integral 1200 shows the title for 1200, a space, then 1200.
        teIntegral.text = Config.Instance.getTitleByIntegral((int)json["integral"]) + " " + (int)json["integral"];
    }
}
