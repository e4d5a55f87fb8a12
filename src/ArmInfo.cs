/*
 * Shows the detail panel for one owned soldier and runs its three actions: dismissing it, feeding
 * it to restore mood, and upgrading it by merging it with a matching soldier. InitArm must run
 * after Awake has cached the widgets. It reads the owned record from propArmData and the level
 * config from soldierCfg_1, keyed as armid_level. Each action asks for confirmation, fills the
 * shared table and sends a request through GsGameNet. The upgrade reply comes through the
 * upgradearm message into OnAdvanced. OnCompleteDelete and OnCompleteEat are public handlers for
 * the other replies.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Assets.Scripts.Game.Framework;
using LitJson;
using System.Collections.Generic;


public class ArmInfo : GsUIForm {

	/// <summary>
	/// Indexed by config quality minus one, so quality 1 selects qualitys[0].
	/// </summary>
	public Sprite[] qualitys;
	/// <summary>
	/// Holds five sprites, one for each mood band chosen in setMood.
	/// </summary>
	public Sprite[] moods;
	private PropInfo propInfo;
	private SoldierInfo soldierInfo;
	/// <summary>
	/// Holds the next-level config, filled each time AdvancedPrice is called.
	/// </summary>
	private SoldierInfo soldInfo;
	
	private Image _icon;
	private Image _mood;
	private Image _quality;
	private Transform _level;
	private Text _name;
	private Text _desc;
	private Text _eatPrice;
	private Text _upPrice;
	/// <summary>
	/// Reused for every request. Each action clears it before adding its own keys.
	/// </summary>
	private Hashtable table;
	private Button btn_delete;
	private Button btn_up;
	private Button btn_eat;
	private Button btn_close;
	//判断现在要什么提升
	private int _currentID;

	public AudioSource Source;

	void Awake () {
		myParentPanel = this.transform;
		_icon = myParentPanel.Find("arminfo/icon").GetComponent<Image>();
		_quality = myParentPanel.Find ("arminfo/quality").GetComponent<Image>();
		_mood = myParentPanel.Find ("arminfo/mood/img").GetComponent<Image>();
		_level = myParentPanel.Find ("arminfo/level");
		_name = myParentPanel.Find ("arminfo/name").GetComponent<Text>();
		_desc = myParentPanel.Find ("arminfo/desc").GetComponent<Text>();
		_upPrice= myParentPanel.Find ("arminfo/up_price/price").GetComponent<Text>();
		_eatPrice = myParentPanel.Find ("arminfo/eat_price/price").GetComponent<Text>();
		btn_delete = myParentPanel.Find ("arminfo/btn_delete").GetComponent<Button>();
		btn_delete.onClick.AddListener(DnDelete);
		btn_eat = myParentPanel.Find ("arminfo/btn_eat").GetComponent<Button> ();
		btn_eat.onClick.AddListener (DoEat);
		btn_up = myParentPanel.Find ("arminfo/btn_up").GetComponent<Button> ();
		btn_up.onClick.AddListener (OnClickAdvanced);
		btn_close = myParentPanel.Find ("arminfo/btn_close").GetComponent<Button> ();
		EventTriggerListener.Get (btn_close.gameObject).onClick = OnClose;
		// Removed again in OnDestory, so a destroyed panel stops handling upgrade replies.
		Messenger.AddListener<JsonData>("upgradearm",OnAdvanced);
		// Stays false while this panel exists. OnDestory sets it back to true.
		Singleton<GsGameData>.Instance.IsClickArm=false;
	}
	
	void Start () {
		table = new Hashtable();
		// Guide step 8 is moved on to 9 when the panel opens, and the guide continues only at
		// steps 9 and 10.
		if (Singleton<GsGameData>.Instance.IsNoviceGuide == false) {
			if (Singleton<GsGameData>.Instance.IsGuide) {
			if (Singleton<GsGameData>.Instance.nStep == 8)
				{
					Singleton<GsGameData>.Instance.nStep=9;
				}
				if (Singleton<GsGameData>.Instance.nStep == 9 || Singleton<GsGameData>.Instance.nStep == 10) {
					Singleton<ToolCode>.Instance.StartGuide ();
				}
			}
		}
}
	
	/// <summary>
	/// The id is the key into propArmData. IsStar is the star number to animate, and 0 animates
	/// none.
	/// </summary>
	public void InitArm(int id,int IsStar=0)
	{
		_currentID=id;
		propInfo = Singleton<GsGameData>.Instance.propArmData[id];
		// Armid 3 at level 2 gives the key "3_2".
		soldierInfo = Singleton<GsGameData>.Instance.soldierCfg_1[propInfo.armid+"_"+propInfo.level];
		_icon.sprite = Singleton<GsResourceManager>.Instance.IconArms ["pic_" + propInfo.armid];
		_name.text = soldierInfo.name;
		_desc.text = soldierInfo.desc;
		setMood (propInfo.mood);
		_quality.sprite = qualitys [soldierInfo.quality - 1];
		setLevel (propInfo.level, IsStar);
		// Feeding refills mood up to 20. With moodprice 5 and mood 12, the price is 5 × 8 = 40.
		_eatPrice.text = (soldierInfo.moodprice * (20 - propInfo.mood)).ToString ();
		// Level 10 is the highest, so there is no next config to price and the text is left empty.
		if (propInfo.level + 1 <= 10)
		{
			_upPrice.text = Singleton<GsGameData>.Instance.soldierCfg_1 [propInfo.armid + "_" + (propInfo.level + 1)].price.ToString ();
		}
		else
		{
			_upPrice.text = string.Empty;
		}
	}
	/// <summary>
	/// Only switches stars 1 to level on and never switches any off. The star whose number equals
	/// IsStar also plays its animation.
	/// </summary>
	private void setLevel(int level,int IsStar)
	{
		for(int i=0;i<level;i++)
		{
			GameObject obj=_level.Find("star_"+(i+1)+"/star").gameObject;
			if(obj!=null)
			{
				obj.SetActive(true);
				if(IsStar==i+1)
				{
					obj.GetComponent<Animation>().Play();;
				}
			}
		}
	}
	/// <summary>
	/// Mood 0–1 selects moods[0], 2–5 selects [1], 6–10 selects [2], 11–15 selects [3], and
	/// anything higher selects [4]. For example, mood 7 shows moods[2].
	/// </summary>
	private void setMood(int mood)
	{
		if(mood<=1)
		{
			_mood.sprite=moods[0];
		}
		else if(mood<=5)
		{
			_mood.sprite=moods[1];
		}
		else if(mood<=10)
		{
			_mood.sprite=moods[2];
		}
		else if(mood<=15)
		{
			_mood.sprite=moods[3];
		}
		else
		{
			_mood.sprite=moods[4];
		}
	}
	private void DnDelete()
	{
		Singleton<UIManager>.Instance.ShowMessageBox("解雇后["+_name.text+"]将消失,是否解雇?", delegate(GameObject go) {
			// The soldier is dropped from local data and from both formations (as the server drops
			// it) before the server is asked, so the local lists no longer hold it while the reply
			// is pending.
			Singleton<GsGameData>.Instance.propArmData.Remove(propInfo.id);
			Singleton<GsGameData>.Instance.attackTerms.RemoveAll(t => t.code == propInfo.id);
			Singleton<GsGameData>.Instance.defendTerms.RemoveAll(t => t.code == propInfo.id);
			table.Clear();
			table.Add("id", propInfo.id.ToString());
			Singleton<GsGameNet>.Instance.GetGameData("dismiss", table);
		});

	}
	public void OnCompleteDelete()
	{
		Singleton<UIManager>.Instance.ShowMessage("解雇成功", 0);
		// Closes this panel before refreshing the boat UI.
		OnClose (gameObject);
		Singleton<GsCreateBoat>.Instance.ReFlushUI ();
	}
	private void DoEat()
	{
		// 20 is full mood, so feeding would cost nothing.
		if(propInfo.mood==20)
		{
			Singleton<UIManager>.Instance.ShowMessage("它现在挺开心的，不用吃饭",0);
			return;
		}
		int money= soldierInfo.moodprice * (20 - propInfo.mood);
		Singleton<UIManager>.Instance.ShowMessageBox("恢复开心值需要消耗"+money+"金币,是否加满心情?", delegate(GameObject go) {
			// Gold is checked only when the player confirms. The actual deduction comes from the
			// server value in OnCompleteEat.
			if(Singleton<GsGameData>.Instance.player.gold>=money)
			{
				table.Clear();
				table.Add("ids", propInfo.id.ToString());
				Singleton<GsGameNet>.Instance.GetGameData("eat", table);
				Singleton<SoundManage>.Instance.playAudio(Source,"eat",(int)SoundType.audio,false);
			}
			else
			{
				Singleton<UIManager>.Instance.ShowMessage("金币不够无法加满船员心情",0);
			}
		});

	}
	public void OnCompleteEat(JsonData json)
	{
		Singleton<UIManager>.Instance.ShowMessage("吃饭成功，它很开心", 0);
		// Mood is set locally to full, so the eat price recomputed below comes out as 0.
		propInfo.mood = 20;
		Singleton<GsGameData>.Instance.player.gold =(int)json["gold"];
		setMood (propInfo.mood);
		Singleton<GsCreateBoat>.Instance.setGold ();
		_eatPrice.text = (soldierInfo.moodprice * (20 - propInfo.mood)).ToString ();
		Messenger.Broadcast("selectItem");
	}
	//进阶
	public void OnClickAdvanced()
	{
		// Level 10 is the cap. This check also stops AdvancedPrice from looking up a level-11 key.
		if(propInfo.level+1>10)
		{
			Singleton<UIManager>.Instance.ShowMessage("小兵等级已经达到上限！",0);
			return;
		}
		Singleton<UIManager>.Instance.ShowMessageBox("进阶需要消耗"+AdvancedPrice()+"金币与一个同类型同等级小兵，是否选择进阶？", delegate(GameObject go) {
			// The upgrade needs a second owned soldier with the same armid and level, and the
			// server consumes it.
			if(IsAdvanced())
			{
				// The comparison is strict, so gold exactly equal to the price is refused.
				if(AdvancedPrice()<Singleton<GsGameData>.Instance.player.gold)
				{
					table.Clear();
					table.Add ("id",_currentID.ToString());
					// The request is tagged with guide id 9 while the guide is unfinished and
					// below step 10.
					if(!Singleton<GsGameData>.Instance.IsNoviceGuide && Singleton<GsGameData>.Instance.nStep<10)
					{
						table.Add("guideid",9.ToString());
					}
					Singleton<GsGameNet>.Instance.GetGameData("upgradearm",table);
					// At guide step 9 the step is also reported. The waiting screen shown here is
					// closed by EndWaiting in OnAdvanced.
					if(Singleton<GsGameData>.Instance.nStep == 9)
					{
						Hashtable tableUpdate = new Hashtable();
						tableUpdate.Clear();
						tableUpdate.Add("id",Singleton<GsGameData>.Instance.nStep.ToString());
						Singleton<GsGameNet>.Instance.GetGameData("updateguide",tableUpdate);
						Singleton<UIManager>.Instance.StartWaiting();
					}
					Singleton<SoundManage>.Instance.playAudio(Source,"ArmLevel",(int)SoundType.audio,false);
				}
				else
					Singleton<UIManager>.Instance.ShowMessage("金币不够！",0);
			}
			else
				Singleton<UIManager>.Instance.ShowMessage("兵营里没有同类型同等级的小兵！",0);
		});

	}
	//进阶的话需要的钱
	private int AdvancedPrice()
	{
		soldInfo = Singleton<GsGameData>.Instance.soldierCfg_1 [propInfo.armid+"_"+(propInfo.level+1)];
		return soldInfo.price;
	}
	//进阶的方法
	private void OnAdvanced(JsonData json)
	{
		Singleton<UIManager>.Instance.EndWaiting ();
		Singleton<GsGameData>.Instance.player.gold = (int)json["gold"];
		if(Singleton<GsGameData>.Instance.propArmData.ContainsKey((int)json["delid"]))
		{
			Singleton<GsGameData>.Instance.propArmData.Remove((int)json["delid"]);
			
		}
		if(Singleton<GsGameData>.Instance.propArmData.ContainsKey((int)json["id"]))
		{
			Singleton<GsGameData>.Instance.propArmData[(int)json["id"]].level++;

		}
		for(int i=0;i<Singleton<GsGameData>.Instance.attackTerms.Count;i++)
		{
			if(Singleton<GsGameData>.Instance.attackTerms[i].code==(int)json["delid"])
			{
				Singleton<GsGameData>.Instance.attackTerms.Remove(Singleton<GsGameData>.Instance.attackTerms[i]);
			}
		}
		for(int i=0;i<Singleton<GsGameData>.Instance.defendTerms.Count;i++)
		{
			if(Singleton<GsGameData>.Instance.defendTerms[i].code==(int)json["delid"])
			{
				Singleton<GsGameData>.Instance.defendTerms.Remove(Singleton<GsGameData>.Instance.defendTerms[i]);
			}
		}
		int did=0;
		// Object names are split on '_', and the third part is compared with delid. If no name
		// matches, did stays 0.
		foreach(GameObject go in Singleton<GsCreateBoat>.Instance.buildObjList.Values)
		{
			string [] arry=go.name.Split('_');
			if((int)json["delid"]==int.Parse(arry[2]))
			{
				did=(int)json["delid"];
			}
		}
		if(Singleton<GsCreateBoat>.Instance.buildObjList.ContainsKey(did))
		{
			Singleton<GsCreateBoat>.Instance.buildObjList.Remove(did);
		}
		Singleton<GsCreateBoat>.Instance.FlushBoat((int)json["delid"]);
		Singleton<GsCreateBoat>.Instance.setGold();
		Singleton<GsCreateBoat>.Instance.ReFlushUI ();
		Singleton<UIManager>.Instance.ShowMessage("进阶成功！",0);
		// Passing the new level as IsStar animates the star that was just gained.
		InitArm (_currentID,Singleton<GsGameData>.Instance.propArmData [(int)json ["id"]].level) ;
	}
	//是否能进阶成功
	private bool IsAdvanced()
	{
		// Returns at the first other soldier that matches, so duplicates beyond one make no
		// difference.
		foreach(PropInfo info in Singleton<GsGameData>.Instance.propArmData.Values){
			
			if(propInfo.id!=info.id&&info.armid==propInfo.armid&&info.level==propInfo.level)
			{
				
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Restores IsClickArm and unhooks the listeners registered in Awake.
	/// </summary>
	public override void OnDestory(){
		Singleton<GsGameData>.Instance.IsClickArm=true;
		table.Clear();
		btn_up.onClick.RemoveListener (OnClickAdvanced);
		btn_eat.onClick.RemoveListener(DoEat);
		Messenger.RemoveListener<JsonData>("upgradearm",OnAdvanced);
        qualitys = null;
        moods = null;
	}
}
