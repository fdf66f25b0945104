/*
 * Sets up a help page whose child buttons open a web view. Start fills labels from common text,
 * then maps each child button to a ButtonId through GetButtonId and hooks a click handler.
 * OnClicked reacts only to Back, returning to the previous page, and ignores everything while a
 * web view is open.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace UI.Home
{
    /// <summary>
    /// ヘルプとお知らせ.
    /// </summary>
    public class Help : PageBase
    {
        /// <summary>
        /// labels is matched by index to labelNames, so it must not be longer than labelNames.
        /// </summary>
        public TextMeshProUGUI[] labels;

        string[] buttonNames = {
            "Help.Button",
            "ChangingBirthday.Button",

        };

        string[] labelNames =
        {
            "OptionalMenuButtonHelp",
            "OptionalMenuButtonEditBirthday"
        };

        /// <summary>
        /// ボタンの識別子.
        /// </summary>
        enum ButtonId
        {
            Help,
            ChangingBirthday,		// 誕生日の変更
        }
        // Use this for initialization
        void Start()
        {
            TextDatabase db = ResourceManager.TextDatabase;

            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].text = db.GetCommonText(labelNames[i]);
            }
            Button[] buttons = GetComponentsInChildren<Button>();

            for (int i = 0; i < buttons.Length; i++)
            {

                if (buttons[i] != null)
                {
                    // The key is the parent name, a dot, then the button name, so a button named
                    // Button under an object named Help gives Help.Button.
                    string name = buttons[i].transform.parent.name + "." + buttons[i].name;
                    var id = (ButtonId)GetButtonId(buttonNames, name);
                    if (id >= 0)
                    {
                        TextMeshProUGUI txt = buttons[i].GetComponentInChildren<TextMeshProUGUI>();
                        // id and txt are declared inside the loop, so each listener keeps its own
                        // button's values; txt.text is read at click time and passed on with the
                        // URL.
                        buttons[i].onClick.AddListener(() => { onClicked(id, txt.text); });
                    }
                }
            }
        }

        /// <summary>
        /// The method called to respond to button click events.
        /// </summary>
        /// <param name="id">Button identifier.</param>
        public override void OnClicked(HomeScene.ButtonId id)
        {
            if (HomeScene.Instance.IsWebViewOpened)
            {
                return;
            }

            switch (id)
            {
                case HomeScene.ButtonId.Back:
                    break;
                default:
                    return;
            }

            // 前のページに戻る.
            Selected = Previous;
        }

        void onClicked(ButtonId id, string text)
        {
            // Ids without a URL case leave url null and open nothing.
            string url = null;
            switch (id)
            {
                case ButtonId.Help:
                    url = "https://www.google.co.jp/";
                    break;
                case ButtonId.ChangingBirthday:
                    url = "https://www.google.co.jp/";
                    break;
                default:
                    break;
            }
            if (url != null)
            {
                HomeScene.Instance.OpenWebViewWindow(url,text);
            }
        }
    }
}
