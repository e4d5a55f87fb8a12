/*
 * Switches to the logo scene as soon as this scene starts.
 */
using UnityEngine;

public class GsCommon : SceneBehaviour
{
    void Start()
    {
        Singleton<SceneManage>.Instance.ChangeScene(SceneManage.SceneId.GsLogo, true, false);
    }
}
