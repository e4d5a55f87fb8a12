/*
 * Lets the player drag a unit with the mouse and, for names containing 10012 or 10013, snaps it to
 * a 0.55 grid on release. Dragging starts only while IsClickArm is set and the guide is not at
 * step 8.
 */
using UnityEngine;
using System;
using System.Collections;

public class clickMove : MonoBehaviour {

    Transform _trans;

    void Awake()
    {
        _trans = transform;
    }

    IEnumerator OnMouseDown()
    {
        if (Singleton<GsGameData>.Instance.IsClickArm && Singleton<GsGameData>.Instance.nStep != 8)
        {
            Vector3 ScreenSpace = Camera.main.WorldToScreenPoint(_trans.position);

            // Keeps the grab point under the cursor at the unit's screen depth, so the unit does
            // not jump to the cursor.
            Vector3 offset = _trans.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, ScreenSpace.z));
            while (Input.GetMouseButton(0))
            {
                Vector3 curScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, ScreenSpace.z);
                Vector3 CurPosition = Camera.main.ScreenToWorldPoint(curScreenSpace) + offset;
                transform.position = CurPosition;
                yield return new WaitForFixedUpdate();
            }
        }
    }

    void setOffsetPos()
    {
        // Convert.ToInt32 rounds half to even. Local x 1.3 is 2.36 steps, rounded to 2 and placed
        // at 1.1; an exact 2.5 steps also rounds to 2.
        int tmp_loc_x = Convert.ToInt32(transform.localPosition.x / 0.55f);
        int tmp_loc_y = Convert.ToInt32(transform.localPosition.y / 0.55f);
        //设置偏移
        transform.localPosition = new Vector3(tmp_loc_x * 0.55f, tmp_loc_y * 0.55f, 0);
    }

    void OnMouseUp()
    {
        if (gameObject.GetComponent<Rigidbody2D>())
        {
            gameObject.GetComponent<Rigidbody2D>().gravityScale = 1;
        }
        if (gameObject.name.Contains("10012") || gameObject.name.Contains("10013"))
        {
            setOffsetPos();
        }
    }
}
