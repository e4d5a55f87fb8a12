/*
 * Lets the player lay out a boat formation in the scene and save it back to the server. A stored
 * attack or defence formation, or a boat's stored layout, is loaded as arm prefabs under Boat, and
 * UpLoadTerms later turns Boat's children back into TermInfo records. Each child's name holds
 * armid_level_code, and that name is the only link from a scene object back to its data when
 * saving, resetting or removing pieces. buildObjList and the isUsed flags in propArmData follow
 * the player-owned units. upTermList keeps what was sent until OnComleteUpLoad copies it into the
 * shared game data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Game.Framework;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class GsCreateBoat : Singleton<GsCreateBoat>
{
	public InputField InPutFile;

	public Transform BottomCanvas;

	public Transform Boat;

	/// <summary>
	/// Keyed by unit code and filled only for type-1 terms, so fixed pieces such as armid 10000 or
	/// 10100 never enter it and ResetBoat leaves them alone.
	/// </summary>
	public Dictionary<int, GameObject> buildObjList;

	/// <summary>
	/// Set outside this class; while true, UpLoadTerms refuses to save.
	/// </summary>
	public bool isBoxInWater;

	/// <summary>
	/// Reused by LoadBoatInfo and UpLoadTerms; after a save request it must stay unchanged until
	/// OnComleteUpLoad copies it, or the wrong layout would be stored locally.
	/// </summary>
	private List<TermInfo> upTermList;

	private GameObject obj;

	/// <summary>
	/// 1 for attack and 2 for defend, as chosen in LoadFormatByType; it starts at 0, so the first
	/// load never hits the already-loaded check.
	/// </summary>
	private int currentType;

	public Button btn_attack;

	public Button btn_deffend;

	public Button btn_change;

	public Image _headimg;

	public Text _name;

	public Text _title;

	public Text _gold;

	public Text _diamond;

	public Transform RechargePanel;

	public Transform scrollPanel;

	public Button btn_RechargeClose;

	public Button btn_AkeyToEat;

	/// <summary>
	/// One parameter table shared by every request here; each request clears it first.
	/// </summary>
	private Hashtable table;

	private AudioSource cameraSource;

	private AudioSource eatSource;

	/// <summary>
	/// The collections must exist before Start, because Start calls OnClickAttack, which fills
	/// them; each listener added here is removed with the same delegate in OnDestroy.
	/// </summary>
	private void Awake()
	{
		buildObjList = new Dictionary<int, GameObject>();
		upTermList = new List<TermInfo>();
		table = new Hashtable();
		btn_attack.onClick.AddListener(OnClickAttack);
		btn_deffend.onClick.AddListener(OnClickDeffend);
		Messenger.AddListener("glodNum", setGold);
		Messenger.AddListener("diamondNum", setDiamond);
		Messenger.AddListener("flagChange", setFlag);
		cameraSource = GameObject.Find("Main Camera").GetComponent<AudioSource>();
		eatSource = GameObject.Find("UICanvas").GetComponent<AudioSource>();
	}

	private void Start()
	{
		Singleton<SoundManage>.Instance.playAudio(cameraSource, "Seagull", (int)SoundType.music, isLoop: true);
		_name.text = Singleton<GsGameData>.Instance.player.nickname;
		_title.text = Config.Instance.getTitleByIntegral(Singleton<GsGameData>.Instance.player.integral);
		_gold.text = Singleton<GsGameData>.Instance.player.gold.ToString();
		_diamond.text = Singleton<GsGameData>.Instance.player.diamond.ToString();
		// Attack is the default view, so currentType becomes 1 before the first save.
		OnClickAttack();
		setGold();
		setDiamond();
		setFlag();
		// The guide only resumes when the novice guide is off, IsGuide is set and nStep is one of
		// the listed steps.
		if (!Singleton<GsGameData>.Instance.IsNoviceGuide && Singleton<GsGameData>.Instance.IsGuide && (Singleton<GsGameData>.Instance.nStep == 7 || Singleton<GsGameData>.Instance.nStep == 8 || Singleton<GsGameData>.Instance.nStep == 11 || Singleton<GsGameData>.Instance.nStep == 12 || Singleton<GsGameData>.Instance.nStep == 13 || Singleton<GsGameData>.Instance.nStep == 14 || Singleton<GsGameData>.Instance.nStep == 15 || Singleton<GsGameData>.Instance.nStep == 23 || Singleton<GsGameData>.Instance.nStep == 24))
		{
			Singleton<ToolCode>.Instance.StartGuide();
		}
	}

	/// <summary>
	/// The "img" child is hidden on the selected tab and shown on the other tab, so the inactive
	/// tab is the marked one.
	/// </summary>
	private void OnClickAttack()
	{
		LoadFormatByType(1);
		btn_attack.transform.Find("img").gameObject.SetActive(value: false);
		btn_deffend.transform.Find("img").gameObject.SetActive(value: true);
	}

	private void OnClickDeffend()
	{
		LoadFormatByType(2);
		btn_deffend.transform.Find("img").gameObject.SetActive(value: false);
		btn_attack.transform.Find("img").gameObject.SetActive(value: true);
	}

	public void LoadFormatByType(int type)
	{
		Debug.Log("加载阵型");
		// Choosing the type already shown only shows a message and keeps any unsaved edits on the
		// boat.
		if (currentType == type)
		{
			Singleton<UIManager>.Instance.ShowMessage("已经加载当前阵型");
			return;
		}
		currentType = type;
		// ResetBoat clears the isUsed flags of tracked units, then ReloadBoat destroys every child
		// of Boat, fixed pieces included, before the new terms are added.
		ResetBoat();
		ReloadBoat();
		if (type == 1)
		{
			LoadFormatTerms(Singleton<GsGameData>.Instance.attackTerms);
		}
		else
		{
			LoadFormatTerms(Singleton<GsGameData>.Instance.defendTerms);
		}
	}

	public void LoadFormatTerms(List<TermInfo> list)
	{
		// This matters when LoadFormatTerms is called directly, so that the previous units release
		// their isUsed flags.
		if (buildObjList.Count > 0)
		{
			ResetBoat();
		}
		foreach (TermInfo item in list)
		{
			// The prefab path is built from armid, for example armid 10100 gives
			// "Prefabs/arms/Arm_10100".
			obj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/arms/Arm_" + item.armid)) as GameObject;
			// Scripts on the instance and its children are switched off, so the arm sits as a
			// still model in this editor and does not run its own behaviour.
			MonoBehaviour[] components = obj.GetComponents<MonoBehaviour>();
			foreach (MonoBehaviour monoBehaviour in components)
			{
				monoBehaviour.enabled = false;
			}
			components = obj.GetComponentsInChildren<MonoBehaviour>();
			foreach (MonoBehaviour monoBehaviour2 in components)
			{
				monoBehaviour2.enabled = false;
			}
			// For example, armid 3, level 2 and code 57 give "3_2_57"; UpLoadTerms, FlushBoat,
			// ResetBoat and setFlag all rely on this pattern.
			obj.name = item.armid + "_" + item.level + "_" + item.code;
			obj.transform.SetParent(Boat, worldPositionStays: false);
			obj.transform.localPosition = new Vector3((float)item.x, (float)item.y, 0f);
			// Type-1 terms are player units: their body gets the saved rotation and horizontal
			// scale, they gain drag and rotate handlers, and they are marked as used;
			// Dictionary.Add throws if the same code appears twice.
			if (item.type == 1)
			{
				obj.transform.Find("body").localEulerAngles = new Vector3(0f, 0f, (float)item.rotation);
				obj.transform.Find("body").localScale = new Vector3((float)item.scale, 1f, 1f);
				obj.AddComponent<clickAugel>();
				obj.AddComponent<clickMove>();
				buildObjList.Add(item.code, obj);
				Singleton<GsGameData>.Instance.propArmData[item.code].isUsed = 1;
			}
			// This piece can only be moved, not rotated.
			if (item.armid == 10000)
			{
				obj.AddComponent<clickMove>();
			}
			// The flag piece is tinted by the player's faceType and shows the icon for the
			// player's face.
			if (item.armid == 10100)
			{
				if (Singleton<GsGameData>.Instance.player.faceType == 1)
				{
					obj.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(255f, 255f, 255f);
				}
				else
				{
					obj.transform.Find("flag").GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f);
				}
				obj.transform.Find("flag/icon").GetComponent<SpriteRenderer>().sprite = Singleton<GsResourceManager>.Instance.IconFlags[Singleton<GsGameData>.Instance.player.face];
			}
		}
		// Other UI listening for "FlushUI" refreshes once the whole list is placed.
		ReFlushUI();
	}

	/// <summary>
	/// boatCfg[id].data is parsed as a JSON array, and each element is converted to a TermInfo
	/// before the boat is rebuilt from that list.
	/// </summary>
	public void LoadBoatInfo(int id)
	{
		ResetBoat();
		ReloadBoat();
		upTermList.Clear();
		JsonData jsonData = JsonMapper.ToObject(Singleton<GsGameData>.Instance.boatCfg[id].data);
		for (int i = 0; i < jsonData.Count; i++)
		{
			TermInfo item = JsonMapper.ToObject<TermInfo>(jsonData[i].ToJson());
			upTermList.Add(item);
		}
		LoadFormatTerms(upTermList);
	}

	/// <summary>
	/// Rebuilds the term list from Boat's children in their current order and positions, sends it
	/// as "saveformation" and shows the waiting indicator; OnComleteUpLoad finishes the save.
	/// </summary>
	public void UpLoadTerms(int boatId)
	{
		if (isBoxInWater)
		{
			Singleton<UIManager>.Instance.ShowMessage("宝箱不能放置水中");
			return;
		}
		upTermList.Clear();
		for (int i = 0; i < Boat.childCount; i++)
		{
			Transform child = Boat.GetChild(i);
			string[] array = child.name.Split('_');
			TermInfo termInfo = new TermInfo();
			termInfo.armid = int.Parse(array[0]);
			termInfo.level = int.Parse(array[1]);
			termInfo.x = child.localPosition.x;
			termInfo.y = child.localPosition.y;
			// A code of 0 marks a fixed piece, so it is saved as type 2 with rotation 0 and scale
			// 1; any other code saves the body's rotation and x scale.
			if (int.Parse(array[2]) != 0)
			{
				termInfo.type = 1;
				termInfo.rotation = child.Find("body").localEulerAngles.z;
				termInfo.scale = child.Find("body").localScale.x;
				termInfo.code = int.Parse(array[2]);
			}
			else
			{
				termInfo.type = 2;
				termInfo.code = 0;
				termInfo.rotation = 0.0;
				termInfo.scale = 1.0;
			}
			upTermList.Add(termInfo);
		}
		string value = JsonMapper.ToJson(upTermList);
		table.Clear();
		table.Add("type", currentType.ToString());
		table.Add("data", value);
		// A boatId of 0 means the player's current attack or defence boat, chosen by currentType.
		if (boatId == 0)
		{
			if (currentType == 1)
			{
				table.Add("boatid", Singleton<GsGameData>.Instance.nAttackBoadId.ToString());
			}
			else
			{
				table.Add("boatid", Singleton<GsGameData>.Instance.nDefenseBoadId.ToString());
			}
		}
		else
		{
			table.Add("boatid", boatId.ToString());
		}
		Singleton<GsGameNet>.Instance.GetGameData("saveformation", table);
		Singleton<UIManager>.Instance.StartWaiting();
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so the children keep their indices while the
	/// loop runs. Passing code 0 matches every fixed piece.
	/// </summary>
	public void FlushBoat(int code)
	{
		Transform child;
		for (int i = 0; i < Boat.childCount; i++)
		{
			child = Boat.GetChild(i);
			string[] array = child.name.Split('_');
			if (int.Parse(array[2]) == code)
			{
				UnityEngine.Object.Destroy(Boat.GetChild(i).gameObject);
			}
		}
	}

	/// <summary>
	/// Runs once the save reply arrives; the matching shared list is cleared first, then refilled
	/// with the same TermInfo objects that were sent.
	/// </summary>
	public void OnComleteUpLoad()
	{
		Singleton<UIManager>.Instance.EndWaiting();
		if (currentType == 1)
		{
			Singleton<GsGameData>.Instance.attackTerms.Clear();
			for (int i = 0; i < upTermList.Count; i++)
			{
				Singleton<GsGameData>.Instance.attackTerms.Add(upTermList[i]);
			}
		}
		else
		{
			Singleton<GsGameData>.Instance.defendTerms.Clear();
			for (int j = 0; j < upTermList.Count; j++)
			{
				Singleton<GsGameData>.Instance.defendTerms.Add(upTermList[j]);
			}
		}
		Singleton<UIManager>.Instance.ShowMessage("保存成功");
	}

	/// <summary>
	/// The code is read back from each object's name to clear its isUsed flag before the object is
	/// destroyed.
	/// </summary>
	public void ResetBoat()
	{
		foreach (GameObject value in buildObjList.Values)
		{
			string[] array = value.name.Split('_');
			Singleton<GsGameData>.Instance.propArmData[int.Parse(array[2])].isUsed = 0;
			UnityEngine.Object.Destroy(value);
		}
		buildObjList.Clear();
	}

	/// <summary>
	/// Objects are destroyed only at the end of the frame, so Boat still reports them as children
	/// until then.
	/// </summary>
	public void ReloadBoat()
	{
		for (int i = 0; i < Boat.childCount; i++)
		{
			UnityEngine.Object.Destroy(Boat.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Returns true when every tracked unit has mood 20, the maximum; an empty boat would also give
	/// true, but quickEat rejects that case first.
	/// </summary>
	private bool IsMood()
	{
		foreach (int key in buildObjList.Keys)
		{
			if (Singleton<GsGameData>.Instance.propArmData[key].mood != 20)
			{
				return false;
			}
		}
		return true;
	}

	public void quickEat()
	{
		if (buildObjList.Count == 0)
		{
			Singleton<UIManager>.Instance.ShowMessage("船上没有小兵!");
			return;
		}
		if (IsMood())
		{
			Singleton<UIManager>.Instance.ShowMessage("它们现在很开心，不用吃饭");
			return;
		}
		// The price is moodprice × (20 − mood) for each unit; for example, moodprice 5 and mood 14
		// cost 30, and two such units cost 60. ids ends up like "12,15," with a trailing comma.
		int totalPrice = 0;
		string ids = string.Empty;
		foreach (int key in buildObjList.Keys)
		{
			PropInfo propInfo = Singleton<GsGameData>.Instance.propArmData[key];
			SoldierInfo soldierInfo = Singleton<GsGameData>.Instance.soldierCfg_1[propInfo.armid + "_" + propInfo.level];
			totalPrice += soldierInfo.moodprice * (20 - propInfo.mood);
			ids = ids + key + ",";
		}
		// Gold is checked on the client; only then does the confirm box appear, and the request is
		// sent from its callback.
		if (Singleton<GsGameData>.Instance.player.gold >= totalPrice)
		{
			Singleton<UIManager>.Instance.ShowMessageBox("加满全船小兵的开心值需要消耗" + totalPrice + "金币,是否喂饱它们?", delegate
			{
				table.Clear();
				table.Add("ids", ids);
				Singleton<GsGameNet>.Instance.GetGameData("eat", table);
				// At guide step 23 the guide progress is also reported to the server.
				if (!Singleton<GsGameData>.Instance.IsNoviceGuide && Singleton<GsGameData>.Instance.nStep == 23)
				{
					Hashtable hashtable = new Hashtable();
					hashtable.Clear();
					hashtable.Add("id", Singleton<GsGameData>.Instance.nStep.ToString());
					Singleton<GsGameNet>.Instance.GetGameData("updateguide", hashtable);
					Singleton<UIManager>.Instance.StartWaiting();
				}
				Singleton<SoundManage>.Instance.playAudio(eatSource, "eat", (int)SoundType.audio, false);
			});
		}
		else
		{
			Singleton<UIManager>.Instance.ShowMessage("金币不够无法加满船员心情");
		}
	}

	/// <summary>
	/// Sets mood to 20 for the units in buildObjList now and takes gold from the server's "gold"
	/// field instead of subtracting locally.
	/// </summary>
	public void OnCompleteEat(JsonData json)
	{
		Singleton<UIManager>.Instance.ShowMessage("全船小兵心情愉悦");
		foreach (int key in buildObjList.Keys)
		{
			PropInfo propInfo = Singleton<GsGameData>.Instance.propArmData[key];
			propInfo.mood = 20;
		}
		Singleton<GsGameData>.Instance.player.gold = (int)json["gold"];
		setGold();
	}

	public void setGold()
	{
		_gold.text = Singleton<GsGameData>.Instance.player.gold.ToString();
	}

	public void setDiamond()
	{
		_diamond.text = Singleton<GsGameData>.Instance.player.diamond.ToString();
	}

	/// <summary>
	/// Updates both the header icon and the boat's flag; it looks up the flag child by the exact
	/// name "10100_1_0", meaning armid 10100, level 1, code 0.
	/// </summary>
	private void setFlag()
	{
		_headimg.sprite = Singleton<GsResourceManager>.Instance.IconFlags[Singleton<GsGameData>.Instance.player.face];
		_headimg.SetNativeSize();
		Transform flagArm = Boat.Find("10100_1_0");
		flagArm.Find("flag/icon").GetComponent<SpriteRenderer>().sprite = Singleton<GsResourceManager>.Instance.IconFlags[Singleton<GsGameData>.Instance.player.face];
	}

	public void ReFlushUI()
	{
		Messenger.Broadcast("FlushUI");
	}

	/// <summary>
	/// OnDiscard runs before the listeners are removed; leaving this scene sets IsGuide back to
	/// true.
	/// </summary>
	private void OnDestroy()
	{
		OnDiscard();
		Resources.UnloadUnusedAssets();
		btn_attack.onClick.RemoveListener(OnClickAttack);
		btn_deffend.onClick.RemoveListener(OnClickDeffend);
		Messenger.RemoveListener("glodNum", setGold);
		Messenger.RemoveListener("diamondNum", setDiamond);
		Messenger.RemoveListener("flagChange", setFlag);
		Singleton<GsGameData>.Instance.IsGuide = true;
	}

	/// <summary>
	/// Empties the shared collections without destroying any scene objects.
	/// </summary>
	public override void OnSubDiscard()
	{
		buildObjList.Clear();
		upTermList.Clear();
		table.Clear();
	}
}
