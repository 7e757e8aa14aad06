/*
 * Multiplayer entry page. Opening it shows the page and starts sign-in if needed, and leaving
 * cancels sign-in. Update retries drawing the player's name every frame until a user profile
 * exists. SmartMatch shows a waiting dialog, subscribes to the finish event and starts matching.
 * The finish handler closes that dialog, unsubscribes, and shows an error dialog only when the
 * error text is non-empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerFlow1Controller : NavigationPage
{
    [SerializeField]
    [Header("Local player Details")]
    private Text myName;
    [SerializeField]
    private Image myAvatar;
    private float timeSinceLastDecline;
    private string challengerName;
    private string currentGamerTagName;

    private bool playerInfoDrawn;
    private RankingDetail[] topRankings;

    protected override void NavigateToSelf()
    {
        gameObject.SetActive(true);
        if (!NetworkInterface.instance.IsSignedIn) NetworkInterface.instance.SignIn();
    }

    public override void NavigateBack()
    {
        NetworkInterface.instance.CancelSignIn();
        gameObject.SetActive(false);
        base.NavigateBack();
    }

    private void Update()
    {
        timeSinceLastDecline += Time.deltaTime;
        if (!playerInfoDrawn)
        {
            // DrawPlayerInfo sets the name on every call but returns true only once the profile is
            // available, which ends the retries.
            playerInfoDrawn = DrawPlayerInfo();
        }
    }

    public void CreateGame()
    {
    }

    public void SmartMatch()
    {
        // Removing the handler before adding it keeps a single subscription when SmartMatch is
        // called again.
        NetworkInterface.instance.OnSmartMatchFinished -= OnSmartMatchFinished;
        NetworkInterface.instance.OnSmartMatchFinished += OnSmartMatchFinished;
        // The dialog's button navigates back out of this page.
        DialogPopup.Create(Language.Get("Wait", "CommonStrings"), Language.Get("JoiningLobbySessionWait", "SelectStageUI"), Language.Get("Ok", "CommonStrings"), true, (obj) => { NavigateBack(); });
        NetworkInterface.instance.SmartMatch();
    }

    private void OnSmartMatchFinished(string error)
    {
        GameObject.Destroy(DialogPopup.lastCreatedPopup.gameObject);
        NetworkInterface.instance.OnSmartMatchFinished -= OnSmartMatchFinished;

        if (string.IsNullOrEmpty(error))
        {
            return;
        }

        // The literal "Fail" maps to a localized message; any other error text is shown as given.
        DialogPopup.Create(Language.Get("Error", "CommonStrings"), (error == "Fail") ? Language.Get("SmartMatchFail", "SelectStageUI") : error, Language.Get("Ok", "CommonStrings"), true, null);
    }

    private bool DrawPlayerInfo()
    {
        myName.text = NetworkInterface.instance.DisplayName;

        if (!NetworkInterface.instance.HaveUserProfile)
        {
            return false;
        }
        return true;
    }

    public void OnClickAccept()
    {
        timeSinceLastDecline = -9999;
    }

    public void OnClickDecline()
    {
        timeSinceLastDecline = 0;
    }
}
