using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 新手引导界面: the step's text and the finger pointing at the highlighted object.
/// </summary>
public class GuidePanel : Singleton<GuidePanel>
{
    public Text info;
    public Transform finger;

    public void Init(int step, GameObject target)
    {
        info.text = Singleton<GsGameData>.Instance.guideCfgMap[step].picdesc;
        finger.gameObject.SetActive(true);
        finger.position = target.transform.position;
    }

    /// <summary>
    /// At step 12 the player has tapped the soldier: the finger stops pointing, the aim arrow
    /// takes over.
    /// </summary>
    public void ClickSlide()
    {
        finger.gameObject.SetActive(false);
    }
}
