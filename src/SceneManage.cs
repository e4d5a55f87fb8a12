using UnityEngine.SceneManagement;

/// <summary>
/// 场景管理器
/// </summary>
public class SceneManage : Singleton<SceneManage>
{
    public enum SceneId
    {
        GsLogo,
        GsLogin,
        GsCreatePlayer,
        GsMain,
        GsWorldMap,
        GsAttack,
        GsCreateBoat,
        GsHome,
        GsLoading
    }

    /// <summary>
    /// The scene GsLoading loads and shows once the data it waits for has come.
    /// </summary>
    public SceneId m_NextSceneId;

    /// <summary>
    /// With isLoading the change goes through the GsLoading scene, which shows the next scene once
    /// GsGameData.IsCanLoad; otherwise the scene changes now.
    /// </summary>
    public void ChangeScene(SceneId sceneId, bool isImmediately, bool isLoading)
    {
        m_NextSceneId = sceneId;
        if (isLoading)
        {
            SceneManager.LoadScene(SceneId.GsLoading.ToString());
        }
        else
        {
            SceneManager.LoadScene(sceneId.ToString());
        }
    }
}
