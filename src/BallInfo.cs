/*
 * Serializable per-ball record of index, name, grade, skill, starting and rising damage, mass,
 * bounce and starting upgrade coin.
 */
using UnityEngine;

[System.Serializable]
public class BallInfo
{
    public int index;
    public string name;
    public int grade;
    public string skill;

    public int beginDamage;
    public int riseDamage;

    public float mass;
    public float bounce;

    public int startUpgradeCoin;
}
