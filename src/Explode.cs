/*
 * Pooled blast effect. BulletScript calls ExplodeInit after taking it from the pool, which stores
 * damage, config and side and returns it to the pool 0.6 s later; OnEnable plays sound 10006 on
 * each activation. While active, its trigger hurts characters tagged Player or Enemy on the other
 * side by nHurt and enemy boats by 1.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;

public class Explode : MonoBehaviour
{
    private int nHurt;
    private BulletInfo bullet;
    private bool isEnemy;
    private AudioSource audSource;
	// Use this for initialization
    void Awake()
    {
        audSource = this.gameObject.GetComponent<AudioSource>();
    }
	void OnEnable () {
        // Runs each time the pool hands the explosion out, so every use plays the sound.
        Singleton<SoundManage>.Instance.playAudio(audSource, 10006.ToString(), (int)SoundType.audio, false);
	}
    private void HideObj()
    {
        PoolBullet.Return(gameObject);
    }
    public void ExplodeInit(int Hurt, BulletInfo info, bool _isEnemy)
    {
        nHurt = Hurt;
        bullet = info;
        isEnemy = _isEnemy;
        Invoke("HideObj", 0.6f);
    }    
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Player"))
        {
            HealthScript temp = collider.gameObject.GetComponent<HealthScript>();
            if (temp != null)
            {
                if (temp.IsEnemy != isEnemy)
                {
                    //代表物品
                    if (gameObject.CompareTag("Physics") && bullet.id == 10006)
                    {
                        return;
                    }
                    temp.beHurted(nHurt);
                }
            }
        }
        if (collider.gameObject.CompareTag("Enemy"))
        {
            HealthScript temp = collider.gameObject.GetComponent<HealthScript>();
            if (temp != null)
            {
                if (temp.IsEnemy != isEnemy)
                {
                    //代表物品
                    if (gameObject.CompareTag("Physics") && bullet.id == 10006)
                    {
                        return;
                    }
                    temp.beHurted(nHurt);
                }
            }
        }
        if (collider.gameObject.CompareTag("Boat"))
        {
            HealthOfBoatScript boat = collider.gameObject.GetComponent<HealthOfBoatScript>();
            if (boat.IsEnemy != isEnemy)
            {
                boat.beHurted(1);
            }
        }
        if (collider.gameObject.CompareTag("Sea"))
        {
        }
    }
}
