using UnityEngine;
using System.Collections;

/// <summary>
/// A box at a map position; clicking it asks the server for the gift held there.
/// </summary>
public class CampBoxScripts : MonoBehaviour {
    private int posx;
    private int posy;

    public void Init(int x,int y)
    {
        posx = x;
        posy = y;
    }

    public void OnClickGetGift()
    {
		// Coordinates go to the server as strings, as GetGameData sends every value, and the waiting
		// screen stays up until a reply ends it.
		Hashtable table = new Hashtable ();
		table.Clear();
		table.Add("x", posx.ToString());
		table.Add("y", posy.ToString());
		Singleton<GsGameNet>.Instance.GetGameData("getholdmapgift", table);
        Singleton<UIManager>.Instance.StartWaiting();
    }
}
