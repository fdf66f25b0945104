/*
 * Drives one social-platform button that shows a sign-in icon or an achievements icon, depending
 * on the platform's state. The button starts at zero scale. Update shows and enables it once
 * IsReady is set and the platform is not busy, and while busy it shows the first sprite and is
 * disabled. A click while signed out starts sign-in and sets a pending flag. Update then opens the
 * achievements UI once the platform is idle and signed in.
 */
using UnityEngine;
using UnityEngine.UI;


public class SocialButton : MonoBehaviour
{
    private Button btn = null;
    private Sprite[] spr = null;
    private bool showAchievement = false;

    private Color cLight = Color.white;
    private Color cDark = new Color(1.0f, 1.0f, 1.0f, 0.5f);

    public bool IsReady { get; set; } = false;

    /// <summary>
    /// Enabled state and tint go together: a disabled button is drawn at half alpha.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return btn.enabled;
        }
        set
        {
            btn.enabled = value;
            btn.GetComponent<Image>().color = value ? cLight : cDark;
        }
    }
    // Use this for initialization
    private void Awake()
    {
        transform.localScale = Vector3.zero;
    }

    // Start is called before the first frame update
    private void Start()
    {
        btn = GetComponent<Button>();

        // Clears runtime listeners before adding this one, so only one click handler added from
        // code is attached.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            onClicked();
        });


        if(SocialPlatform.IsEnable)
        {
            // spr stays null when the platform is disabled; Update reads it only inside an
            // IsEnable check. Index 0 is the signed-out icon and index 1 the signed-in icon. On
            // Game Center both slots hold the same sprite.
            spr = new Sprite[2];

            if(SocialPlatform.IsGooglePlay)
            {
                spr[0] = ResourceManager.LoadResource<Sprite>("games_controller");
                spr[1] = ResourceManager.LoadResource<Sprite>("games_achievements");
            }
            else if(SocialPlatform.IsGameCenter)
            {
                spr[0] = ResourceManager.LoadResource<Sprite>("gamecenter");
                spr[1] = ResourceManager.LoadResource<Sprite>("gamecenter");
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // IsReady is set from outside this class. Until then the button stays at the zero scale
        // from Awake and does nothing.
        if (!IsReady)
        {
            return;
        }

        if (SocialPlatform.IsEnable)
        {
            if (SocialPlatform.IsBusy)
            {
                GetComponent<Image>().sprite = spr[0];
                IsActive = false;
            }
            else
            {
                if (SocialPlatform.IsSignedIn)
                {
                    if (GetComponent<Image>().sprite != spr[1])
                    {
                        GetComponent<Image>().sprite = spr[1];
                    }
                }
                else
                {
                    // The sprite doubles as the last seen sign-in state. If it still shows the
                    // signed-in icon while the platform reports signed out and the object is
                    // active, the change counts as a sign-out and auto sign-in is turned off.
                    if (GetComponent<Image>().sprite != spr[0])
                    {
                        // サインアウト扱い
                        if (gameObject.activeSelf && GetComponent<Image>().sprite == spr[1])
                        {
                            SocialPlatform.IsAutoSignIn = false;
                        }

                        GetComponent<Image>().sprite = spr[0];
                    }
                }

                if (IsActive == false)
                {
                    IsActive = true;
                }

                // The first idle frame reveals the button that Awake hid.
                if (transform.localScale == Vector3.zero)
                {
                    transform.localScale = Vector3.one;
                }

                if (showAchievement)
                {
                    // Handles the pending request from onClicked. The flag is cleared whether or
                    // not sign-in succeeded, so a failed sign-in does not open the UI later.
                    showAchievement = false;
                    if(SocialPlatform.IsSignedIn)
                    {
                        SocialPlatform.Achievement.ShowUI();
                    }
                }
            }
        }
    }

    private void onClicked()
    {
        if (SocialPlatform.IsEnable)
        {
            if (SocialPlatform.IsBusy == false)
            {
                if (SocialPlatform.IsSignedIn)
                {
                    SocialPlatform.Achievement.ShowUI();
                }
                else
                {
                    SocialPlatform.SignIn();
                    // Remembers to open achievements after sign-in. The button stays disabled
                    // until Update sees the platform idle again.
                    showAchievement = true;
                    IsActive = false;
                }
            }
        }
    }
}
