/*
 * Loads the next scene asynchronously with activation held back, and moves the progress bar one
 * percent per frame toward a target. Asynchronous progress stops at 0.9 while activation is held,
 * so the target is capped at 80 until IsCanLoad is set. The target is then 100, and at 100 the
 * scene is allowed to activate.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GsLoading : SceneBehaviour
{
	[SerializeField]
	private Slider progressBar;

	private bool canLoad;

	private AsyncOperation async;

	private uint _nowprocess;

	private void Start()
	{
		StartCoroutine(LoadScene());
	}

	private IEnumerator LoadScene()
	{
		async = SceneManager.LoadSceneAsync(Singleton<SceneManage>.Instance.m_NextSceneId.ToString());
		async.allowSceneActivation = false;
		yield return async;
	}

	protected override void Awake()
	{
		base.Awake();
		if (progressBar == null)
		{
			Debug.LogError("progress is null");
		}
	}

	private void Update()
	{
		if (async == null)
		{
			return;
		}
		uint target;
		// For example, progress 0.5 gives a target of 50, and anything from 0.9 upward gives 80.
		if (async.progress < 0.9f)
		{
			target = (uint)(async.progress * 100f);
		}
		else
		{
			target = 80u;
		}
		if (Singleton<GsGameData>.Instance.IsCanLoad)
		{
			target = 100u;
		}
		// The bar rises one step per frame, so a full bar takes at least 100 frames.
		if (_nowprocess < target)
		{
			_nowprocess++;
		}
		progressBar.value = _nowprocess / 100f;
		if (_nowprocess == 100)
		{
			async.allowSceneActivation = true;
		}
	}

	private void OnLoadNextScene()
	{
		canLoad = true;
	}

	public override void OnLoadingProgress(int progress)
	{
	}

	public override void OnDestroy()
	{
	}
}
