/*
 * Sets up a spawned unit. OnInit records its code and side and reads its soldier config by the
 * first two underscore parts of its name. For a positive moveDis it adds a mover: canMoveInSea 2
 * adds DivingScript, 1 adds MoveScript plus PlayerIsMove on the child named foot, and other values
 * add none. On Sea contact, units that cannot float turn their collider into a trigger.
 */
using UnityEngine;
using Assets.Scripts.Game.Framework;

public class PlayerManage : MonoBehaviour {
    SoldierInfo soldier;    

    private int _code;
    private bool _isEnemy;
    public int Code
    {
        get { return _code; }
        set { _code = value; }
    }

    public bool IsEnemy
    {
        get { return _isEnemy; }
        set { _isEnemy = value; }
    }

    public void OnInit(int code, bool isEnemy)
    {
        _isEnemy = isEnemy;
        _code = code;

        string[] armArr = gameObject.name.Split('_');
        soldier = Singleton<GsGameData>.Instance.soldierCfg_1[armArr[0] + "_" + armArr[1]];

        if (soldier.moveDis > 0)
        {
            if (soldier.canMoveInSea == 2)
            {
                // On an active object, AddComponent runs the new component's Awake at once, so its
                // boat lookups happen here. The timings are set before startMove.
                gameObject.AddComponent<DivingScript>();
                gameObject.GetComponent<DivingScript>().Init(soldier.moveCD, soldier.moveDis, soldier.penetrationcd);
                gameObject.GetComponent<DivingScript>().startMove();
            }
            else if (soldier.canMoveInSea == 1)
            {
                gameObject.AddComponent<MoveScript>();
                gameObject.GetComponent<MoveScript>().OnInit(soldier.moveCD, soldier.moveDis, soldier.penetrationcd);
                gameObject.GetComponent<MoveScript>().startMove();
                transform.Find("foot").gameObject.AddComponent<PlayerIsMove>();
            }
        }
    }
    
    void OnTriggerEnter2D(Collider2D collider)
    {
        //设置地雷的渡海时间
        if (collider.gameObject.CompareTag("Sea"))
        {
            // soldier is set only in OnInit, so OnInit must run before the first Sea contact.
            if (soldier.canFloat == 1)
            {
                // These branches run only when moveDis is 0 or less, where OnInit added no mover,
                // so only a mover the unit has is stopped.
                if (soldier.moveDis <= 0 && soldier.canMoveInSea != 1 && GetComponent<MoveScript>() != null)
                {
                    GetComponent<MoveScript>().stopMove();
                }
                if (soldier.moveDis <= 0 && soldier.canMoveInSea != 2 && GetComponent<DivingScript>() != null)
                {
                    GetComponent<DivingScript>().stopMove();
                }
            }
            else {
                GetComponent<BoxCollider2D>().isTrigger = true;
            }
        }
    }
}
