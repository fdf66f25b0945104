/**
 * @file   TakeOverDataAttentionWindow.cs
 *
 * @brief  引き継ぎ用ID取得か引き継ぎ用Twitter認証の確認ウィンドウ
 */


using System.Collections;

using TMPro;

using UnityEngine;


namespace UI
{
    /// <summary>
    /// Confirmation window with a settable title and body. Its back button or the device back key
    /// closes it with the OUT animation.
    /// </summary>
    public class TakeOverDataAttentionWindow : EngineBehaviour
    {
        public Animator Anim;

        public TextMeshProUGUI Title;

        public TextMeshProUGUI Content;

        public ButtonBase BackButton;

        public bool IsVisible => gameObject.activeSelf;

        private void Awake() {
        }

        // Start is called before the first frame update
        void Start()
        {
            // Registers the child buttons, then hides the window until Show is called.
            RegisterButtons(gameObject);

            gameObject.SetActive(false);
        }

        // Update is called once per frame
        private void Update()
        {
            // Update runs only while the object is active, so the device back key closes this
            // window only while it is visible.
            if (AppClient.IsBackButton())
            {
                ButtonClicked(BackButton);
            }
        }

        //表示させる
        public void SetContent(string text) {
            Content.text = text;
        }

        public void SetTitle(string text)
        {
            Title.text = text;
        }

        public void Show()
        {
            // Activates the object before Play, since an inactive object's Animator does not play.
            gameObject.SetActive(true);
            EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0050_Open);
            Anim.Play("IN");
        }

        public void Hide()
        {
            Anim.Play("OUT");
            EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0060_Close);

            StartCoroutine(HideMenu());
        }

        private IEnumerator HideMenu()
        {
            // update via animator
            yield return null;
            // One frame lets the animator switch to OUT before its progress is checked. The object
            // is deactivated once the animation reaches its end.
            yield return new WaitUntil(() => (Anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f));

            gameObject.SetActive(false);
        }

        public override bool ButtonClicked(ButtonBase buttonPressed)
        {
            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Common_Back:
                    EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0010_OK);
                    Hide();
                    break;
            }
            // Returns false for every button.
            return false;
        }
    }
}
