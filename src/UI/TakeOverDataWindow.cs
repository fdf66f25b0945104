/**
 * @file   TakeOverDataWindow.cs
 *
 * @brief  データ引き継ぎ用のウィンドウ
 */


using System.Collections;

using TMPro;

using UnityEngine;
using UnityEngine.UI;


namespace UI
{
    /// <summary>
    /// Data transfer window with four panels: method select, ID and password input, error, and a
    /// final name display. ShowWindow resets it to method select. The button handlers and
    /// takeOverData move between panels and set backBtn to the button that the device back key
    /// presses in the current panel.
    /// </summary>
    public class TakeOverDataWindow : EngineBehaviour
    {
        public Animator Anim;

        public GameObject InputRoot;

        public TMP_InputField UserID;

        public TMP_InputField Password;

        public GameObject TypeSelectRoot;

        public GameObject NameInputRoot;

        public TMP_InputField NameInput;

        public GameObject ErrorRoot;

        public GameObject SingleButtonRoot;

        public GameObject DoubleButtonRoot;

        public TextMeshProUGUI PasswordBtnText;

        public TextMeshProUGUI DescText;

        public TextMeshProUGUI TwitterBtnText;

        public TextMeshProUGUI TransferSuccessText;

        public TextMeshProUGUI CommonWarningText;

        public Animator TwitterBtnAnim;

        public ButtonBase BackButtonID;

        public ButtonBase BackButtonTakeOver;

        public ButtonBase BackButtonError;

        public bool IsTransferred { get; private set; } = false;

        /// <summary>
        /// Back button for the current panel. Null turns off the device back key, as after a
        /// successful transfer.
        /// </summary>
        private ButtonBase backBtn;
        /// <summary>
        /// True only while the error panel comes from a failed ID check; OK then returns to the
        /// input panel.
        /// </summary>
        private bool isError = false;

        // Use this for initialization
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
                if (backBtn != null)
                {
                    // Expects the current scene to be a TitleScene. The key is ignored while that
                    // scene's web view is shown.
                    var ts = Engine.SceneBase as TitleScene;
                    if (!ts.IsWebViewVisible)
                    {
                        ButtonClicked(backBtn);
                    }
                }
            }
        }

        public void ShowWindow()
        {
            UserID.text = string.Empty;
            Password.text = string.Empty;
            // Clears all inputs so a reopened window shows nothing from the last attempt.
            NameInput.text = string.Empty;

            PasswordBtnText.text = ResourceManager.TextDatabase.GetBuiltInText("TitleButtonTransitionPassword");
            DescText.text = ResourceManager.TextDatabase.GetBuiltInText("TitleWindowTransitionAnnounce");
            TwitterBtnText.text = ResourceManager.TextDatabase.GetBuiltInText("TitleButtonTransitionLinkTwitter");

            TransferSuccessText.text = ResourceManager.TextDatabase.GetBuiltInText("TitleWindowTransitionSuccess");
            CommonWarningText.text = ResourceManager.TextDatabase.GetBuiltInText("TitleWindowTransitionError");

            // reset
            TwitterBtnAnim.Play("blue");

            // The name field only displays the transferred player's name; it cannot be edited.
            NameInput.readOnly = true;

            TypeSelectRoot.SetActive(true);
            backBtn = BackButtonTakeOver;

            InputRoot.SetActive(false);
            NameInputRoot.SetActive(false);
            ErrorRoot.SetActive(false);

            SingleButtonRoot.SetActive(true);
            DoubleButtonRoot.SetActive(false);

            gameObject.SetActive(true);

            isError = false;

            Anim.Play("IN");
            EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0050_Open);
        }

        public void HideWindow()
        {
            Anim.Play("OUT");
            EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0060_Close);

            StartCoroutine(Hide());
        }

        private IEnumerator Hide()
        {
            // update via animator
            yield return null;
            yield return new WaitUntil(() => (Anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f));

            gameObject.SetActive(false);
        }

        public override bool ButtonClicked(ButtonBase buttonPressed)
        {
            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Common_Window_Yes:
                    {
                        EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0010_OK);
                        StartCoroutine(takeOverData());
                        break;
                    }

                case EButtonID.Common_Window_No:
                    {
                        EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0030_Cancel);
                        HideWindow();
                        break;
                    }

                case EButtonID.Common_Window_Ok:
                    {
                        EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0010_OK);
                        // On the error panel, OK returns to input only after a failed ID check. On
                        // the name panel, OK closes the finished transfer.
                        if (ErrorRoot.activeSelf)
                        {
                            if (isError)
                            {
                                ErrorRoot.SetActive(false);
                                InputRoot.SetActive(true);
                                backBtn = BackButtonID;
                            }
                        }
                        else if (NameInputRoot.activeSelf)
                        {
                            //処理完了
                            HideWindow();
                        }
                        break;
                    }

                case EButtonID.Common_Back:
                    {
                        EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0030_Cancel);
                        HideWindow();
                        break;
                    }

                case EButtonID.DataTrans_Password:
                    {
                        EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0010_OK);
                        TypeSelectRoot.SetActive(false);
                        InputRoot.SetActive(true);

                        backBtn = BackButtonID;

                        break;
                    }

                case EButtonID.DataTrans_Facebook:
                    {
                        break;
                    }

                case EButtonID.DataTrans_Twitter:
                    {
                        EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0010_OK);
                        // Transfer through Twitter is handled by the title scene's own flow.
                        StartCoroutine(twitterTransfer());

                        break;
                    }
            }

            return false;
        }

        private IEnumerator takeOverData()
        {
            isError = false;

            // The ID must parse as a long and fill the field exactly. With characterLimit 10,
            // "0123456789" passes as 123456789, "12345" fails on length and "12345abcde" fails to
            // parse. The password is sent as typed, with no check here.
            if (long.TryParse(UserID.text, out long public_id) == false ||
                UserID.text.Length != UserID.characterLimit)
            {
                public_id = 0L;

                InputRoot.SetActive(false);
                isError = true;
                CommonWarningText.text = ResourceManager.TextDatabase.GetBuiltInText("TitleWindowTransitionError");
                ErrorRoot.SetActive(true);
                backBtn = BackButtonError;

                yield break;
            }

            var transfer_code = Password.text;

            // Confirm must report OK before execute is called with the same ID and code. A non-OK
            // status from either call ends the coroutine with the panels unchanged.
            var webApi = WebApiManager.StartApiTransferConfirm(public_id, transfer_code);
            yield return new WaitUntil(() => webApi.IsDone);

            if (webApi.StatusCode != WebApiStatus.OK)
            {
                yield break;
            }

            webApi = WebApiManager.StartApiTransferExecute(public_id, transfer_code);
            yield return new WaitUntil(() => webApi.IsDone);

            if (webApi.StatusCode != WebApiStatus.OK)
            {
                yield break;
            }

            //処理正常完了
            yield return tryAuth((ok) => { IsTransferred = ok; });

            // IsTransferred takes the authorization result, and the name panel below is shown
            // whatever that result is.
            isError = false;

            ErrorRoot.SetActive(false);
            InputRoot.SetActive(false);
            NameInputRoot.SetActive(true);
            // Device back is off on the name panel, so only OK closes it.
            backBtn = null;

            // The name comes from the player data built in tryAuth.
            NameInput.text = ResourceManager.PlayerData.Name;
            yield break;
        }

        private IEnumerator twitterTransfer()
        {
            var scene = Engine.SceneBase as TitleScene;

            // Expects the current scene to be a TitleScene, as Update does.
            yield return scene.ShowTwitterTransfer();
        }

        private IEnumerator tryAuth(System.Action<bool> callback)
        {
            // Lets master setup begin and waits for it, so player data is built only after master
            // data is ready. The callback then reports WebApiManager's authorization state.
            ResourceManager.IsReadyToSetupMaster = true;
            yield return new WaitUntil(() => ResourceManager.IsMasterDataReady);

            // プレイヤデータ作成
            yield return EngineSingleton<ResourceManager>.Instance.CoSetupPlayerData();

            callback.Invoke(WebApiManager.IsAuthorized);
            yield break;
        }
    }
}
