/*
 * Pauses the game by setting Time.timeScale to 0 in ShowMenu, and restores the saved scale only
 * after the OUT animation ends in HideWait. The three sliders write AppClient.AppOptions.Volume
 * slots 0, 1 and 2 live, and HideMenu saves the options only if a slider changed while the menu
 * was open. Retire opens a confirmation dialog: a result of 1 sets RequestQuit and closes the
 * menu, and Cancel is ignored while that dialog is up.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class PauseWindow : EngineBehaviour
    {
		public Animator Anim;
        public Slider BGMSlider;
        public Slider SESlider;
        public Slider VoiceSlider;
        public ButtonBase BackButton;

        /// <summary>
        /// Time scale saved before pausing. A 0 is never stored, so reopening the menu while
        /// already paused keeps the earlier value for HideWait to restore.
        /// </summary>
        private float timeScale;
        private bool dirty;
        private bool showingConfirmation;

		public bool IsShowing { get { return gameObject.activeSelf; } }
		public bool RequestQuit { get; private set; }
		public void SetRequestQuit() { RequestQuit = true; }

		public void Awake()
        {
			RegisterButtons(gameObject);
            // The listeners are attached before the initial values are assigned, so assigning a
            // value that differs from the slider's current one fires them and sets dirty. ShowMenu
            // clears dirty after its own sync.
            BGMSlider.onValueChanged.AddListener(OnBGMSliderChange);
            SESlider.onValueChanged.AddListener(OnSESliderChange);
            VoiceSlider.onValueChanged.AddListener(OnVoiceSliderChange);
            BGMSlider.value = AppClient.AppOptions.Volume[0];
            SESlider.value = AppClient.AppOptions.Volume[1];
            VoiceSlider.value = AppClient.AppOptions.Volume[2];

            // Reuses or adds an EventTrigger so that a toggle sound plays once when the SE slider
            // is released, rather than on every value change.
            EventTrigger eventTrigger = SESlider.gameObject.GetComponent<EventTrigger>();
            if (eventTrigger == null)
            {
                eventTrigger = SESlider.gameObject.AddComponent<EventTrigger>();
            }

            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerUp;
            entry.callback.AddListener(OnSliderRelease);
            eventTrigger.triggers.Add(entry);
        }

        private void OnSliderRelease(BaseEventData eventData)
        {
            EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0070_Toggle, false);
        }

        void Update()
        {
            // The device back input goes through the same ButtonClicked path as a click on
            // BackButton.
            if (AppClient.IsBackButton())
            {
                ButtonClicked(BackButton);
            }
        }

		public void ShowMenu(bool immediate)
		{
			// Cancels a pending HideWait, so it cannot deactivate the window or restore the time
			// scale after the menu has been reopened.
			StopAllCoroutines();
			gameObject.SetActive(true);
			// A start time of 1 jumps straight to the end of the IN clip when immediate is set.
			Anim.Play("IN", 0, immediate ? 1 : 0);
			if (Time.timeScale != 0)
			{
				timeScale = Time.timeScale;
			}
			Time.timeScale = 0;

			BGMSlider.value = AppClient.AppOptions.Volume[0];
			SESlider.value = AppClient.AppOptions.Volume[1];
			VoiceSlider.value = AppClient.AppOptions.Volume[2];

            // Rush-time loop sounds are paused here and resumed in HideMenu. This happens only in
            // a PuzzleScene whose stage has a RushTime.
            PuzzleScene puzzleScene = Engine.SceneBase as PuzzleScene;
            if(puzzleScene != null && puzzleScene.PuzzleStage != null && puzzleScene.PuzzleStage.RushTime != null)
            {
                puzzleScene.PuzzleStage.RushTime.PauseLoopSE();
            }
            EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0050_Open, false);
			dirty = false;
		}

		public void HideMenu()
		{
			Anim.Play("OUT");

            EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0060_Close, false);
            PuzzleScene puzzleScene = Engine.SceneBase as PuzzleScene;
            if (puzzleScene != null && puzzleScene.PuzzleStage != null && puzzleScene.PuzzleStage.RushTime != null)
            {
                puzzleScene.PuzzleStage.RushTime.ResumeLoopSE();
            }

            if (dirty)
            {
                AppClient.SaveOptions();
            }

			StartCoroutine(HideWait());
        }

		IEnumerator HideWait()
		{
			// Animator.Play takes effect on the next update, so checking at once could read the
			// previous state, whose normalizedTime may already be 1.
			yield return null;
			yield return new WaitUntil(delegate
			{
				return Anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
			});
			gameObject.SetActive(false);
			if (timeScale != 0) Time.timeScale = timeScale;
		}

		public void OnBGMSliderChange(float val)
		{
            AppClient.AppOptions.Volume[0] = val;
			dirty = true;
            EngineSingleton<CriAudioManager>.Instance.UpdateVolumes();
        }

        public void OnSESliderChange(float val)
		{
			AppClient.AppOptions.Volume[1] = val;
			dirty = true;
            EngineSingleton<CriAudioManager>.Instance.UpdateVolumes();
        }
        public void OnVoiceSliderChange(float val)
        {
            AppClient.AppOptions.Volume[2] = val;
            dirty = true;
            EngineSingleton<CriAudioManager>.Instance.UpdateVolumes();
        }

        public override bool ButtonClicked( ButtonBase buttonPressed )
		{
            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Common_Window_Cancel:
                    if (showingConfirmation)
                    {
						// Cancel is swallowed and reported as handled while the retire dialog is
						// open.
						return true;
                    }
                    EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0030_Cancel, false);
                    HideMenu();
                    break;
                case EButtonID.Stage_Pause_Retire:
                    EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0010_OK, false);
                    ShowConfirmation();
                    break;
                default:
                    return base.ButtonClicked(buttonPressed);
            }
			return true;
		}

        private void ShowConfirmation()
        {
            StartCoroutine(showConfirmation());
        }

        private IEnumerator showConfirmation()
        {
            showingConfirmation = true;
            DialogInfo info = new DialogInfo(ResourceManager.TextDatabase.GetCommonText("BattleRetireConfirm"));
            EngineSingleton<AppClient>.Instance.OpenDialog(info, 0, true);
            // Any result other than 1 leaves the pause menu open.
            yield return new WaitUntil(() => !EngineSingleton<AppClient>.Instance.IsDialogActive);
            if (EngineSingleton<AppClient>.Instance.DialogResult == 1)
            {
                RequestQuit = true;
                HideMenu();
			}
            showingConfirmation = false;
        }

    }
}
