using System.Collections;
using UnityEngine;

/// <summary>
/// Marks a barrack placed on the boat while the novice guide runs (CreatBoat.DoCreate tags it
/// "Guide"). At step 11 its landing on the boat (the boat or a part on it) completes the step,
/// which is reported once.
/// </summary>
public class GuideCollision : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D coll)
    {
        if (Singleton<GsGameData>.Instance.nStep == 11 && coll.transform.root == transform.root)
        {
            Hashtable table = new Hashtable();
            table.Add("id", Singleton<GsGameData>.Instance.nStep.ToString());
            Singleton<GsGameNet>.Instance.GetGameData("updateguide", table);
            Singleton<UIManager>.Instance.StartWaiting();
            Destroy(this);
        }
    }
}
