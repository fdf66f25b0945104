/**
 * @file   TermsOfServiceWindow.cs
 *
 * @brief  利用規約説明ウィンドウ
 */


using UnityEngine;


namespace UI
{
    /// <summary>
    /// Terms window with accept and decline buttons; Accepted records whether the last showing
    /// ended with OK. It shows and hides without animation.
    /// </summary>
    public class TermsOfServiceWindow : EngineBehaviour
    {
        public ButtonBase BackButton;

        public bool Accepted { get; private set; } = false;

        public bool IsShowing => gameObject.activeSelf;

        private void Awake()
        {
            RegisterButtons(gameObject);
        }

        // Start is called before the first frame update
        private void Start()
        {
            gameObject.SetActive(false);
        }

        // Update is called once per frame
        private void Update()
        {
            if (AppClient.IsBackButton())
            {
                // Expects the current scene to be a TitleScene. The device back key is ignored
                // while its web view is shown.
                var ts = Engine.SceneBase as TitleScene;
                if (!ts.IsWebViewVisible)
                {
                    ButtonClicked(BackButton);
                }
            }
        }

        public void ShowWindow()
        {
            // Reset on every showing, so an earlier acceptance does not carry over.
            Accepted = false;
            EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0050_Open);
            gameObject.SetActive(true);
        }

        public void HideWindow()
        {
            EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0060_Close);

            gameObject.SetActive(false);
        }

        public override bool ButtonClicked(ButtonBase buttonPressed)
        {
            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Common_Window_No:
                    {
                        EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0030_Cancel);
                        HideWindow();
                        break;
                    }

                case EButtonID.Common_Window_Ok:
                    {
                        // Set before HideWindow, so Accepted already holds by the time IsShowing
                        // turns false.
                        Accepted = true;

                        EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0010_OK);
                        HideWindow();
                        break;
                    }


                case EButtonID.Title_TermsOfService:
                    {
                        var ts = Engine.SceneBase as TitleScene;
                        EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0010_OK);
                        // Opens the document through the title scene while this window stays
                        // shown. The coroutine runs on this component, so deactivating the window
                        // stops it.
                        StartCoroutine(ts.ShowTerms());
                    }
                    break;

                case EButtonID.Title_PrivacyPolicy:
                    {
                        var ts = Engine.SceneBase as TitleScene;
                        EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0010_OK);
                        StartCoroutine(ts.ShowPrivacy());
                    }
                    break;
            }

            // Returns false for every button.
            return false;
        }
    }
}
