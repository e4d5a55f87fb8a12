/*
 * Drives a diving unit's periodic sideways dash after it settles in the sea. Touching a Sea
 * trigger schedules Sink 0.1 s later, which makes the collider solid and sets IsMove. After that,
 * while _moveing is on and GsAttack reports the war started, Update counts down the cooldown set
 * by Init(cd, movedis, penetrationcd). Each time it runs out, the collider becomes a trigger for a
 * penetration window and the body is pushed horizontally toward the opposing side's box.
 */
using UnityEngine;

using Assets.Scripts.Game.UI;
using DG.Tweening;

public class DivingScript : MonoBehaviour {

    private float _movecd;
    private int _movedistance;
    private float _currentTime;
    private float _penetrationcd;
    private Rigidbody2D rigidbody;
    public bool _moveing;
    public Transform PlayerBoat;
    public Transform EnemyBoat;
    public HealthOfBoatScript PlayerBox;
    public HealthOfBoatScript EnemyBox;
    private float time;

    private bool IsThrough;

    private bool IsMove;
    /// <summary>
    /// Both boats are found by exact object name, so each must exist when this component wakes.
    /// </summary>
    void Awake()
    {
        rigidbody = GetComponent<Rigidbody2D>();
        PlayerBoat = GameObject.Find("PlayerBoat").GetComponent<Transform>();
        EnemyBoat = GameObject.Find("EnemyBoat").GetComponent<Transform>();
    }

    void Update()
    {
        if (_moveing)
        {

            if (!Singleton<GsAttack>.Instance.StartWar)
            {
                return;
            }
            if (!IsMove)
            {
                return;
            }
            _currentTime -= Time.deltaTime;
            if (_currentTime <= 0)
            {
                // Refreshes the box references on every dash, so a box destroyed since the last
                // dash reads as null below.
                Init();
                transform.GetComponent<BoxCollider2D>().isTrigger = true;
                IsThrough = true;

                //为场景无PlayerBox和EnemyBox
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
                    // With forward along world z, the cross product's y equals the normalized x
                    // offset to the box. A box 3 right and 4 up gives 0.6 and a rightward push; a
                    // box straight above or below gives 0 and leaves the velocity unchanged.
                    Vector3 crosspoint = Vector3.Cross(transform.forward, normalpoint.normalized);

                    if (crosspoint.y > 0)
                    {
                        // For movedis 5 this sets velocity to (6, 0), which also zeroes any
                        // vertical speed.
                        rigidbody.velocity = _movedistance * new Vector2(1.2f, 0);
                    }
                    else if (crosspoint.y < 0)
                    {
                        rigidbody.velocity = _movedistance * new Vector2(-1.2f, 0);
                    }
                }
                else
                {
                    Vector3 normalpoint = PlayerBox.transform.position - transform.position;
                    Vector3 crosspoint = Vector3.Cross(transform.forward, normalpoint.normalized);

                    if (crosspoint.y > 0)
                    {
                        rigidbody.velocity = _movedistance * new Vector2(1.2f, 0);
                    }
                    else if (crosspoint.y < 0)
                    {
                        rigidbody.velocity = _movedistance * new Vector2(-1.2f, 0);
                    }
                }

                time = _penetrationcd;
                _currentTime = _movecd;

            } 

            // This countdown sits inside the moving block, so stopMove pauses it while the
            // collider is still a trigger.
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

        // Runs every frame whether or not the unit is moving, and overrides any open penetration
        // window.
        if (Singleton<GsAttack>.Instance.IsCollider)
        {
            transform.GetComponent<BoxCollider2D>().isTrigger = false;
        }
    }

    private void Init()
    {
        PlayerBox = PlayerBoat.GetComponentInChildren<HealthOfBoatScript>();
        EnemyBox = EnemyBoat.GetComponentInChildren<HealthOfBoatScript>();
    }

    public void Init(float cd, int movedis, float penetrationcd)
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

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Sea"))
        {
            Invoke("Sink", 0.1f);
        }
    }

    void Sink()
    {
        transform.GetComponent<BoxCollider2D>().isTrigger = false;
        IsMove = true;
    }
}
