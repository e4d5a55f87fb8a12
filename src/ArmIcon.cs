/*
 * Fills one soldier tile. Awake must run first to cache the image, the level container and the
 * name text; Init then sets the sprite and the name for the given armid and level.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmIcon : MonoBehaviour {
	private Transform myParent;
	private Image _icon;
	private Transform _level;
	private Text _name;
	void Awake () {
		myParent = this.transform;
		_icon = myParent.Find("img/icon").GetComponent<Image>();
		_level = myParent.Find ("level");
		_name = myParent.Find ("name").GetComponent<Text> ();
	}
	
	void Start () {
	}
	public void Init(int armid, int level)
	{
		_icon.sprite = Singleton<GsResourceManager>.Instance.IconArms ["pic_" + armid];
		_name.text = Singleton<GsGameData>.Instance.soldierCfg_1 [armid + "_" + level].name;
		setLevel (level);
	}
	public void setLevel(int level)
	{
		// The loops reach star_1 to star_10 by name. For level 3, the images of stars 1–3 are
		// hidden and those of stars 4–10 are shown.
		for(int i=0;i<level;i++)
		{
			_level.Find("star_"+(i+1)+"/img").gameObject.SetActive(false);
		}
		for(int i=level;i<10;i++)
		{
			_level.Find("star_"+(i+1)+"/img").gameObject.SetActive(true);
		}
	}
}
