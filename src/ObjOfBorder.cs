/*
 * Acts as a kill zone: anything entering its trigger takes 10000 damage. The damage goes through
 * HealthOfBoatScript when the name's first underscore part is "10000" and through HealthScript
 * otherwise, so the entering object must carry that component.
 */
using UnityEngine;

public class ObjOfBorder : MonoBehaviour {

	void Start () {
	
	}
	
	
	void Update () {
	
	}

    void OnTriggerEnter2D(Collider2D collider)
    {
        string[] armArr = collider.gameObject.name.Split('_');
        if (armArr [0] == "10000")
        {
            collider.gameObject.GetComponent<HealthOfBoatScript>().beHurted(10000);
        }
        else
        {
            collider.gameObject.GetComponent<HealthScript>().beHurted(10000);
        }
    }
}
