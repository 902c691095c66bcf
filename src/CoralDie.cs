/*
 * On death, shatters the first SpriteShatter found on this object or its children, if there is
 * one.
 */
using UnityEngine;

public class CoralDie : SpecialDie
{
    public override void DieDerived()
    {
        SpriteShatter mySprite = GetComponentInChildren<SpriteShatter>();
        if (mySprite != null)
        {
            mySprite.Explode();
        }
    }
}
