/*
 * Static object pool keyed by instance name. Get(key) looks under key + "(Clone)", reuses and
 * activates the first stored object or instantiates the Resources prefab "Prefabs/Bullet/" + key;
 * Return files an object under its current name and deactivates it. Keys match because Unity names
 * an instance after its prefab plus "(Clone)".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolBullet : MonoBehaviour
{
    public static PoolBullet instance;

    /// <summary>
    /// Static, so shared by all callers and not cleared with the scene; entries whose objects were
    /// destroyed compare as null and are replaced below.
    /// </summary>
    public static Dictionary<string, ArrayList> dic = new Dictionary<string, ArrayList>();


    void Start()
    {
        instance = this;

    }
    public static GameObject Get(string key)
    {
        GameObject tem;
        string name = key + "(Clone)";
        if (dic.ContainsKey(name) && dic[name].Count > 0)
        {
            ArrayList tempList = dic[name];
            tem = (GameObject)tempList[0];
            tempList.RemoveAt(0);
            if (tem != null)
            {
                tem.SetActive(true);
            }
            else
            {
                tem = Instantiate(Resources.Load("Prefabs/Bullet/" + key)) as GameObject;
            }
        }
        else
        {
            // A new instance is created with the active state the prefab was saved with.
            tem = Instantiate(Resources.Load("Prefabs/Bullet/" + key)) as GameObject;
        }
        return tem;
    }
    public static GameObject Return(GameObject g)
    {
        string name = g.name;
        if (dic.ContainsKey(name))
        {
            dic[name].Add(g);
        }
        else
        {
            dic[name] = new ArrayList() {g};
        }
        g.SetActive(false);
        return g;
    }
}
