/*
 * A scrolling section built from data set in the editor. On Awake it sizes its Border to the
 * chosen height, then has the enemy, coral and decoration holders spawn their objects under child
 * transforms named "Enemie", "Coral" and "Aesthetic", created when missing. NextPosition reports
 * where the next section should start, based on the border's world height. Nothing is sized or
 * spawned when no border is assigned.
 */
using UnityEngine;
using System;

public class OldSectionController : scrollableSection {
    
    public Border MyBorder;

    [Range(1, 20)]
    public int height = 1;

    [HeaderSeperatedAttribute("Enemies")]
    [ReadOnly]
    public EnemyHolder enemyHolder = new EnemyHolder();
    public DrawMode enemyDrawMode = DrawMode.DisplayAndControls;

    [InspectorButton("AddEnemyToList", ButtonWidth = 300)]
    public bool AddEnemy = true;

    [HeaderSeperatedAttribute("Coral")]
    [ReadOnly]
    public CoralHolder coralHolder = new CoralHolder();
    public DrawMode coralDrawMode = DrawMode.DisplayAndControls;

    [HeaderSeperatedAttribute("Aesthetic")]
    [ReadOnly]
    public AestheticHolder aestheticHolder = new AestheticHolder();
    public DrawMode aestheticDrawMode = DrawMode.DisplayAndControls;

    [InspectorButton("AddAestheticToList", ButtonWidth = 300)]
    public bool AddAesthetic = true;

    // get a scale value for placements
    public float PositionScale
    {
        // Texture-derived width scale from the border, passed to the enemy and coral holders;
        // returns 1 with a log when no border is set.
        get {
            if(MyBorder != null)
            {
                return MyBorder.ScaleMultiplier;
            }
            else
            {
                Debug.Log("Scale is not accurate until border object has been set!");
                return 1;
            }
        }
    }

    public void AddEnemyToList()
    {
    }

    Transform EnemieHolderTransform
    {
        get {
            // Find searches only direct children, so an existing holder is reused instead of
            // duplicated. A new holder is parented without keeping world position, so it sits at
            // the section's origin.
            Transform holder = transform.Find("Enemie");
            if( holder == null) {
                holder = new GameObject("Enemie").transform;
	            holder.SetParent(transform, false);
            }
            return holder;
        }
    }

    Transform CoralHolderTransform
    {
        get {
            Transform holder = transform.Find("Coral");
            if (holder == null) {
                holder = new GameObject("Coral").transform;
                holder.SetParent(transform, false);
            }

            return holder;
        }
    }

    public void AddAestheticToList()
    {
    }

    Transform AestheticHolderTransform
    {
        get {
            Transform holder = transform.Find("Aesthetic");
            if (holder == null) {
                holder = new GameObject("Aesthetic").transform;
                holder.SetParent(transform, false);
            }

            return holder;
        }
    }

    public override Vector3 NextPosition()
    {
        if (MyBorder == null) {
            Debug.LogError("[Section Controller] Cant provide next position accurately without a boprder object");
            Vector3 curP = transform.position;
            return curP;
        } else {
            Vector3 curP = transform.position;
            // The next section starts directly above this one: a section at y 10 with a world
            // height of 4.5 gives y 14.5.
            curP.y += MyBorder.CurrentHeight_Size;
            return curP;
        }
    }


    void Awake()
    {
        if (MyBorder != null) {
            // SetHeight also rebuilds the border's material copy, position and colliders.
            MyBorder.SetHeight(height);

            if (enemyHolder != null) {
                enemyHolder.CreateObjects(EnemieHolderTransform, PositionScale);
            }

            if (coralHolder != null) {
                coralHolder.CreateObjects(CoralHolderTransform, PositionScale);
            }

            if (aestheticHolder != null) {
                aestheticHolder.CreateObjects(AestheticHolderTransform);
            }
        }
    }

    public enum DrawMode {
        None,
        DisplayOnly,
        DisplayAndControls,
    }
}
