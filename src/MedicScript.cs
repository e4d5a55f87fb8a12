/*
 * Heals friendly units on a timer while the war runs. Start looks the weapon up by the number
 * after the first underscore in the object's name, and Update calls Treatment every attackCD
 * seconds. hptype 2 shows a pooled effect and heals arms; hptype 1 swings the parent and heals
 * boats; any other hptype does nothing. Targets come from GsAttack's offen or attack collections,
 * chosen by the side read from PlayerManage. Those within attackDis of the grandparent gain
 * propvalue.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MedicScript : MonoBehaviour
{
    [SerializeField]
    private Transform armParent;

    private Assets.Scripts.Game.Framework.WeaponInfo weapon;

    private bool _isEnemy;

    public Transform shotPos;

    private float _currentTime;//时间
    public Transform playerbody;//炮弹子物体 跟随旋转
    public GameObject prefabs;//治疗的物体
    private GameObject go;
    private Queue<GameObject> shownEffects = new Queue<GameObject>();
    public AudioSource AuSource;//治疗广播的声音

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
        _isEnemy = armParent.GetComponent<PlayerManage>().IsEnemy;
        // The first heal comes one full attackCD after the war starts.
        _currentTime = weapon.attackCD;
    }

    private void startArmMed()
    {
        // Enemy medics heal the offenTerms side and player medics the attackTerms side. Names are
        // parsed as type_..., and types 10000, 10012 and 10013 are skipped here; 10012 and 10013
        // are the ones startBoatMed heals.
        if (_isEnemy)
        {
            foreach (GameObject arm in Singleton<GsAttack>.Instance.offenTerms.Values)
            {
                if (arm != null)
                {
                    string[] strs = arm.name.Split('_');
                    if (int.Parse(strs[0]) != 10000 && int.Parse(strs[0]) != 10012 && int.Parse(strs[0]) != 10013)
                    {
                        // Range is measured from the grandparent, not this transform: with
                        // attackDis 5, an arm 4 units away is healed but one 6 units away is not.
                        if (Vector3.Distance(arm.transform.position, transform.parent.parent.transform.position) <= weapon.attackDis)
                        {
                            arm.GetComponent<HealthScript>().beAddHp(weapon.propvalue);
                        }
                    }
                }
            }
        }
        else
        {
            foreach (GameObject arm in Singleton<GsAttack>.Instance.attackTerms.Values)
            {
                if (arm != null)
                {
                    string[] strs = arm.name.Split('_');
                    if (int.Parse(strs[0]) != 10000 && int.Parse(strs[0]) != 10012 && int.Parse(strs[0]) != 10013)
                    {
                        if (Vector3.Distance(arm.transform.position, transform.parent.parent.transform.position) <= weapon.attackDis)
                        {
                            arm.GetComponent<HealthScript>().beAddHp(weapon.propvalue);
                        }
                    }
                }
            }
        }
    }

    private void startBoatMed()
    {
        if (_isEnemy)
        {
            for (int i = 0; i < Singleton<GsAttack>.Instance.offenBox.Count; i++)
            {
                GameObject box = Singleton<GsAttack>.Instance.offenBox[i];
                if (box != null)
                {
                    string[] strs = box.name.Split('_');
                    if (int.Parse(strs[0]) == 10012 || int.Parse(strs[0]) == 10013)
                    {
                        if (Vector3.Distance(box.transform.position, transform.parent.parent.transform.position) <= weapon.attackDis)
                        {
                            box.GetComponent<HealthScript>().beAddHp(weapon.propvalue);
                        }
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < Singleton<GsAttack>.Instance.attackBox.Count; i++)
            {
                GameObject box = Singleton<GsAttack>.Instance.attackBox[i];
                if (box != null)
                {
                    string[] strs = box.name.Split('_');
                    if (int.Parse(strs[0]) == 10012 || int.Parse(strs[0]) == 10013)
                    {
                        if (Vector3.Distance(box.transform.position, transform.parent.parent.transform.position) <= weapon.attackDis)
                        {
                            box.GetComponent<HealthScript>().beAddHp(weapon.propvalue);
                        }
                    }
                }
            }
        }
    }

    private void Treatment()
    {
        if (weapon.hptype == 2)
        {
            // The heal only happens when the pool hands out an effect object.
            go = PoolBullet.Get(prefabs.name);
            if (go != null)
            {
                go.gameObject.SetActive(true);
                go.transform.SetParent(transform, false);
                go.transform.position = shotPos.position;
                startArmMed();
                // Returns the effect after 2s; each heal's effect waits its turn, so a cooldown
                // under 2s returns every one.
                shownEffects.Enqueue(go);
                Invoke("DesObj", 2f);
            }
        }
        else if (weapon.hptype == 1)
        {
            //旋转
            Sequence sq = DOTween.Sequence();
            // Rotates the parent to -135 degrees over 0.3 s and back again in two yoyo loops; the
            // heal itself is applied at once, not after the swing.
            sq.Append(transform.parent.DOLocalRotate(new Vector3(0, 0, -135), 0.3f).SetEase(Ease.Linear));
            sq.SetLoops(2, LoopType.Yoyo);
            startBoatMed();
            //播放声音
            Singleton<SoundManage>.Instance.playAudio(AuSource, "TreatmentBoat", (int)SoundType.audio, false);
        }
    }

    private void DesObj()
    {
        // Returns the oldest shown effect, so effects go back in the order they were queued.
        PoolBullet.Return(shownEffects.Dequeue());
    }

    // Update is called once per frame
    private void Update()
    {
        // The cooldown only ticks while StartWar is set, so time before the war does not count.
        if (Singleton<GsAttack>.Instance.StartWar)
        {
            _currentTime -= Time.deltaTime;
            if (_currentTime <= 0)
            {
                Treatment();
                _currentTime = weapon.attackCD;
            }
        }
    }
}
