/*
 * Handles a birthday entry window that accepts only digits and expects eight of them as year,
 * month and day. The confirm button checks the date and refuses future dates. It asks the player
 * to confirm in a dialog, sends the birthday to the server, and on success closes the window,
 * saves the birthday and reloads player data. Button 1 closes the window, and button 2 opens the
 * terms of service in a web view. Button listeners are attached only after the opening animation,
 * and isInConfirm blocks a second confirmation while one is running.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace UI.Home
{
    // 生年月日入力ウインドウ
    public class BirthdayWindow : MonoBehaviour
    {
        public TMP_InputField inputField;
        public Button[] button;
        public Animator anim;

        private PurchaseWindow purchaseWindow;
        private bool isInConfirm;

        /// <summary>
        /// Also passed to every dialog opened here, so the dialogs sit at the same depth offset as
        /// the window.
        /// </summary>
        private const float DIALOG_OZ = -20;

        private void Start()
        {
            // カメラに近づけて操作したいのでカメラに寄せる
            var pos = transform.position;
            pos.z += DIALOG_OZ;
            transform.position = pos;
        }

        private void OnDestroy()
        {
        }

        public IEnumerator Open(PurchaseWindow purchaseWindow)
        {
            this.purchaseWindow = purchaseWindow;

            // 入力済みならば値を設定する
            var birthdayText = ResourceManager.PlayerData.Birthday;
            // A birthday entered earlier is filled in; otherwise the field starts empty.
            inputField.text = (birthdayText != null) ? birthdayText : string.Empty;

            HomeScene.PlaySound(SoundId.SE_0050_Open);
            anim.Play("IN");
            yield return null;

            yield return new WaitUntil(() => (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f));

            // ボタンUIのリスナー
            for (var i = 0; i < button.Length; i++)
            {
                // Copies the loop index so that each listener keeps its own button number.
                var id = i;
                button[i].onClick.AddListener(() => onClicked(id));
            }

            // 入力制限のリスナー
            inputField.onValidateInput += (string input, int charIndex, char addedChar) => onValidateText(addedChar);

            // 入力を受け付けるようにしてフォーカス
            inputField.ActivateInputField();
        }

        public IEnumerator Close()
        {
            // Close can be started from several paths, so it waits until the Animator reference is
            // present before playing OUT.
            yield return new WaitUntil(() => anim != null);

            HomeScene.PlaySound(SoundId.SE_0060_Close);
            anim.Play("OUT");
            yield return null;

            yield return new WaitUntil(() => (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f));

            Destroy(gameObject, 0);
        }

        // 入力値を制限する
        private char onValidateText(char charToValidate)
        {
            // 数字以外を入力させないようにする
            if (charToValidate < '0' || charToValidate > '9')
            {
                // Returning the null character makes the input field drop the typed character.
                charToValidate = (char)0;
            }
            return charToValidate;
        }

        private void onClicked(int id)
        {
            switch (id)
            {
                case 0:
                    if (!isInConfirm)
                    {
                        HomeScene.PlaySound(SoundId.SE_0010_OK);

                        // APIに送って年齢確認する
                        StartCoroutine(confirmBirthday((string birthday, int result) => confirmDone(birthday, result)));
                    }
                    break;

                case 1:
                    HomeScene.PlaySound(SoundId.SE_0030_Cancel);
                    StartCoroutine(Close());
                    break;

                // 利用規約
                case 2:
                    HomeScene.PlaySound(SoundId.SE_0010_OK);
                    var url = "https://legal.example/terms/";
                    HomeScene.Instance.OpenWebViewWindow(url, ResourceManager.TextDatabase.GetCommonText("OptionalMenuButtonTermsOfService"));
                    break;
            }
        }

        private IEnumerator confirmBirthday(Action<string, int> callback)
        {
            isInConfirm = true;
            var textDb = ResourceManager.TextDatabase;

            // 生年月日文字列をチェックする
            var birthday = inputField.text;
            var date = AppClient.CurrentDateTime;
            // Only an exact eight-digit entry is parsed; for example, "19990101" becomes
            // "1999/01/01" before TryParse. Anything else, including an impossible month such as
            // "19991340", goes to the error branch.
            var ok = (birthday.Length == 8);
            if (ok)
            {
                var yyyymmdd = birthday.Substring(0, 4) + "/" + birthday.Substring(4, 2) + "/" + birthday.Substring(6, 2);
                ok = DateTime.TryParse(yyyymmdd, out date);
            }
            if (ok)
            {
                // 生年月日をフォーマットして表示
                var birthdateFormat = textDb.GetCommonText("WindowMessageAgePurchaseDate");
                var birthdateText = date.ToString(birthdateFormat);

                // 確認ダイアログを表示する
                var timespan = WebApiManager.LastServerTime - date;
                if (timespan.TotalMilliseconds < 0)
                {
                    // 未来の時間が入力されたので警告メッセージ
                    var desc = string.Format(textDb.GetCommonText("WindowMessageAgeFailed"), birthdateText);
                    var dialogInfo = new DialogInfo(desc, 1);
                    EngineSingleton<AppClient>.Instance.OpenDialog(dialogInfo, DIALOG_OZ, false);

                    // 結果を待つ
                    yield return new WaitUntil(() => !EngineSingleton<AppClient>.Instance.IsDialogActive);

                    isInConfirm = false;
                    // A future date ends the confirmation without calling the callback, so the
                    // window stays open.
                    yield break;
                }

                // ダイアログで確認する
                var descr = string.Format(textDb.GetCommonText("WindowMessageAgePurchaseCheck"), birthdateText);
                var dialogInfo2 = new DialogInfo(descr);
                EngineSingleton<AppClient>.Instance.OpenDialog(dialogInfo2, DIALOG_OZ, false);

                // 結果を待つ
                yield return new WaitUntil(() => !EngineSingleton<AppClient>.Instance.IsDialogActive);
                // A result of 1 is treated as yes; any other value reaches the callback without a
                // server request.
                var result = EngineSingleton<AppClient>.Instance.DialogResult;
                if (result == 1)    // はい
                {
                    // APIにて生年月日を送信して結果を返す
                    var webApi = WebApiManager.StartApiPlayerBirthday(birthday);
                    yield return new WaitUntil(() => webApi.IsDone);

                    if (webApi.StatusCode != WebApiStatus.OK)
                    {
                        // 18歳未満の場合はそのまま進める
                        if (webApi.StatusCode == WebApiStatus.PlayerException && webApi.ErrorCode == 35)
                        {
                        }
                        else    // それ以外はエラー
                        {
                            // エラーによる失敗
                            StartCoroutine(Close());

                            isInConfirm = false;
                            yield break;
                        }
                    }
                }

                // The callback receives the dialog result, so a "no" answer only refocuses the
                // input.
                callback.Invoke(birthday, result);
            }
            else
            {
                // ダイアログ表示を待つ
                var desc = textDb.GetCommonText("WindowMessageAgePurchaseError");
                var dialogInfo = new DialogInfo(desc, 1);
                EngineSingleton<AppClient>.Instance.OpenDialog(dialogInfo, DIALOG_OZ, false);

                // 結果を待つ
                yield return new WaitUntil(() => !EngineSingleton<AppClient>.Instance.IsDialogActive);
                inputField.ActivateInputField();

                // A value of -1 marks invalid input; confirmDone then refocuses the field.
                callback.Invoke(birthday, -1);
            }
            isInConfirm = false;
        }

        // 入力完了
        private void confirmDone(string birthday, int result)
        {
            // Only a confirmed result closes the window, saves the birthday and reloads player
            // data from the client.
            if (result == 1)
            {
                // View updated OK
                StartCoroutine(Close());
                // Cache player info
                AppClient.SavePlayerBirthday(birthday);
                AppClient.LoadPlayerData(ResourceManager.PlayerData);
            }
            else
            {
                inputField.ActivateInputField();
            }
        }

    }
}
