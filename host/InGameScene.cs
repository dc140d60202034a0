using UnityEngine;

public static partial class Scenes
{
    /// <summary>Scene 2: the deck and upgrade panel with the shop, then the stages.</summary>
    public static void InGame() { Root("InGame").SetActive(true); }
}
