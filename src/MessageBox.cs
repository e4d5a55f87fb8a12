/*
 * A text dialog: Init sets the message and binds the OK button, which raises OnClickOK and then
 * destroys the box, while cancel and close only destroy it. Start hides cancel and close whenever
 * IsNoviceGuide is false. Init must follow Awake, which looks up the content Text child.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageBox : MonoBehaviour {

    Text info;
    [SerializeField]
    private Button btn_ok;
    [SerializeField]
    private Button btn_cancel;
    [SerializeField]
    private Button btn_close;

    public delegate void OnClick(GameObject go);
    public event OnClick OnClickOK;

    void Awake()
    {
        info = transform.Find("content").GetComponent<Text>();
        btn_cancel.onClick.AddListener(OnClose);
        btn_close.onClick.AddListener(OnClose);
    }

    void Start()
    {
        if (!Singleton<GsGameData>.Instance.IsNoviceGuide)
        {
            btn_cancel.gameObject.SetActive(false);
            btn_close.gameObject.SetActive(false);
        }
    }

    public void Init(string content)
    {
        info.text = content;
        // Assigning onClick replaces any earlier handler, so calling Init again does not stack
        // callbacks.
        EventTriggerListener.Get(btn_ok.gameObject).onClick = OnOK;		
    }

    private void OnOK(GameObject go)
    {
        if (OnClickOK != null)
        {
            OnClickOK(go);
        }
        OnClose();
    }

    private void OnClose()
    {
        Destroy(gameObject);
    }
}
