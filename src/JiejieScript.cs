/*
 * Fires this weapon's bullet on a fixed timer. Start looks the weapon up by the number after the
 * first underscore in the object's name. Update counts attackCD down and calls Shot, which clones
 * the Bullet_<bulletID> child, initialises it and places it at shotPos.
 */
using DG.Tweening;
using UnityEngine;

public class JiejieScript : MonoBehaviour
{
    [SerializeField]
    private Transform armParent;//AttackArm父物体

    private Assets.Scripts.Game.Framework.WeaponInfo weapon;

    private float _currentTime;

    private bool _isEnemy;

    public Transform shotPos;

    public Transform playerbody;//子弹子物体 跟随旋转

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

    private void Awake()
    {
        // Overrides any serialized value with the great-grandparent, whose PlayerManage gives the
        // side.
        armParent = transform.parent.parent.parent;
    }

    // Use this for initialization
    private void Start()
    {
        string[] strs = gameObject.name.Split('_');
        int id = int.Parse(strs[1]);
        weapon = Singleton<GsGameData>.Instance.weaponCfg[id];
        // Starting at a full cooldown means the first shot comes attackCD seconds after Start, not
        // immediately.
        _currentTime = weapon.attackCD;
        _isEnemy = armParent.GetComponent<PlayerManage>().IsEnemy;
    }

    public void Shot()
    {
        GameObject go = Instantiate(transform.Find("Bullet_" + weapon.bulletID).gameObject);
        if (go != null)
        {
            go.GetComponent<jiejie>().OnInit(_isEnemy, playerbody, weapon);
            go.gameObject.SetActive(true);
            go.transform.SetParent(transform, false);
            go.transform.position = shotPos.position;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        _currentTime -= Time.deltaTime;
        if (_currentTime <= 0)
        {
            Shot();
            _currentTime = weapon.attackCD;
        }
    }
}
