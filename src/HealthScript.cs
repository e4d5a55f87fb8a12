/*
 * Holds a unit's health. Start reads the soldier config keyed by the first two underscore parts of
 * the object name and derives max HP from it. It adds a percentage bonus from an owned girlList
 * entry or, for player units with id 10012 or 10013, a flat FlagHp. beAddHp heals up to that max,
 * and beHurted subtracts damage. At zero or below, beHurted calls onDie, which removes the unit
 * from GsAttack's lists by its PlayerManage code and then either explodes it or plays a tumble
 * before destroying it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Assets.Scripts.Game.Framework;
using DG.Tweening;

public class HealthScript : MonoBehaviour {

    private int _Hp;

    private int _currentHP;

    private bool _isEnemy;

    public bool IsEnemy
    {
        get { return _isEnemy; }
        set { _isEnemy = value; }
    }

    public SoldierInfo soldier;
    public bool IsArm;

    bool IsDeath;

    MoveScript move;

    public GameObject ShipRepair;

    void Start()
    {
        // A name "a_b_c" gives the key "a_b", so the name needs at least two parts and the key
        // must exist in soldierCfg_1. IsEnemy must be set before Start runs, because it picks the
        // branch.
        string[] armArr = gameObject.name.Split('_');
        soldier = Singleton<GsGameData>.Instance.soldierCfg_1[armArr[0] + "_" + armArr[1]];
        if (soldier.id != 10012 && soldier.id != 10013)
        {
            if (!_isEnemy)
            {
                int index = IsExist("mz1003", 3);             
                if (index >= 0)
                {
                    // The bonus is truncated: Hp 150 with effectvalue 0.15 adds (int)22.5 = 22, so
                    // max HP is 172.
                    _Hp = soldier.Hp + (int)(soldier.Hp * Singleton<GsGameData>.Instance.girlList[index].effectvalue);
                    _currentHP = _Hp;
                }
                else
                {
                    _Hp = soldier.Hp;
                    _currentHP = _Hp;
                }
            }
            else
            {
                int index = IsExist("mz1002", 2);
                if (index >= 0)
                {
                    _Hp = soldier.Hp + (int)(soldier.Hp * Singleton<GsGameData>.Instance.girlList[index].effectvalue);
                    _currentHP = _Hp;
                }
                else
                {
                    _Hp = soldier.Hp;
                    _currentHP = _Hp;
                }
            }
        }
        else
        {
            if (!_isEnemy){
                _Hp = soldier.Hp + Singleton<GsGameData>.Instance.FlagHp;
                _currentHP = _Hp;
            }
            else
            {
                _Hp = soldier.Hp;
                _currentHP = _Hp;
            }
        }
        
    }

    //是否存在此炮台
    int IsExist(string id, int effectType)
    {
        // Returns the first index whose id, isme == 1 and effectType all match, or -1 if none
        // does.
        for (int i = 0; i < Singleton<GsGameData>.Instance.girlList.Count; i++)
        {
            //是否拥有
            if (Singleton<GsGameData>.Instance.girlList[i].id == id && Singleton<GsGameData>.Instance.girlList[i].isme == 1 && Singleton<GsGameData>.Instance.girlList[i].effectType == effectType)
            {
                return i;
            }
        }
        return -1;
    }

    public void beAddHp(int hp)
    {
        if (IsDeath)
        {
            return;
        }
        if (soldier.id == 10012 || soldier.id == 10013)
        {
            ShipRepair.SetActive(true);
            Invoke("HideShipRepair", 1);
        }
        _currentHP +=  hp;

        // For example, max 172, current 150 and a heal of 40 gives 190, which is clamped to 172.
        if (_currentHP >= _Hp)
        {
            _currentHP = _Hp;
        }
    }

    void HideShipRepair()
    {
        ShipRepair.SetActive(false);
    }

    public void beHurted(int hurt)
    {
        // Hits that land after death retag the object and strip its MoveScript instead of
        // subtracting HP.
        if (IsDeath)
        {
            gameObject.tag = "Death";
            move = gameObject.GetComponent<MoveScript>();
            if (move != null)
            {
                Destroy(move);
            }
            return;
        }
        _currentHP -= hurt;
        
        if (_currentHP <= 0)
        {
            onDie();
            // Set after onDie, so onDie runs once; the first later hit takes the branch above.
            IsDeath = true;                                
        }
        else {
            Injured();
        }
    }

    void onDie()
    {
        //游戏结束，将自己出征列表移除        
        if (GetComponent<PlayerManage>() != null)
        {
            // Only units with PlayerManage are in the lists. Enemies leave offenTerms and player
            // units leave attackTerms.
            PlayerManage manage = GetComponent<PlayerManage>();
            if (_isEnemy)
            {

                Singleton<GsAttack>.Instance.offenTerms.Remove(manage.Code);
            }
            else
            {               
                Singleton<GsAttack>.Instance.attackTerms.Remove(manage.Code);
            }      
        }

        if (soldier.id == 10012 || soldier.id == 10013)
        {           
            GameObject go = Instantiate(Resources.Load("Prefabs/SpecialEffects/gangbanbaozha"), transform.position, transform.rotation) as GameObject;
            if (go != null) {
                go.SetActive(true);
                Destroy(go, 0.5f);
                Destroy(gameObject);
            }
        }
        else
        {
            death();
            Destroy(gameObject,2);
        }
    }

    void death()
    {
        GetComponent<BoxCollider2D>().isTrigger = true;
        Sequence deathSequence = DOTween.Sequence();
        // Tilts to 30 degrees in 0.2 s, then three moves add offsets of (-1, 1), (-1.5, 1) and
        // (-0.5, -0.5). The unit ends 3 left and 1.5 up after 1 s in total, within the 2 s Destroy
        // delay.
        deathSequence.Append(transform.DOLocalRotate(new Vector3(0, 0, 30), 0.2f).SetEase(Ease.Linear));
        Vector3 pos = new Vector3();
        pos = transform.localPosition;

        pos.x += -1;
        pos.y += 1;
        deathSequence.Append(transform.DOLocalMove(pos, 0.3f).SetEase(Ease.Linear));
        
        pos.x += -1.5f;
        pos.y += 1f;
        deathSequence.Append(transform.DOLocalMove(pos, 0.3f).SetEase(Ease.Linear));
     
        pos.x += -0.5f;
        pos.y += -0.5f;
        deathSequence.Append(transform.DOLocalMove(pos, 0.2f).SetEase(Ease.Linear));
    }

    private void Injured()
    {
        if (!IsArm)
        {
            return;
        }
        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOLocalRotate(new Vector3(0, 0, 20), 0.3f).SetEase(Ease.Linear));
        // Yoyo over two loops swings the unit to 20 degrees and back in 0.6 s.
        seq.SetLoops(2, LoopType.Yoyo);
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("BottomBorder"))
        {
            // Destroys the unit directly, without onDie's list removal or effects.
            Destroy(gameObject);
        }
    }

}
