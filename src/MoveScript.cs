/*
 * Drives a sea-moving unit in hops. While _moveing is on and GsAttack reports the war started,
 * Update counts down the cooldown set by OnInit. A hop fires only when the cooldown has run out
 * and IsMove is true. PlayerIsMove on the unit's foot child sets IsMove on contact and each hop
 * clears it, so every hop needs a fresh contact.
 */
using UnityEngine;

using Assets.Scripts.Game.UI;

public class MoveScript : MonoBehaviour {

    private float _movecd;
    private int _movedistance;
    private float _currentTime;
    private float _penetrationcd;
    public bool _moveing;
    private Rigidbody2D rigidbody;
    public Transform PlayerBoat;
    public Transform EnemyBoat;
    public HealthOfBoatScript PlayerBox;
    public HealthOfBoatScript EnemyBox;

    public bool IsMove;

    private float time;

    private bool IsThrough;

    void Awake()
    {
        rigidbody = GetComponent<Rigidbody2D>();
        PlayerBoat = GameObject.Find("PlayerBoat").GetComponent<Transform>();
        EnemyBoat = GameObject.Find("EnemyBoat").GetComponent<Transform>();
    }

    private void Init()
    {
        PlayerBox = PlayerBoat.GetComponentInChildren<HealthOfBoatScript>();
        EnemyBox = EnemyBoat.GetComponentInChildren<HealthOfBoatScript>();
    }

    public void OnInit(float cd, int movedis, float penetrationcd)
    {
        _movecd = cd;
        _movedistance = movedis;
        _currentTime = cd;
        _penetrationcd = penetrationcd;
    }

    public void startMove()
    {
        _moveing = true;
    }
    public void stopMove()
    {
        _moveing = false;
    }

    void Update()
    {
        if (_moveing)
        {

            if (!Singleton<GsAttack>.Instance.StartWar)
            {
                return;
            }

            // The timer keeps falling below zero while it waits for contact, so a hop fires on the
            // first frame IsMove turns true once the cooldown is up.
            _currentTime -= Time.deltaTime;
            if (_currentTime <= 0 && IsMove)
            {
                // The box references are re-read on each hop, so a destroyed box reads as null
                // below.
                Init();
                transform.GetComponent<BoxCollider2D>().isTrigger = true;
                IsThrough = true;

                //BOSS战有两个箱子
                if (PlayerBox == null || EnemyBox == null)
                {
                    // No push this time, but the penetration window and the cooldown run as usual.
                    time = _penetrationcd;
                    _currentTime = _movecd;
                    return;
                }


                if (rigidbody.CompareTag("Player"))
                {
                    Vector3 normalpoint = EnemyBox.transform.position - transform.position; 
                    // With forward along world z, crosspoint.y is the normalized x offset to the
                    // opposing box. A positive value means the box lies to the right; zero means
                    // it is straight above or below, and no hop velocity is set.
                    Vector3 crosspoint = Vector3.Cross(transform.forward, normalpoint.normalized); 

                    if (crosspoint.y > 0)
                    {
                        // Unlike the diving push, this includes lift: movedis 3 gives (3.6, 6).
                        rigidbody.velocity = _movedistance * new Vector2(1.2f, 2);
                    }
                    else if (crosspoint.y < 0)
                    {
                        rigidbody.velocity = _movedistance * new Vector2(-1.2f, 2);
                    }
                }
                else
                {
                    Vector3 normalpoint = PlayerBox.transform.position - transform.position;
                    Vector3 crosspoint = Vector3.Cross(transform.forward, normalpoint.normalized);

                    if (crosspoint.y > 0)
                    {
                        rigidbody.velocity = _movedistance * new Vector2(1.2f, 2);
                    }
                    else if (crosspoint.y < 0)
                    {
                        rigidbody.velocity = _movedistance * new Vector2(-1.2f, 2);
                    }
                }

                time = _penetrationcd;
                _currentTime = _movecd;
                IsMove = false;
            }


            // The trigger window lets the unit pass through other colliders for penetrationcd
            // seconds, after which the collider is solid again. IsCollider below forces it solid
            // on every frame.
            if (IsThrough)
            {
                time -= Time.deltaTime;
                if (time <= 0)
                {
                    transform.GetComponent<BoxCollider2D>().isTrigger = false;
                    IsThrough = false;
                }
            }
        }

        if (Singleton<GsAttack>.Instance.IsCollider)
        {
            transform.GetComponent<BoxCollider2D>().isTrigger = false;
        }
    }
}
