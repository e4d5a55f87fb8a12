/*
 * On collision, sets GsCreateBoat's isBoxInWater while an object whose name contains "10000"
 * touches this collider. Any other object except one named "Boat" is taken off the build list,
 * marked unused in propArmData, removed from the scene, and the UI is refreshed and the arrow
 * hidden.
 */
using UnityEngine;

public class DestroyGameObject : MonoBehaviour {
    public Transform arrow;
    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.name.Contains("10000"))
        {
            Singleton<GsCreateBoat>.Instance.isBoxInWater = true;
        }
        else if(coll.gameObject.name != "Boat")
        {
            // Example: name "a_b_7" gives index 7, removed from buildObjList and marked unused in
            // propArmData; a name with fewer than two '_' throws.
            string[] arr = coll.gameObject.name.Split(new char[] { '_' });
            Singleton<GsCreateBoat>.Instance.buildObjList.Remove(int.Parse(arr[2]));
            Singleton<GsGameData>.Instance.propArmData[int.Parse(arr[2])].isUsed = 0;
            Singleton<GsCreateBoat>.Instance.ReFlushUI();
            Destroy(coll.gameObject);
            if (arrow.gameObject.activeInHierarchy)
            {
                arrow.gameObject.SetActive(false);
                Singleton<GsGameData>.Instance.IsClickArm = true;
            }
        }
    }
    void OnCollisionExit2D(Collision2D coll)
    {
        if (coll.gameObject.name.Contains("10000"))
        {
            Singleton<GsCreateBoat>.Instance.isBoxInWater = false;
        }
    }
}
