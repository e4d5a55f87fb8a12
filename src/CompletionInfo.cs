/*
 * Fills one milestone row with its text and diamond reward and marks it claimed, claimable or not
 * yet reached.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;
using UnityEngine.UI;


public class Completioninfo : MonoBehaviour
{
    public Text desc;
    public Text num;
    public GameObject bg;

    public GameObject reward;
    public Text already;
    /// <summary>
    /// Claimed means the milestone id is one of the comma-separated ids of strGuideid.
    /// </summary>
    public void InitInfo(XploreCfg Xplore)
    {
        desc.text = Xplore.picdesc;
        num.text = Xplore.diamond.ToString();
        // Reached means the milestone's percent is at most the degree and the degree is at least
        // 0.0002; percent 0.25 with degree 0.3 is reached.
        if (Xplore.percent <= Singleton<GsGameData>.Instance.fDegree && Singleton<GsGameData>.Instance.fDegree >= 0.0002f)
        {
            if (System.Array.IndexOf(Singleton<GsGameData>.Instance.strGuideid.Split(','), Xplore.id.ToString()) >= 0)
            {
                already.gameObject.SetActive(true);
            }
            else
            {
                bg.SetActive(true);
                reward.SetActive(true);
                // This flag is what lets CompletionDegree.OnClickReceive send its request.
                Singleton<GsGameData>.Instance.IsReceive = true;
            }
        }
        else
        {
            bg.SetActive(false);
            reward.SetActive(true);
        }
    }
}
