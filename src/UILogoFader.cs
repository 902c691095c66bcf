/*
 * Plays a fade animation used for restarting play, with two public callbacks named as animation
 * events doing the work in stages: first resetting sections and starting the level restart and
 * clear coroutines, then resetting the HUD, deleting extra objects and making the character.
 */
using UnityEngine;

public class UILogoFader : MonoBehaviour
{
    public Animator animController;
    /// <summary>
    /// Hashed once per instance so Play takes the integer state id.
    /// </summary>
    protected int state_FadeUpDown = Animator.StringToHash("FadeUpDown");
    public static UILogoFader inst = null;

    void Awake()
    {
        inst = this;
    }


    public void ShowFader()
    {
        animController.Play(state_FadeUpDown, -1, 0);
    }

    public void ANIMEVENT_TransitionToRestartGameBegin()
    {
        Sections_StageManager.inst.ResetSections();
        StartCoroutine(LevelManager.Instance.RestartPlay());
        StartCoroutine(LevelManager.Instance.ClearLevel());
    }

    public void ANIMEVENT_TransitionToRestartGameTransition()
    {
        ScoreDisplayBarWrapper.SetHudState(ScoreDisplayState.Gameplay, ScoreDisplayState.TotalGame);
        LevelManager.Instance.DeleteExtraObjects();
        LevelManager.Instance.MakeCharacter();
    }
}
