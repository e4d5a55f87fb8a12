using UnityEngine;

/// <summary>
/// Base of the game's managers and scene scripts. Instance is the live T of the scene if there is
/// one, else a new object holding T that is kept across scenes.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<T>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Runs OnSubDiscard and lets the instance go, so the next Instance finds or makes a new one.
    /// </summary>
    public void OnDiscard()
    {
        OnSubDiscard();
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public virtual void OnSubDiscard()
    {
    }
}
