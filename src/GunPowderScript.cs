/*
 * Projectile that is destroyed, not pooled. OnInit must set shooter and side before Start, which
 * reads the config from the name, schedules destruction after leftTime and launches once. Opposing
 * characters tagged Player take the config damage and opposing boats take 1, and either hit
 * removes the projectile.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;

public class GunPowderScript : MonoBehaviour
{
    private BulletInfo bullet;
    private Transform playerbody;
    private Rigidbody2D rigidbody;
    public bool _isEnemy;
    void Awake()
    {
        rigidbody = GetComponent<Rigidbody2D>();
    }
    void Start()
    {
        // The config id follows the first '_' of the name, as for BulletScript.
        bullet = Singleton<GsGameData>.Instance.bulletCfg[int.Parse(gameObject.name.Split('_')[1].Split('(')[0])];
        Destroy(this.gameObject, bullet.leftTime);
        Shoting();
    }
    public void OnInit(bool isEnemy, Transform player)
    {
        playerbody = player;
        _isEnemy = isEnemy;
    }

    public void Shoting()
    {
        if (bullet.shootType == 1)
        {
            // Straight shots ignore the body's x scale and fly at constant speed with gravity off.
            rigidbody.velocity = playerbody.localRotation * Vector2.right * bullet.shootSpeed;
            //20150610 设计改： gravityScale
            rigidbody.gravityScale = 0;
        }
        else
        {
            // Other types get one force along the shooter's rotated right axis, flipped by a
            // negative x scale, and keep gravity.
            rigidbody.AddForce(playerbody.localRotation * Vector2.right * bullet.shootSpeed * playerbody.localScale.x);
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Player"))
        {
            HealthScript temp = collider.gameObject.GetComponent<HealthScript>();
            if (temp.IsEnemy != _isEnemy)
            {
                // Destroy takes effect at the end of the frame, so beHurted below still runs.
                Destroy(this.gameObject);
                temp.beHurted(bullet.damage);
            }
        }
        if (collider.gameObject.CompareTag("Boat"))
        {
            HealthOfBoatScript temp = collider.gameObject.GetComponent<HealthOfBoatScript>();
            if (temp.IsEnemy != _isEnemy)
            {
                Destroy(this.gameObject);
                temp.beHurted(1);
            }
        }
    }

    void Update()
    {

    }
}
