/*
 * Shows stamina as a row of animated icons with a "+N" overflow counter, and runs a rewarded-video
 * button that has a cooldown timer. Awake hashes the animator parameter name before Start wires
 * the buttons. Update polls PlayerData every frame and redraws the icons only when stamina differs
 * from the value last drawn. A finished ad triggers a server call, and its result is applied once
 * the player confirms the popup.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cached stamina display
/// </summary>
public class CachedStaminaView : MonoBehaviour
{
    [SerializeField]
    Text txt;

    [SerializeField]
    string animatorBoolKeyName = "on";

    [SerializeField]
    Animator[] staminaGraphics;

    [SerializeField]
    Button plusButton;
    
    [SerializeField]
    Button viewAdButton;
    
    [SerializeField]
    GameObject adCoolingDownObj;
    
    [SerializeField]
    Text adCoolingDownText;

    /// <summary>
    /// Hashed once in Awake, so each SetBool in Update uses the integer ID rather than the string.
    /// </summary>
    int _animatorBoolKeyID = 0;

    /// <summary>
    /// Stamina value last drawn; -1 forces a redraw on the first frame that has data, and again
    /// after PlayerData goes away.
    /// </summary>
    int _lastseen = -1;

    void Awake()
    {
        _animatorBoolKeyID = Animator.StringToHash(animatorBoolKeyName);
    }

    void Start()
    {
        if (plusButton != null)
        {
            plusButton.onClick.AddListener(OnPlusBtnTap);
        }
        // Clearing the code-added listeners first leaves exactly one ad handler on the button.
        viewAdButton.onClick.RemoveAllListeners();
        viewAdButton.onClick.AddListener(() => {
            UnityAdManager.ShowRewardedAd(
                onAdCompleted: ()=>{
                    GameSparksManager.WatchVideoAd(
                        OnSuccess: (sEffects, dEffects, msgs)=>{
                            DialogPopup.Create(
                                Language.Get("Advertisement", LocalizationSheet.MenuUnity),
                                Language.Get("AdvertisementResult", LocalizationSheet.MenuUnity),
                                Language.Get("Ok", LocalizationSheet.CommonStrings),
                                autoDismiss:true,
                                btn1callback:(popup) => {
                                    int staminaToAdd = sEffects[0];
                                    // sEffects[0] is treated as the new stamina total, and adding
                                    // the difference sets stamina to it: with stamina 2 and
                                    // sEffects[0] = 5 this calls AddStamina(3). It runs only when
                                    // the popup's button is pressed.
                                    PlayerData.Instance.AddStamina(staminaToAdd - PlayerData.Instance.Stamina);
                                }
                            );
                            
                        }, 
                        OnFailed: null
                    );
                },
                onAdFailed: null
            );
        });
    }

    void OnPlusBtnTap()
    {
        PremiumToStaminaPopup.Create(null, true);
        if (FindObjectOfType<UISound>() != null)
        {
            FindObjectOfType<UISound>().PlaySound(UISFX.ScreenChange);
        }
        else
        {
            Debug.LogError("UISound not found.\n");
        }
    }

    void Update()
    {
        if (PlayerData.Instance == null)
        {
            if (txt.text != string.Empty)
            {
                txt.text = string.Empty;
            }
            _lastseen = -1;
        }
        else
        {
            PlayerData.Instance.UpdateStamina();
            int s = PlayerData.Instance.Stamina;
            if (s != _lastseen)
            {
                // update the text if exceeding the amount of stamina we have graphics for
                if (s > staminaGraphics.Length)
                {
                    // Icons cover the first staminaGraphics.Length points and the rest is shown as
                    // text, so 7 stamina with 5 icons shows "+2".
                    txt.text = "+" + (s - staminaGraphics.Length).ToString();
                }
                else
                {
                    txt.text = string.Empty;
                }

                // update graphics with boolean anim
                for (int i = 0; i < staminaGraphics.Length; i++)
                {
                    // Icon i is on while i < s, so with s = 3 icons 0 to 2 are lit and the others
                    // turned off.
                    staminaGraphics[i].SetBool(_animatorBoolKeyID, i < s);
                }
                _lastseen = s;
            }
        }
        
        // Runs whether or not PlayerData exists, so the cooldown display keeps updating.
        UpdateAdCoolingDownStatus();
    }
    
    void UpdateAdCoolingDownStatus()
    {
        double watchTimeLeft;
        if(UnityAdManager.IsAdsPlayingCooolingDown(out watchTimeLeft)){
            adCoolingDownObj.SetActive(true);
            // The arithmetic treats watchTimeLeft as minutes: 1.5 becomes 90 seconds and is shown
            // as 01:30.
            int s = Mathf.RoundToInt((float)watchTimeLeft * 60);
            adCoolingDownText.text = string.Format("{0:00}:{1:00}", s / 60, s % 60);
        }
        else{
            adCoolingDownObj.SetActive(false);
        }
    }
}
