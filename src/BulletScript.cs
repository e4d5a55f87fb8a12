/*
 * Drives one pooled projectile. OnInit stores side, shooter body, range factor and facing; Start,
 * run by Unity the first time and by OnInit on reuse, reads the BulletInfo whose id is in the
 * object's name, adds girl bonuses to player shots and computes the arc launch velocity.
 * FixedUpdate calls Shoting each physics step to set a straight or fan velocity, or to step a
 * hand-integrated gravity arc. Hits on characters, boats, opposing magic or the sea end the bullet
 * through endings chosen by id, some spawning pooled effects, and a DesObj timer ends it after
 * leftTime if nothing is hit.
 */
using Assets.Scripts.Game.Framework;
using System;
using System.Collections.Generic;
using UnityEngine;
public class BulletScript : MonoBehaviour
{
    public GameObject Prefab { get; set; }
    private BulletInfo bullet;
    private Transform playerbody;
    private Rigidbody2D rigidbody;
    /// <summary>
    /// Public copy of the config's colliderType; other bullets and jiejie compare it to decide
    /// whether opposing magic cancels.
    /// </summary>
    public int _colliderType;
    private float _angle;
    private bool _isEnemy;
    public bool IsEnemy
    {
        get
        {
            return _isEnemy;
        }
        set
        {
            _isEnemy = value;
        }
    }
    private int bulletID;
    /// <summary>
    /// Multiplies the arc launch velocity built in Start.
    /// </summary>
    private int nAttackDis;//施法者朝向
    /// <summary>
    /// Launch velocity of the arc; GritySpeed is added to it and grows each physics step.
    /// </summary>
    private Vector3 MoveSpeed = Vector3.zero;//子弹速度
    private Vector3 GritySpeed = Vector3.zero;//子弹重力
    /// <summary>
    /// Vertical acceleration per second applied only in arc mode.
    /// </summary>
    public float Gravity = -1f;
    /// <summary>
    /// Seconds of arc flight since Start; each step adds fixedDeltaTime.
    /// </summary>
    private float dTime = 0f;
    /// <summary>
    /// Cleared when the crystal lands on the sea, which freezes the arc step in Shoting.
    /// </summary>
    private bool IsMove = true;
    private Vector3 currentAngle = Vector3.zero;
    public Transform PlayerBoat;
    public Transform EnemyBoat;
    /// <summary>
    /// Effects waiting for HideObj; every one is queued together with its own 0.5 s timer, so they
    /// leave the queue in the order shown.
    /// </summary>
    private Queue<GameObject> shownEffects = new Queue<GameObject>();
    private int damage;
    private float shootSpeed;
    private AudioSource audSource;
    /// <summary>
    /// Sign applied to bullet.angle for fan shots.
    /// </summary>
    private int nDirection = 1;
    /// <summary>
    /// Effect prefab; its name is the key used with PoolBullet.Get.
    /// </summary>
    public GameObject prefabs;
    void Awake()
    {
        // Both boats must exist when the bullet wakes; their lossy x scale later scales every
        // launch speed.
        PlayerBoat = GameObject.Find("PlayerBoat").GetComponent<Transform>();
        EnemyBoat = GameObject.Find("EnemyBoat").GetComponent<Transform>();
        rigidbody = GetComponent<Rigidbody2D>();
        audSource = this.gameObject.GetComponent<AudioSource>();
    }
    void Start()
    {
        // Unity calls Start once per object, so OnInit runs it again for each later shot of a
        // pooled bullet, whose side, shooter and range may differ; the pool key is the name, so the
        // config stays the same.
        string[] nameParts = gameObject.name.Split(new char[]{'_'});
        // Example: "x_10008(Clone)" splits to "x" and "10008(Clone)", then to "10008", giving
        // config id 10008.
        string[] idParts = nameParts[1].Split(new char[]{'('});
        var configId = int.Parse(idParts[0]);
        // A name with no '_' makes nameParts[1] throw, and an id not in bulletCfg throws on lookup.
        bullet = Singleton<GsGameData>.Instance.bulletCfg[configId];
        _colliderType = bullet.colliderType;
        if (!_isEnemy)
        {
            // Example: base damage 40 with effectvalue 0.25 gives 40 + 10 = 50; with
            // IntegAddattack 0.1 that becomes 50 + 5 = 55. Each int cast truncates toward zero.
            int pos = IsExist("mz1010", 10);
            if (pos >= 0)
            {
                damage = bullet.damage + (int)(bullet.damage * Singleton<GsGameData>.Instance.girlList[pos].effectvalue);
            }
            else
            {
                damage = bullet.damage;
            }
            //元素成熟
            damage = damage + (int)(damage * Singleton<GsGameData>.Instance.IntegAddattack);
            int pos1 = IsExist("mz1009", 9); //直线射击加速度
            if (pos1 >= 0)
            {
                float speedBonus = bullet.shootSpeed * Singleton<GsGameData>.Instance.girlList[pos1].effectvalue;
                shootSpeed = bullet.shootSpeed + speedBonus;
            }
            else
            {
                shootSpeed = bullet.shootSpeed;
            }
        }
        else
        {
            // Enemy shots take the config values with no bonuses.
            damage = bullet.damage;
            shootSpeed = bullet.shootSpeed;
        }
        // The tag of the shooter's parent picks the boat whose scale applies and the sign of the
        // vertical launch part: (1, 2, 0) for Player, (1, -2, 0) otherwise, times shootSpeed, boat
        // scale and nAttackDis, then rotated by the Euler angles built from the body's right axis
        // and x scale. OnInit must run before this, as playerbody is read.
        if (playerbody.parent.CompareTag("Player"))
        {
            MoveSpeed = Quaternion.Euler(playerbody.right * playerbody.localScale.x) * new Vector3(1.0f, 2.0f, 0f) * shootSpeed * PlayerBoat.lossyScale.x * this.nAttackDis;
        }
        else
        {
            MoveSpeed = Quaternion.Euler(playerbody.right * playerbody.localScale.x) * new Vector3(1.0f, -2.0f, 0f) * shootSpeed * EnemyBoat.lossyScale.x * this.nAttackDis;
        }
        currentAngle = Vector3.zero;
        // Each shot starts its arc afresh, flying, and a crystal that rested on the sea is a
        // trigger again.
        dTime = 0f;
        IsMove = true;
        if (bullet.id == 10006)
        {
            transform.GetComponent<BoxCollider2D>().isTrigger = true;
        }
    }
    /// <summary>
    /// Returns the index of the first girl with this id who is owned (isme 1) and has this effect
    /// type, or -1 when none matches.
    /// </summary>
    private int IsExist(string id, int effectType)
    {
        for (int i = 0; i < Singleton<GsGameData>.Instance.girlList.Count; i++)
        {
            if (Singleton<GsGameData>.Instance.girlList[i].id == id && Singleton<GsGameData>.Instance.girlList[i].isme == 1 && Singleton<GsGameData>.Instance.girlList[i].effectType == effectType)
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Runs 0.1 s after OnInit: plays the shot sound except for the crystal, then schedules the
    /// ending for that id after leftTime, so leftTime 3 ends an unhit bullet 3.1 s after OnInit.
    /// </summary>
    void DesObj()
    {
        if (bullet.id != 10006)
        {
            Singleton<SoundManage>.Instance.playAudio(audSource, bullet.id.ToString(), (int)SoundType.audio, false);
        }
        if (bullet.id == 10006)//结晶法杖
        {
            Invoke("Explode", bullet.leftTime);
        }
        else if (bullet.id == 10008) //火爆术
        {
            Invoke("FireExplode", bullet.leftTime);
        }
        else if (bullet.id == 10009) //冰冻箭
        {
            Invoke("IceDisappear", bullet.leftTime);
        }
        else if (bullet.id == 10010) //闪电球
        {
            Invoke("ElectricBallDisappear", bullet.leftTime);
        }
        else
        {
            Invoke("HideBullet", bullet.leftTime);
        }
    }

    private void HideBullet()
    {
        PoolBullet.Return(this.gameObject);
    }
    // Use this for initialization
    public void OnInit(bool isEnemy, Transform player, int attackDis, int direction)
    {
        this._isEnemy = isEnemy;
        playerbody = player;
        this.nAttackDis = attackDis;
        this.nDirection = direction;
        // Each OnInit queues a new DesObj; the timers of an earlier shot end in OnDisable, when the
        // bullet went back to the pool.
        Invoke("DesObj", 0.1f);
        // On first use bullet is still null because Unity has not run Start yet, so Start is left
        // to Unity.
        if (bullet != null)
        {
            Start();
        }
    }

    void OnDisable()
    {
        // PoolBullet.Return deactivates the object, which runs this, so no timer left from a
        // finished shot fires during the next one.
        foreach (string timer in new[] { "DesObj", "HideBullet", "Explode", "FireExplode", "IceDisappear", "ElectricBallDisappear" })
        {
            CancelInvoke(timer);
        }
    }

    /// <summary>
    /// 火枪图片自身位置更新  
    /// </summary>
    public void Shoting()
    {
        // A missing or destroyed shooter destroys the bullet outright instead of pooling it.
        if (playerbody == null)
        {
            Destroy(gameObject);
            return;
        }
        // Because Shoting runs every physics step, straight and fan shots keep re-reading the
        // shooter's current rotation and scale, with gravity off.
        if (bullet.shootType == 1)
        {
            //火枪长相
            if (playerbody.parent.CompareTag("Player"))
            {
                // An exact compare: any x scale other than 1, such as -1, takes the mirrored
                // branch, which differs only in the bullet's own x scale.
                if (playerbody.localScale.x == 1)
                {
                    rigidbody.velocity = playerbody.right * playerbody.localScale.x * PlayerBoat.lossyScale.x * shootSpeed;
                    rigidbody.transform.rotation = playerbody.rotation;
                    rigidbody.transform.localScale = new Vector3(1, 1, 1);
                    Debug.DrawRay(playerbody.position, playerbody.right * 100, Color.red);
                    //20150610 设计改： gravityScale
                    rigidbody.gravityScale = 0;
                }
                else
                {
                    rigidbody.velocity = playerbody.right * playerbody.localScale.x * PlayerBoat.lossyScale.x * shootSpeed;
                    rigidbody.transform.rotation = playerbody.rotation;
                    rigidbody.transform.localScale = new Vector3(-1, 1, 1);
                    Debug.DrawRay(playerbody.position, playerbody.right * 100, Color.red);
                    //20150610 设计改： gravityScale
                    rigidbody.gravityScale = 0;
                }
                
            }
            else
            {
                if (playerbody.localScale.x == 1) //修改敌人消息显示正常
                {
                    Vector2 dir = (playerbody.right * playerbody.localScale.x * EnemyBoat.lossyScale.x * shootSpeed);
                    // Shots from the enemy side flip the vertical part, so a velocity of (3, 1)
                    // becomes (3, -1).
                    dir.y = dir.y * -1;
                    rigidbody.velocity = dir;
                    rigidbody.transform.rotation = playerbody.rotation;
                    rigidbody.transform.localScale = new Vector3(1, 1, 1);
                    Debug.DrawRay(playerbody.position, playerbody.right * 100, Color.red);
                    //20150610 设计改： gravityScale
                    rigidbody.gravityScale = 0;
                }
                else
                {
                    Vector2 dir = (playerbody.right * playerbody.localScale.x * EnemyBoat.lossyScale.x * shootSpeed);
                    dir.y = dir.y * -1;
                    rigidbody.velocity = dir;
                    rigidbody.transform.rotation = playerbody.rotation;
                    rigidbody.transform.localScale = new Vector3(-1, 1, 1);
                    Debug.DrawRay(playerbody.position, playerbody.right * 100, Color.red);
                    //20150610 设计改： gravityScale
                    rigidbody.gravityScale = 0;
                }
            }
        }
        else if (bullet.shootType == 4)//扇形
        {
            if (playerbody.parent.CompareTag("Player"))
            {
                transform.rotation = playerbody.transform.rotation;
                // This overwrites the rotation copied above; the fan angle is bullet.angle times
                // nDirection degrees around z, so 15 with nDirection -1 gives -15.
                transform.rotation = Quaternion.Euler(0, 0, bullet.angle*nDirection);
                Vector3 moveTemp = transform.right * playerbody.localScale.x * PlayerBoat.lossyScale.x * shootSpeed;
                rigidbody.velocity = moveTemp;
                Debug.DrawRay(playerbody.position, playerbody.right * 100, Color.red);
                //20150610 设计改： gravityScale
                rigidbody.gravityScale = 0;
            }
            else
            {
                transform.rotation = playerbody.transform.rotation;
                transform.rotation = Quaternion.Euler(0, 0, bullet.angle*nDirection);
                Vector3 moveTemp = transform.right * playerbody.localScale.x * EnemyBoat.lossyScale.x * shootSpeed;
                moveTemp.y = moveTemp.y * -1;
                rigidbody.velocity = moveTemp;
                Debug.DrawRay(playerbody.position, playerbody.right * 100, Color.red);
                //20150610 设计改： gravityScale
                rigidbody.gravityScale = 0;
            }
        }
        else if (IsMove)//原始
        {
            // The vertical velocity falls linearly with flight time: with Gravity -1, after 2 s
            // GritySpeed.y is -2.
            GritySpeed.y = Gravity * (dTime += Time.fixedDeltaTime);
            transform.position += (MoveSpeed + GritySpeed) * (Time.fixedDeltaTime);
            // Tilts the sprite to the slope of the current velocity; 57.29578 converts radians to
            // degrees and the sign is negated.
            currentAngle.z = -Mathf.Atan((MoveSpeed.y + GritySpeed.y) / MoveSpeed.x) * 57.29578f;
            transform.eulerAngles = currentAngle;
        }
    }
    /// <summary>
    /// Characters take the bullet's damage and boats take 1; BeHurt skips targets on the same side.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collider)
    {
        /// 1.与人物碰撞  玩家，敌人⚪
        if (collider.gameObject.CompareTag("Player"))
        {
            BeHurt(collider.gameObject, this.damage);
        }

        if (collider.gameObject.CompareTag("Enemy"))
        {
            BeHurt(collider.gameObject, this.damage);
        }
        if (collider.gameObject.CompareTag("Boat"))
        {
            BeHurt(collider.gameObject, 1);
        }
        //ch catch  magic
        if (collider.gameObject.CompareTag("Magic"))
        {
            BulletScript tempBull = collider.gameObject.GetComponent<BulletScript>();
            // Only magic from the other side with the same colliderType cancels this bullet.
            if (tempBull._isEnemy != this._isEnemy && this.bullet.colliderType == tempBull._colliderType)
            {
                Spell(collider.gameObject);
            }
        }
        if (collider.gameObject.CompareTag("Sea"))
        {
            // Only ids 10009, 10008 and 10010 end on the sea when canMoveInSea is not 1; other ids
            // fly on.
            if (bullet.canMoveInSea != 1)
            {
                if (bullet.id == 10009)
                {
                    IceDisappear();
                }
                else if (bullet.id == 10008)
                {
                    FireExplode();
                }
                else if (bullet.id == 10010)
                {
                    ElectricBallDisappear();
                }
            }
            if (bullet.id == 10006) //结晶
            {
                // The crystal turns solid and stops its arc on the sea; it still explodes from its
                // DesObj timer.
                transform.GetComponent<BoxCollider2D>().isTrigger = false;
                IsMove = false;
            }
        } 
    }
    /// <summary>
    /// 魔法作用
    /// </summary>
    void Spell(GameObject go = null)
    {
        //fb （结晶法杖） 碰到达到大范围伤害
        if (bullet.id == 10006)
        {
            Explode();
        }
        else
        {
            //m lb（冰冻箭） m sd （闪电球）m hp（火爆术  爆炸攻击）
            if (bullet.id == 10009)
            {
                IceDisappear();
            }
            else if (bullet.id == 10008)
            {
                FireExplode();
            }
            else if (bullet.id == 10010)
            {
                ElectricBallDisappear();
            }
            else
            {
                PoolBullet.Return(transform.gameObject);
            }
            if (go != null)
            {
                PoolBullet.Return(go);
            }
        }
    }
    /// <summary>
    /// 被攻击
    /// </summary>
    void BeHurt(GameObject go, int ndamage)
    {
        HealthScript temp = go.GetComponent<HealthScript>();
        if (temp != null)
        {
            if (temp.IsEnemy != this._isEnemy)
            {
                //fb （结晶法杖） 碰到达到大范围伤害
                if (bullet.id == 10006)
                {
                    Explode(); 
                }
                else
                {
                    //m lb（冰冻箭） m sd （闪电球）m hp（火爆术  爆炸攻击）
                    if (bullet.id == 10009)
                    {
                        IceDisappear();
                    }
                    else if (bullet.id == 10008)
                    {
                        FireExplode();
                    }
                    else if (bullet.id == 10010)
                    {
                        ElectricBallDisappear();
                    }
                    else
                    {
                        PoolBullet.Return(transform.gameObject);
                    }
                    temp.beHurted(ndamage);
                }
            }
        }
        else
        {
            HealthOfBoatScript boat = go.GetComponent<HealthOfBoatScript>();
            if (boat != null && boat.IsEnemy != this._isEnemy)
            {
                //fb （结晶法杖） 碰到达到大范围伤害
                if (bullet.id == 10006)
                {
                    Explode(); 
                }
                else
                {
                    //m lb（冰冻箭） m sd （闪电球）m hp（火爆术  爆炸攻击）
                    if (bullet.id == 10009)
                    {
                        IceDisappear();
                    }
                    else if (bullet.id == 10008)
                    {
                        FireExplode();
                    }
                    else if (bullet.id == 10010)
                    {
                        ElectricBallDisappear();
                    }
                    else
                    {
                        PoolBullet.Return(transform.gameObject);
                    }
                    boat.beHurted(ndamage);
                }
            }
        }
    }
    /// <summary>
    /// 爆炸
    /// </summary>
    void Explode()
    {
        Singleton<SoundManage>.Instance.playAudio(audSource, bullet.id.ToString(), (int)SoundType.audio, false);
        GameObject effect = PoolBullet.Get(prefabs.name);
        if (effect != null)
        {
            effect.gameObject.GetComponent<Explode>().ExplodeInit(damage, bullet, this._isEnemy);
            effect.gameObject.SetActive(true);
            effect.transform.position = transform.position;
        }
        PoolBullet.Return(transform.gameObject);
    }

    /// <summary>
    /// 火爆术
    /// </summary>
    void FireExplode()
    {
        GameObject effect = PoolBullet.Get(prefabs.name);
        if (effect != null)
        {
            effect.gameObject.GetComponent<Explode>().ExplodeInit(damage, bullet, this._isEnemy);
            effect.gameObject.SetActive(true);
            effect.transform.position = transform.position;
        }
        PoolBullet.Return(transform.gameObject);
    }

    /// <summary>
    /// 闪电球消失
    /// </summary>
    void ElectricBallDisappear()
    {
        ShowEffectBriefly();
    }

    /// <summary>
    /// 冰冻箭消失
    /// </summary>
    void IceDisappear()
    {
        ShowEffectBriefly();
    }

    /// <summary>
    /// Shows the pooled effect where the bullet ends and returns the bullet; each effect is
    /// returned 0.5 s later, in the order they were shown.
    /// </summary>
    private void ShowEffectBriefly()
    {
        GameObject effect = PoolBullet.Get(prefabs.name);
        if (effect != null)
        {
            effect.SetActive(true);
            effect.transform.position = transform.position;
            shownEffects.Enqueue(effect);
            Invoke("HideObj", 0.5f);
        }
        PoolBullet.Return(transform.gameObject);
    }

    /// <summary>
    /// Dequeues the oldest shown effect, relying on one pending HideObj per queued effect.
    /// </summary>
    private void HideObj()
    {
        PoolBullet.Return(shownEffects.Dequeue());
    }

    /// <summary>
    /// Running in the physics step makes the arc advance by exactly fixedDeltaTime.
    /// </summary>
    void FixedUpdate()
    {
        Shoting();
    }
}
