using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 新手引导界面: the step's text and the finger pointing at the highlighted object. The step's
/// Guide row says what completes it (triggerid): "click", a tap on the highlighted object; the
/// name of a form (ArmInfoPanel), that form being open; these two this panel reports. Any other
/// triggerid names the screen that reports the step itself. (ArmInfo takes step 8 on by itself only
/// while IsGuide, which the reply to the port's earlier step has cleared.)
/// </summary>
public class GuidePanel : Singleton<GuidePanel>
{
    public Text info;
    public Transform finger;

    private int step;
    private string form;
    private EventTriggerListener listener;

    public void Init(int step, GameObject target)
    {
        info.text = Singleton<GsGameData>.Instance.guideCfgMap[step].picdesc;
        finger.gameObject.SetActive(true);
        finger.position = target.transform.position;
        this.step = step;
        form = Singleton<GsGameData>.Instance.guideCfgMap[step].triggerid;
        StopListening();
        if (form == "click")
        {
            form = null;
            listener = EventTriggerListener.Get(target);
            listener.onClick += OnClickTarget;
        }
    }

    void Update()
    {
        GameObject open;
        if (form != null && Singleton<UIManager>.Instance.UIFormMap.TryGetValue(form, out open) && open != null)
        {
            form = null;
            Report();
        }
    }

    private void OnClickTarget(GameObject go)
    {
        StopListening();
        Report();
    }

    /// <summary>
    /// The step is done: the server is told, and its reply shows the next step.
    /// </summary>
    private void Report()
    {
        Hashtable table = new Hashtable();
        table.Add("id", step.ToString());
        Singleton<GsGameNet>.Instance.GetGameData("updateguide", table);
        Singleton<UIManager>.Instance.StartWaiting();
    }

    private void StopListening()
    {
        if (listener != null)
        {
            listener.onClick -= OnClickTarget;
            listener = null;
        }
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
