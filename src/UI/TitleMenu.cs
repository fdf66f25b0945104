/*
 * Runs the title screen buttons. Start is ignored until the title animation is far enough along,
 * then sets StartPressed, which blocks the take-over, contact and cache windows until ResetStatus
 * clears it. Those windows are opened through the current scene as TitleScene.
 */
using UnityEngine;
using TMPro;


namespace UI {
public class TitleMenu : EngineBehaviour
{
	public SocialButton SocialButton;	// Social buttons class

	public ButtonBase StartButton;
	public ButtonBase TakeOverButton;
	public ButtonBase ContactButton;
    public ButtonBase CacheButton;

    public GameObject LoadingRoot;

    public TextMeshProUGUI VerText;

    public Animator Anim;

    /// <summary>
    /// True when Anim is unset. Otherwise it is true once layer 0 reaches 0.7 normalized time, so
    /// at 0.5 a start press is ignored.
    /// </summary>
    public bool IsAnimDone {
		get {
            if( Anim == null ) return true;
			AnimatorStateInfo anim_state =  Anim.GetCurrentAnimatorStateInfo(0);
            return anim_state.normalizedTime >= 0.7f;
        }
    }

    public bool StartPressed { get; private set; }

    void Awake()
	{
        RegisterButtons(gameObject);

        VerText.text = "v" + Application.version;
    }

    /// <summary>
    /// Clears the start flag so the other title buttons open their windows again.
    /// </summary>
    public void ResetStatus()
    {
        StartPressed = false;
    }

    /// <summary>
    /// Returns true for all four title IDs, even when the press is ignored, and false for any other
    /// ID.
    /// </summary>
    public override bool ButtonClicked(ButtonBase buttonPressed)
    {
        switch( buttonPressed.ButtonID )
        {
            case EButtonID.Title_Start:
                if( !IsAnimDone ) return true;
                CriAudioManager.Instance.PlaySound(SoundId.SE_0010_OK, false);
				StartPressed = true;
                return true;

            case EButtonID.Title_TakeOver:
                if( !StartPressed )
                {
                    var title_scene = Engine.SceneBase as TitleScene;
                    title_scene.ShowTakeOverWindow();
                }
                return true;

            case EButtonID.Title_Contact:
                if( !StartPressed )
                {
                    var title_scene = Engine.SceneBase as TitleScene;
                    title_scene.ShowContactWindow();
                }
                return true;

            case EButtonID.Title_Cache:
            if( !StartPressed )
            {
                var title_scene = Engine.SceneBase as TitleScene;
                title_scene.ShowCacheWindow();
            }
            return true;
        }
        return false;
    }

    public void ShowLoading( bool set ){
        LoadingRoot.SetActive(set);
    }

    public void SocialButtonReady()
    {
        this.SocialButton.IsReady = true;
    }
}
}
