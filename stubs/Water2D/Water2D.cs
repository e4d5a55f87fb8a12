// Stand-in for the Water2D asset-store component: the 2D water surface. Nothing is simulated or drawn
// headless; the game only turns it on and off (GsAttack's fast-forward toggle).
using UnityEngine;

public class Water2D : MonoBehaviour
{
}
