using UnityEngine;

public static partial class Scenes
{
    /// <summary>Scene 3: the gacha.</summary>
    public static void Gacha() { Root("Gacha").SetActive(true); }
}
