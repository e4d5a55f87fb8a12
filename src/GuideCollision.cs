using UnityEngine;

/// <summary>
/// Marks a barrack placed on the boat while the novice guide runs (CreatBoat.DoCreate tags it
/// "Guide").
/// </summary>
public class GuideCollision : MonoBehaviour
{
}
