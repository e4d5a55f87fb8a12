/*
 * Plays its config sound when started, destroys itself after leftTime, and destroys Magic-tagged
 * bullets from the other side whose _colliderType equals its weapon's property. The config id
 * follows the first '_' of the name, as in BulletScript.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;

public class jiejie : MonoBehaviour {
    private bool _isEnemy;
    private Transform playerbody;
    private WeaponInfo weapon;

    private BulletInfo bullet;
    private AudioSource audSource;

    void Awake()
    {
        //audSource控制声音
        audSource = this.gameObject.GetComponent<AudioSource>();
    }
    void Start()
    {
        string[] nameParts = gameObject.name.Split(new char[] { '_' });
        string[] idParts = nameParts[1].Split(new char[] { '(' });
        var configId = int.Parse(idParts[0]);
        bullet = Singleton<GsGameData>.Instance.bulletCfg[configId];
        // Lifetime is the config's leftTime in seconds.
        Invoke("deljiejie", bullet.leftTime);
        Singleton<SoundManage>.Instance.playAudio(audSource, bullet.id.ToString(), (int)SoundType.audio, false);

    }

    /// <summary>
    /// Must run before any trigger contact, since weapon is read there.
    /// </summary>
    public void OnInit(bool isEnemy, Transform player, WeaponInfo _weapon)
    {
        _isEnemy = isEnemy;
        playerbody = player;
        weapon = _weapon;
    }
    void Update () {
	
	}

    private void deljiejie()
    {
        Destroy(gameObject);
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        /// 1.与人物碰撞 未来
        if (collider.gameObject.CompareTag("Magic"))
        {
            BulletScript com = collider.gameObject.GetComponent<BulletScript>();
            if (com == null)
            {
                // Magic-tagged objects without BulletScript are ignored.
                return;
            }
            if (com.IsEnemy != this._isEnemy && this.weapon.property == com._colliderType)//敌人碰到我，销毁吧~
            {
                // The bullet is destroyed outright rather than returned to PoolBullet.
                Destroy(collider.gameObject);
            }
        
        }
        if (collider.gameObject.CompareTag("Physics"))
        {
           
        }
        if (collider.gameObject.CompareTag("Sea"))
        {
        }
    }
}
