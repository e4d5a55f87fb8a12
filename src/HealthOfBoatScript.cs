/*
 * Tracks a boat box's health and ends the war through GsAttack when the box is lost, reporting
 * true for an enemy box and false for the player's. When damage takes it to zero or below, it
 * reports, spawns an effect and destroys the box. Reaching BottomBorder reports and sets IsSend.
 */
using UnityEngine;

public class HealthOfBoatScript : MonoBehaviour {
    
    private int _Hp;

    private int _currentHP;

    private GameObject baozha;
    private GameObject go;

    private bool _isEnemy;

    public bool IsEnemy
    {
        get { return _isEnemy; }
        set { _isEnemy = value; }
    }

    public int Hp
    {
        get { return _Hp; }
        set { _Hp = value; }
    }

    /// <summary>
    /// Sets only the current value, which is 0 before this call, so a first hit without it ends the
    /// war. For example, Init(100) followed by hits of 30 and 80 leaves 70, then -10.
    /// </summary>
    public void Init(int hp)
    {
        _currentHP = hp;
    }

    //攻击敌人
    public void beHurted(int hurt)
    {
        _currentHP -= hurt;
        if (_currentHP <= 0)
        {
            if (_isEnemy)
            {
                if (!Singleton<GsAttack>.Instance.IsSend)
                {
                    Singleton<GsAttack>.Instance.OnWarOver(true);
                }
            }
            else
            {
                if (!Singleton<GsAttack>.Instance.IsSend)
                {
                    Singleton<GsAttack>.Instance.OnWarOver(false);
                }
            }

            go = Instantiate(Resources.Load("Prefabs/SpecialEffects/baoxiangbaozha"), transform.position, transform.rotation) as GameObject;
            go.SetActive(true);
            Destroy(gameObject);
            // Destroy is deferred to the end of the frame, so this line still runs, and the
            // separate effect object outlives the box by 1.5 s.
            Destroy(go,1.5f);
            Debug.Log("销毁宝箱");
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Sea"))
        {
            GetComponent<BoxCollider2D>().isTrigger = true;
        }

        if (collider.gameObject.CompareTag("BottomBorder"))
        {
            if (_isEnemy)
            {
                if (!Singleton<GsAttack>.Instance.IsSend)
                {
                    Singleton<GsAttack>.Instance.OnWarOver(true);
                    Singleton<GsAttack>.Instance.IsSend = true;
                }
            }
            else
            {
                if (!Singleton<GsAttack>.Instance.IsSend)
                {
                    Singleton<GsAttack>.Instance.OnWarOver(false);
                    Singleton<GsAttack>.Instance.IsSend = true;
                }
            }
        }
    }
}
