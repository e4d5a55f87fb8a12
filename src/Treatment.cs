/*
 * Plays the "zhiliaoshu" sound through SoundManage when started; OnInit stores side, shooter and
 * weapon, which nothing in this class reads.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;

public class Treatment : MonoBehaviour
{  
    private bool _isEnemy;
    private Transform playerbody;
    private WeaponInfo weapon;
    private AudioSource audSource;

    void Awake()
    {
        //audSource控制声音
        audSource = this.gameObject.GetComponent<AudioSource>();
    }
    void Start()
    {
        Singleton<SoundManage>.Instance.playAudio(audSource, "zhiliaoshu", (int)SoundType.audio, false);
    }
    public void OnInit(bool isEnemy, Transform player, WeaponInfo _weapon)
    {
        _isEnemy = isEnemy;
        playerbody = player;
        weapon = _weapon;
    }
}
