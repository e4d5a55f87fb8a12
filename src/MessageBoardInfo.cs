/*
 * Writes one message row as "[nickname·side]：text", where a non-negative integral picks 海军 and a
 * negative one 海贼.
 */
using Assets.Scripts.Game.Framework;
using UnityEngine;
using UnityEngine.UI;

public class MessageBoardInfo : MonoBehaviour
{
    public Text msginfo;

    public void InitInfo(MessBoardInfo info)
    {
        string str = info.integral >= 0 ? "海军" : "海贼";
        msginfo.text = "[" + info.nickname + "·" + str + "]：" + info.msg;
    }
}
