/*
 * Serializable lists describe what a section spawns: enemies, coral and decorations, each entry
 * holding a type, a local offset and a side. Each holder's CreateObjects walks its list and looks
 * up a prefab in the shared ObjectPrefabHolder settings asset. It instantiates the prefab at the
 * holder transform's world position plus the entry's offset, with z forced to 0, and parents it to
 * that transform. Enemy and coral instances are then passed their setter through EnemyPoint.Init
 * or oldCoralController.Init to finish set-up. EnemySetter keeps its placement and side in line
 * with its type and can cycle through the enemy types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AestheticSetter
{
    public AestheticType type;
    public Vector2 localPos = Vector3.zero;
    public Direction side = Direction.Left;
}

[Serializable]
public class AestheticHolder
{
    public List<AestheticSetter> AestheticObjects = new List<AestheticSetter>();

    /// <summary>
    /// Each entry takes the Aesthetic prefab of its number (Seaweed_02 takes Aesthetic_02) and sits at
    /// the holder's position plus localPos, with z 0.
    /// </summary>
    public void CreateObjects(Transform holderObject)
    {
        for (int i = 0; i < AestheticObjects.Count; i++) {
            ObjectPrefabHolder settings = ObjectPrefabHolder.Settings;
            // The index is the type's integer value, so only values 0 to 2 map to a prefab; any
            // other value throws IndexOutOfRangeException. An empty prefab slot is logged and the
            // entry skipped.
            GameObject prefab = new[] { settings.Aesthetic_01, settings.Aesthetic_02, settings.Aesthetic_03 }[(int)AestheticObjects[i].type];
            if (prefab != null) {
                Vector3 position = holderObject.position + (Vector3)AestheticObjects[i].localPos;
                // Drops the holder's z so every instance sits on the z = 0 plane.
                position.z = 0;
                // SetParent keeps the world position just computed.
                GameObject.Instantiate(prefab, position, Quaternion.identity).transform.SetParent(holderObject);
            } else {
                Debug.LogError("[Aesthetic Holder] Calculation error, no prefab available!");
            }
        }
    }
}

[Serializable]
public class CoralSetter
{
    public Vector2 localPos = Vector3.zero;
    public CoralType type = CoralType.None;
    // only relevenat if posiitoned from side (local pos wont mean anythign)
    public Direction side = Direction.Left;
}

[Serializable]
public class CoralHolder
{
    public List<CoralSetter> coralObjects = new List<CoralSetter>();

    /// <summary>
    /// Entries of type None are skipped without a log. Every other entry uses the single
    /// CoralPrefab, and the instance's Init picks the coloured coral.
    /// </summary>
    public void CreateObjects(Transform holderObject, float positionScale)
    {
        for (int i = 0; i < coralObjects.Count; i++) {
            if (coralObjects[i].type != CoralType.None) {
                if (coralObjects[i] != null) {
                    GameObject prefab = ObjectPrefabHolder.Settings.CoralPrefab;
                    if (prefab != null) {
                        CreateCoralPrefab(prefab, coralObjects[i], holderObject, positionScale);
                    } else {
                        Debug.LogError("[Enemy Holder] Calculation error, no prefab available!");
                    }
                } else {
                    Debug.LogError("[Enemy Holder] Enemies list has a null en=emy in it!");
                }
            }
        }
    }

    /// <summary>
    /// Places the instance at the parent position (or the origin when parent is null) plus
    /// localPos, with z zeroed unless zeroZ is false.
    /// </summary>
    private void CreateCoralPrefab(GameObject prefab, CoralSetter info, Transform parent, float scale, bool zeroZ = true)
    {
        Vector3 parentPos = (parent != null) ? parent.position : Vector3.zero;
        Vector3 position = parentPos + (Vector3)info.localPos;
        if (zeroZ) {
            position.z = 0;
        }

        GameObject eOb = GameObject.Instantiate(prefab, position, Quaternion.identity);
        eOb.transform.SetParent(parent);
        oldCoralController enemyPoint = eOb.GetComponent<oldCoralController>();
        if (enemyPoint != null) {
            enemyPoint.Init(info); // let enemy point deal with any resizing
        } else {
            Debug.LogError("[Enemy Holder] Could not Initialise this enemy, it has no interface!");
        }
    }
}

[Serializable]
public class EnemySetter
{
    public EnemyType type;
    /// <summary>
    /// Set by SetType: Side for crabs and jellyfish, Middle for the eel drop.
    /// </summary>
    public enemyPlacement placementType;
    public Vector2 localPos = Vector3.zero;
    [Range(0, 1)]
    public float horizontalPos = 0.5f;
    public Direction side = Direction.Left;

    /// <summary>
    /// Keeps placement and side matched to the type: side-placed enemies get Left when their side
    /// is None, and the eel drop always gets side None. An undefined type is logged but still
    /// stored.
    /// </summary>
    public void SetType(EnemyType newType)
    {
        type = newType;
        switch (newType) {
        case EnemyType.Enemy_Crab:
        case EnemyType.Enemy_JellyFish:
            placementType = enemyPlacement.Side;
            if (side == Direction.None) {
                side = Direction.Left;
            }
            break;

        case EnemyType.Enemy_Eel_Drop:
            placementType = enemyPlacement.Middle;
            side = Direction.None;
            break;
        default:
                Debug.LogError("No enemy type defined!?");
                break;
        }

    }

    /// <summary>
    /// Right steps Crab to Eel_Drop to JellyFish to Crab; any other direction steps the reverse
    /// way. An unrecognised current type becomes Crab.
    /// </summary>
    public void SetType_Next(Direction dir)
    {
        EnemyType newType = EnemyType.Enemy_Crab;

        switch (type) {
        case EnemyType.Enemy_Crab:
            newType = dir == Direction.Right ? EnemyType.Enemy_Eel_Drop : EnemyType.Enemy_JellyFish;
            break;

        case EnemyType.Enemy_JellyFish:
            newType = dir == Direction.Right ? EnemyType.Enemy_Crab : EnemyType.Enemy_Eel_Drop;
            break;

        case EnemyType.Enemy_Eel_Drop:
            newType = dir == Direction.Right ? EnemyType.Enemy_JellyFish : EnemyType.Enemy_Crab;
            break;
        }

        SetType(newType);
    }
}

[Serializable]
public class EnemyHolder
{
    public List<EnemySetter> EnemyObjects = new List<EnemySetter>();

    /// <summary>
    /// Null entries and entries with no prefab are logged and skipped, so one bad entry does not
    /// stop the rest.
    /// </summary>
    public void CreateObjects(Transform holderObject,  float positionScale )
    {
        for (int i = 0; i < EnemyObjects.Count; i++) {
            if (EnemyObjects[i] != null) {
                GameObject prefab = GrabEnemyPrefab(EnemyObjects[i]);
                if (prefab != null) {
                    CreateEnemyWithPrefab(prefab, EnemyObjects[i], holderObject, positionScale);
                } else {
                    Debug.LogError("[Enemy Holder] Calculation error, no prefab available!");
                }
            } else {
                Debug.LogError("[Enemy Holder] Enemies list has a null en=emy in it!");
            }
        } 
    }

    /// <summary>
    /// Returns null for a null setter or an unknown type, and also when the settings asset leaves
    /// that prefab slot empty.
    /// </summary>
    public GameObject GrabEnemyPrefab(EnemySetter enemy)
    {
        if (enemy == null) {
            return null;
        }

        GameObject returnEnemy = null;

        switch (enemy.type) {
        case EnemyType.Enemy_Crab:
            returnEnemy = ObjectPrefabHolder.Settings.Crab;
            break;
        case EnemyType.Enemy_JellyFish:
            returnEnemy = ObjectPrefabHolder.Settings.JellyFish;
            break;
        case EnemyType.Enemy_Eel_Drop:
            returnEnemy = ObjectPrefabHolder.Settings.Eel_Drop;
            break;
        default:
            Debug.LogError("[Enemy Holder] This enemy type is not fdefined!");
            break;
        }

        return returnEnemy;
    }

    void CreateEnemyWithPrefab(GameObject prefab, EnemySetter info, Transform parent, float scale, bool zeroZ = true)
    {
        Vector3 parentPos = parent != null ? parent.position : Vector3.zero;
        Vector3 position = parentPos + (Vector3)info.localPos;
        if ( zeroZ ) {
            position.z = 0;
        }

        GameObject eOb = GameObject.Instantiate(prefab, position, Quaternion.identity);
        // The default SetParent keeps world position, so localPos acts as a world-space offset
        // from the holder.
        eOb.transform.SetParent(parent);

        EnemyPoint enemyPoint = eOb.GetComponent<EnemyPoint>();
        if (enemyPoint != null) {
            enemyPoint.Init(info); // let enemy point deal with any resizing
        } else {
            Debug.LogError("[Enemy Holder] Could not Initialise this enemy, it has no interface!");
        }
    }

}
