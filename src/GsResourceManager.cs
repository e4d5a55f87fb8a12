/*
 * Loads each sprite of four Resources icon folders in Awake into four dictionaries keyed by sprite
 * name, read through the singleton Instance.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 图标资源: flag, boat, soldier and girl icons by name, loaded from their Resources folders.
/// </summary>
public class GsResourceManager : Singleton<GsResourceManager>
{
    public Dictionary<string, Sprite> IconFlags;
    public Dictionary<string, Sprite> IconBoats;
    public Dictionary<string, Sprite> IconArms;
    public Dictionary<string, Sprite> IconGirl;

    void Awake()
    {
        IconFlags = LoadIcons("Icon/Flag");
        IconBoats = LoadIcons("Icon/Boat");
        IconArms = LoadIcons("Icon/Arm");
        IconGirl = LoadIcons("Icon/Girl");
    }

    /// <summary>
    /// A later sprite whose name is already present overwrites the earlier one, so each name maps
    /// to one sprite.
    /// </summary>
    private Dictionary<string, Sprite> LoadIcons(string folder)
    {
        Dictionary<string, Sprite> icons = new Dictionary<string, Sprite>();
        foreach (Sprite sprite in Resources.LoadAll<Sprite>(folder))
        {
            icons[sprite.name] = sprite;
        }
        return icons;
    }
}
