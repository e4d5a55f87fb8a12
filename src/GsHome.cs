/*
 * Asks the server for "meizilist" on start and again after a recharge callback, and shows the
 * waiting indicator until the matching message arrives. The data is then handed to Homeland, and
 * the guide check runs shortly afterwards.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GsHome : SceneBehaviour
{
	public Homeland goHomeLand;

	public Canvas UICanvas;

	private Hashtable table;

	private void Awake()
	{
		table = new Hashtable();
		Messenger.AddListener("meizilist", OnLoadHome);
	}

	private void Start()
	{
		table.Clear();
		Singleton<GsGameNet>.Instance.GetGameData("meizilist", table);
		Singleton<UIManager>.Instance.StartWaiting();
	}

	/// <summary>
	/// Repeats Start's request so the list reflects the recharge; the message text is not read.
	/// </summary>
	public void comleteRecharge(string message)
	{
		table.Clear();
		Singleton<GsGameNet>.Instance.GetGameData("meizilist", table);
		Singleton<UIManager>.Instance.StartWaiting();
	}

	public override void OnDestroy()
	{
		Messenger.RemoveListener("meizilist", OnLoadHome);
		Singleton<GsGameData>.Instance.IsGuide = true;
		table.Clear();
	}

	private void OnLoadHome()
	{
		Singleton<UIManager>.Instance.EndWaiting();
		Singleton<Homeland>.Instance.OnLoadmeizilist();
		// Guide runs 0.1 s later, after OnLoadmeizilist has returned; Invoke finds the method by
		// name, so renaming Guide would stop it.
		Invoke("Guide", 0.1f);
	}

	private void Guide()
	{
		// Only guide step 26 belongs to this scene.
		if (!Singleton<GsGameData>.Instance.IsNoviceGuide && Singleton<GsGameData>.Instance.nStep == 26)
		{
			Singleton<ToolCode>.Instance.StartGuide();
		}
	}
}
