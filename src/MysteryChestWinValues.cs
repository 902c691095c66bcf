/*
 * Holds one set of three star prizes to deal across the chests.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MysteryChestWinValues
{

    public int winVal1;
    public int winVal2;
    public int winVal3;
}
