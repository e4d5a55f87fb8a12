/*
 * While the left mouse button is held and the cursor is not over a Player-tagged collider, turns
 * the "body" child and the clickAugel arrow's "tou" child toward the cursor, mirroring both when
 * it lies to the left.
 */
using UnityEngine;

public class AngelMe : MonoBehaviour {

	// Update is called once per frame
	void Update () {
        //创建一个射线,鼠标位置
        if (Input.GetMouseButton(0))
        {
            Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 p = new Vector2(point.x, point.y);
            // A zero direction makes the raycast a point test that reports whichever collider lies
            // under the cursor.
            RaycastHit2D hit = Physics2D.Raycast(p, Vector2.zero);
            if (hit.collider != null)
            {
                if (!hit.collider.CompareTag("Player"))
                {
                    angelTrans();
                }
            }
            else
            {
                angelTrans();
            } 
        }
	}

    private void angelTrans()
    {
        Vector3 m_pos = Input.mousePosition;  // m_pos是2维的
        Vector3 self = Camera.main.WorldToScreenPoint(transform.position);
        m_pos = m_pos - self; // 距离点
        m_pos.z = 0; // 因为是2维空间，z是-10,所以设为0

        m_pos = m_pos.normalized;
        // After normalizing, |x| >= 0.7 means within about 45 degrees of horizontal; a steeper aim
        // changes nothing, so the last pose stays.
        if (m_pos.x >= 0.7f)
        {
            transform.Find("body").localScale = new Vector3(1, 1, 1);
            GetComponent<clickAugel>().arrow.Find("tou").localScale = new Vector3(1, 1, 1);
            transform.Find("body").right = m_pos;
            GetComponent<clickAugel>().arrow.Find("tou").right = m_pos;
        }
        if (m_pos.x <= -0.7f)
        {
            transform.Find("body").localScale = new Vector3(-1, 1, 1);
            GetComponent<clickAugel>().arrow.Find("tou").localScale = new Vector3(-1, 1, 1);
            // With x scale at -1 the sprite is mirrored, so the right axis takes the opposite
            // vector: for m_pos (-1,0) right becomes (1,0) and the art faces left.
            transform.Find("body").right = m_pos * -1;
            GetComponent<clickAugel>().arrow.Find("tou").right = m_pos * -1;
        }
    }
}
