using UnityEngine;

/// <summary>
/// Base of the scripts that drive a scene (GsCommon, GsLoading, GsHome, GsMainPage).
/// </summary>
public class SceneBehaviour : MonoBehaviour
{
    protected virtual void Awake()
    {
    }

    /// <summary>
    /// Loading progress of the next scene, 0 to 100.
    /// </summary>
    public virtual void OnLoadingProgress(int progress)
    {
    }

    public virtual void OnDestroy()
    {
    }
}
