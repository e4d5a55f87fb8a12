/*
 * Lets the player set a placed unit's direction. A short click on the unit, while
 * GsGameData.IsClickArm allows it, opens the UI arrow. Dragging is disabled by removing clickMove,
 * IsClickArm is cleared so no other unit reacts, AngelMe is added and the OK button is hooked.
 * OnOkClick reverses each of these steps and sets IsClickArm again.
 */
using UnityEngine;
using UnityEngine.UI;

public class clickAugel : MonoBehaviour {
    private float _clickTime;
    private bool isClick = false;
    Transform UICanvas;
    public Transform arrow;
    public Button btn_OK;

    void Awake()
    {
        UICanvas = GameObject.Find("UICanvas").transform;
        arrow = UICanvas.Find("Arrow");
    }

    void Update()
    {
        if (Input.GetMouseButton(0)) {
            Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 point2 = new Vector2(point.x, point.y);
            // A zero-direction raycast returns a collider under the cursor, which can be any
            // collider rather than only this one.
            RaycastHit2D hit = Physics2D.Raycast(point2, Vector2.zero);
            if (hit.collider != null) {
                isClick = true;
            }
            else {
                isClick = false;
            }

        }
    }

    void OnMouseUp()
    {
        if (_clickTime < 0.2f && isClick)
        { 
            if (Singleton<GsGameData>.Instance.IsClickArm)
            {
                OnClick();
            }            
        }
        _clickTime = 0;
    }

    public void OnClick()
    {
        Debug.Log("设置方向!");
        if (!arrow.gameObject.activeInHierarchy)
        {
            // During guide step 12 with IsNoviceGuide unset, opening the arrow also advances the
            // guide panel, and OnOkClick then sends the step through GsGameNet as "updateguide".
            if (!Singleton<GsGameData>.Instance.IsNoviceGuide && Singleton<GsGameData>.Instance.nStep == 12)
            {
                Singleton<GuidePanel>.Instance.ClickSlide();
            }

            Singleton<GsGameData>.Instance.IsClickArm = false;
            Destroy(GetComponent<clickMove>());
            arrow.gameObject.SetActive(true);
            // The arrow head starts at the unit's current facing, copied from its body child.
            arrow.Find("tou").transform.localRotation = transform.Find("body").transform.localRotation;
            Transform ok = arrow.Find("ok");
            btn_OK = ok.GetComponent<Button>();
            btn_OK.onClick.AddListener(OnOkClick);
            gameObject.AddComponent<AngelMe>();

            float screenHeight = Screen.height;
            // Scales screen pixels to a 1080-high space. On a 720-pixel screen the factor is 1.5,
            // so a unit at screen (400, 300) places the arrow at (600, 450).
            float Settingfac = 1080f / screenHeight;
            Vector3 vec = Camera.main.WorldToScreenPoint(transform.position);
            arrow.GetComponent<RectTransform>().anchoredPosition = new Vector3(vec.x * Settingfac, vec.y * Settingfac, 0);
        }
    }

    public void OnOkClick()
    {
        Debug.Log("保存方向!");
        if (arrow.gameObject.activeInHierarchy)
        {
            if (!Singleton<GsGameData>.Instance.IsNoviceGuide && Singleton<GsGameData>.Instance.nStep == 12)
            {
                System.Collections.Hashtable data = new System.Collections.Hashtable();
                data.Clear();
                data.Add("id", Singleton<GsGameData>.Instance.nStep.ToString ());
                Singleton<GsGameNet>.Instance.GetGameData("updateguide", data);
                Singleton<UIManager>.Instance.StartWaiting();
            }
            gameObject.AddComponent<clickMove>();
            arrow.gameObject.SetActive(false);
            Destroy(GetComponent<AngelMe>());
            // Removing the listener here stops repeated opens from stacking OnOkClick calls.
            btn_OK.onClick.RemoveListener(OnOkClick);
            Singleton<GsGameData>.Instance.IsClickArm = true;
        }
    }

    private void OnDestroy()
    {
        
    }

}
