using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 新手引导管理器
/// </summary>
public class GuideManager : Singleton<GuideManager>
{
    /// <summary>
    /// Opens the GuidePanel form for the step, pointing at the object at path, which is raised
    /// above the guide's mask with its own Canvas and GraphicRaycaster.
    /// </summary>
    public void StartGuide(string path, int step)
    {
        GameObject target = GameObject.Find(path);
        Canvas canvas = target.GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = target.AddComponent<Canvas>();
        }
        canvas.overrideSorting = true;
        canvas.sortingOrder = 10;
        if (target.GetComponent<GraphicRaycaster>() == null)
        {
            target.AddComponent<GraphicRaycaster>();
        }
        GameObject form = Singleton<UIManager>.Instance.CreateForm(GameObject.Find("UICanvas").transform, "GuidePanel", "Prefabs/UIForms/GuidePanel");
        form.GetComponent<GuidePanel>().Init(step, target);
    }
}
