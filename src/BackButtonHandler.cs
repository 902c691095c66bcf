/*
 * Maps the Escape key to a back action chosen by State, which starts at MainMenu in Start and has
 * no other assignment here, so other code must change it for any other branch to run. Each frame
 * Update switches on State. From the main menu Escape quits, and each other listed state calls a
 * handler that closes its panel or store, or replays after game over. Any state without its own
 * case cancels the current offer, but only if it is one of a fixed set of offer types. Instance is
 * a static reference that Awake sets.
 */
using UnityEngine;

public class BackButtonHandler : MonoBehaviour
{
    /// <summary>
    /// Awake assigns this with no duplicate check, so the last handler to wake is the one other
    /// code reaches.
    /// </summary>
    public static BackButtonHandler Instance;
    public GameState State;

    public bool FromGameOver;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        State = GameState.MainMenu;
    }

    /// <summary>
    /// Returns true only when the offer panel exists, holds an offer, and that offer's type is one
    /// of the eleven listed; with no panel, no offer or any other type, Escape does nothing in the
    /// default state.
    /// </summary>
    bool GameOverOfferShown()
    {
        if (OfferPanels.inst == null)
        {
            return false;
        }

        if (!OfferPanels.inst.hasOffer)
        {
            return false;
        }

        if (OfferPanels.inst.currentOffer.offertype == OfferPanelTypes.EarnClams ||
            OfferPanels.inst.currentOffer.offertype == OfferPanelTypes.FreeGift ||
            OfferPanels.inst.currentOffer.offertype == OfferPanelTypes.FreeGiftFirst ||
            OfferPanels.inst.currentOffer.offertype == OfferPanelTypes.AskNotifications ||
            OfferPanels.inst.currentOffer.offertype == OfferPanelTypes.SpinWheel ||
            OfferPanels.inst.currentOffer.offertype == OfferPanelTypes.SpinWheelReminder ||
            OfferPanels.inst.currentOffer.offertype == OfferPanelTypes.RateUs ||
            OfferPanels.inst.currentOffer.offertype == OfferPanelTypes.DoubleClams ||
            OfferPanels.inst.currentOffer.offertype == OfferPanelTypes.AdForSpecialOverride ||
            OfferPanels.inst.currentOffer.offertype == OfferPanelTypes.UpsellRobberBuy ||
             OfferPanels.inst.currentOffer.offertype == OfferPanelTypes.UpsellWorldBuy)
        {
            return true;
        }

        return false;
    }

    // Update is called once per frame
    void Update()
    {
        // GetKeyDown is true only on the frame the key goes down, so holding Escape fires each
        // action once.
        switch (State)
        {
            case GameState.MainMenu:
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    // Application.Quit has no effect when running in the editor.
                    Application.Quit();
                }
                break;

            case GameState.GameOver:

                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    BackButtonGameOverClick();
                }

                break;

            case GameState.Language:

                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    BackButtonLanguagesClick();
                }
                break;

            case GameState.Titles:

                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    BackButtonTitlesClick();
                }
                break;

            case GameState.Settings:
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    BackButtonSettingsClick();
                }
                break;

            case GameState.CharacterDialog:

                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    BackButtonStoreClick();
                }
                break;

            default:

                // The default branch covers every state that has no case of its own, including
                // gameplay.
                if (GameOverOfferShown())
                {
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        OfferPanels.inst.currentOffer.CancelOffer();
                    }
                }

                break;
        }
    }

    void BackButtonGameOverClick()
    {
        // At game over, Escape replays only when no offer is up; while an offer shows, this branch
        // neither replays nor cancels the offer.
        if (!OfferPanels.inst.hasOffer)
        {
            HUD_Manager.Instance.BUTTON_Replay(false);
        }
    }

    void BackButtonStoreClick()
    {
        CharacterStore.CurrentStore.BUTTON_CloseStore();
    }

    void BackButtonSettingsClick()
    {
        // Back from settings calls the same handler as the options button, not a separate close
        // call.
        HUD_Manager.Instance.BUTTON_Options();
    }

    void BackButtonTitlesClick()
    {
        Panel_Credits.inst.Show(false);
    }

    void BackButtonLanguagesClick()
    {
        Panel_Languages.inst.Show(false);
    }
}
