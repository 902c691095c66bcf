using UnityEngine;

/// <summary>
/// Animator helpers the HUD uses between screens.
/// </summary>
public static class AnimatorExtensions
{
    /// <summary>
    /// Sets every bool back to false and clears every pending trigger; floats and ints are kept.
    /// </summary>
    public static void ResetParameters(this Animator anim)
    {
        foreach (AnimatorControllerParameter parameter in anim.parameters)
        {
            if (parameter.type == AnimatorControllerParameterType.Bool)
            {
                anim.SetBool(parameter.name, false);
            }
            else if (parameter.type == AnimatorControllerParameterType.Trigger)
            {
                anim.ResetTrigger(parameter.name);
            }
        }
    }
}
