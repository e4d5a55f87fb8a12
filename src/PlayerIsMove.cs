/*
 * Sits on a unit's foot child and re-arms the parent MoveScript's hop. While the war has started
 * and the parent is moving, touching anything tagged Player, Sea, Boat, Enemy or Shield sets
 * IsMove. The parent must hold a MoveScript by the time Start runs.
 */
using UnityEngine;
using Assets.Scripts.Game.Framework;
using DG.Tweening;

public class PlayerIsMove : MonoBehaviour {
    MoveScript moveScr;

    void Start()
    {
        moveScr = transform.parent.GetComponent<MoveScript>();
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (Singleton<GsAttack>.Instance.StartWar && moveScr._moveing)
        {
            if (collider.gameObject.CompareTag("Player"))
            {
                moveScr.IsMove = true;
            }
            if (collider.gameObject.CompareTag("Sea"))
            {
                moveScr.IsMove = true;
            }
            if (collider.gameObject.CompareTag("Boat"))
            {
                moveScr.IsMove = true;
            }
            if (collider.gameObject.CompareTag("Enemy"))
            {
                moveScr.IsMove = true;
            }
            if (collider.gameObject.CompareTag("Shield"))
            {
                moveScr.IsMove = true;
            }
        }
    }
}
