using UnityEngine;

/// <summary>
/// Base of the forms UIManager opens. A form's object is named after its prefab, so its form name
/// is the object name without Unity's "(Clone)" suffix.
/// </summary>
public class GsUIForm : MonoBehaviour
{
    public Transform myParentPanel;

    public virtual void Awake()
    {
        myParentPanel = transform;
    }

    /// <summary>
    /// Closes this form through UIManager; also used as a click handler.
    /// </summary>
    public void OnClose(GameObject go)
    {
        Singleton<UIManager>.Instance.CloseForm(gameObject.name.Split('(')[0]);
    }

    /// <summary>
    /// Runs once when UIManager closes the form, before the object is destroyed.
    /// </summary>
    public virtual void OnDestory()
    {
    }
}
