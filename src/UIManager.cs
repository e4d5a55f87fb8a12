using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 界面管理器: opens and closes the forms, shows tips, confirm boxes and the waiting overlay.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    /// <summary>
    /// Open forms by form name.
    /// </summary>
    public Dictionary<string, GameObject> UIFormMap = new Dictionary<string, GameObject>();

    private GameObject waiting;

    /// <summary>
    /// Instantiates the Resources prefab at path under parent and registers it under name. A form
    /// of that name that is already open comes back as it is.
    /// </summary>
    public GameObject CreateForm(Transform parent, string name, string path)
    {
        GameObject form;
        if (UIFormMap.TryGetValue(name, out form) && form != null)
        {
            return form;
        }
        form = Instantiate(Resources.Load(path)) as GameObject;
        form.transform.SetParent(parent, false);
        UIFormMap[name] = form;
        return form;
    }

    /// <summary>
    /// The form leaves the map, its OnDestory runs once, and the object is destroyed.
    /// </summary>
    public void CloseForm(string name)
    {
        GameObject form;
        if (!UIFormMap.TryGetValue(name, out form))
        {
            return;
        }
        UIFormMap.Remove(name);
        if (form != null)
        {
            foreach (GsUIForm ui in form.GetComponents<GsUIForm>())
            {
                ui.OnDestory();
            }
            Destroy(form);
        }
    }

    public void CloseAllForm()
    {
        foreach (string name in new List<string>(UIFormMap.Keys))
        {
            CloseForm(name);
        }
    }

    /// <summary>
    /// A short-lived tip, shown after delay seconds.
    /// </summary>
    public void ShowMessage(string msg, float delay = 0)
    {
        if (delay <= 0)
        {
            CreateTip(msg);
        }
        else
        {
            StartCoroutine(DelayMessage(msg, delay));
        }
    }

    private IEnumerator DelayMessage(string msg, float delay)
    {
        yield return new WaitForSeconds(delay);
        CreateTip(msg);
    }

    private void CreateTip(string msg)
    {
        GameObject tip = Instantiate(Resources.Load("Prefabs/UIForms/ShowMessage")) as GameObject;
        tip.transform.SetParent(transform, false);
        tip.transform.Find("Text").GetComponent<Text>().text = msg;
        Destroy(tip, 2f);
    }

    /// <summary>
    /// A confirm box: OK runs the callback.
    /// </summary>
    public void ShowMessageBox(string content, MessageBox.OnClick onClickOK)
    {
        GameObject box = Instantiate(Resources.Load("Prefabs/UIForms/MessageBox")) as GameObject;
        box.transform.SetParent(GameObject.Find("UICanvas").transform, false);
        MessageBox messageBox = box.GetComponent<MessageBox>();
        messageBox.Init(content);
        messageBox.OnClickOK += onClickOK;
    }

    /// <summary>
    /// Shows the one Loading overlay while a request is out.
    /// </summary>
    public void StartWaiting()
    {
        if (waiting == null)
        {
            waiting = Instantiate(Resources.Load("Prefabs/UIForms/Loading")) as GameObject;
            waiting.transform.SetParent(transform, false);
        }
    }

    public void EndWaiting()
    {
        if (waiting != null)
        {
            Destroy(waiting);
            waiting = null;
        }
    }
}
