/*
 * Serializable level: number, points needed, running points total, reward weight.
 */
using System;
using UnityEngine;

[Serializable]
public class Level
{
  public int levelNumber;
  public int pointsRequired;
  [HideInInspector]
  public int accumulatedPoints;
  public float rewardWeight = 0.5f;
}
