/*
 * Pausing freezes Time.timeScale and shows the pause panel; resuming plays a Countdown animation
 * first, and only ANIMEVENT_UnPause restores time scale, notifies the HUD and hides the panel.
 */
using UnityEngine;

public class UIPauseScreen : MonoBehaviour
{
    public GameObject root;
    public GameObject heading;
    public GameObject buttonResume;
    public Animator anim;
    public static UIPauseScreen inst = null;

    private void Awake()
    {
        inst = this;
    }

    // true when showing/resuming
    public void Show(bool state)
    {
        if (state)
        {
            buttonResume.SetActive(true);
            heading.SetActive(true);
            root.SetActive(true);
            Time.timeScale = 0;
        }
        else
        {
            // Root stays active here so the countdown can play; it is hidden later in
            // ANIMEVENT_UnPause.
            anim.Play("Countdown", -1, 0);
            buttonResume.SetActive(false);
            heading.SetActive(false);
        }
    }

    public void ANIMEVENT_UnPause()
    {
        Time.timeScale = 1;
        HUD_Manager.Instance.BUTTON_Pause();
        root.SetActive(false);
    }
}
