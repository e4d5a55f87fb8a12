/*
 * While the left button is held the object follows the cursor; on release it gets gravity, gains
 * clickMove and removes this component, so the drag happens once.
 */
using UnityEngine;

public class DoMove : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        Vector3 m_pos = Camera.main.WorldToScreenPoint(transform.position);
	    if (Input.GetMouseButton(0))
	    {
		    // Keeping the object's screen depth makes ScreenToWorldPoint return a point in the
		    // object's own plane.
		    Vector3 currentMousePosition = new Vector3(Input.mousePosition.x,Input.mousePosition.y,m_pos.z);
		    Vector3 targetPosition = Camera.main.ScreenToWorldPoint(currentMousePosition);
		    transform.position = targetPosition;
	    }
	    if (Input.GetMouseButtonUp(0))
	    {
		    GetComponent<Rigidbody2D>().gravityScale = 1;
		    gameObject.AddComponent<clickMove>();
		    Destroy(GetComponent<DoMove>());
	    }
	}
}
