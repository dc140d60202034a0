using UnityEngine;
public static partial class Scenes
{
    public static void InGame() { Root("InGame").SetActive(true); }
    public static void Gacha() { Root("Gacha").SetActive(true); }
}
