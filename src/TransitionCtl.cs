using UnityEngine;

/// <summary>
///     画面遷移: the fade object under the scene's fade root covers the screen (Out, OutSlow) and
///     uncovers it (In). Update advances it; the completed states stay until Reset or the next
///     transition.
/// </summary>
public class TransitionCtl
{
    enum EState { None, Out, OutCompleted, In, InCompleted }

    const float OutTime = 0.3f;
    const float OutSlowTime = 0.8f;
    const float InTime = 0.3f;

    Transform fade;
    Animator anim;
    EState state = EState.None;
    float duration;
    float timer;

    public bool IsNone { get { return state == EState.None; } }
    public bool IsOut { get { return state == EState.Out; } }
    public bool IsOutCompleted { get { return state == EState.OutCompleted; } }
    public bool IsInCompleted { get { return state == EState.InCompleted; } }

    public TransitionCtl(Transform fadeRoot)
    {
        fade = fadeRoot;
        anim = fade.GetComponent<Animator>();
        fade.gameObject.SetActive(false);
    }

    /// <summary>Places the fade object under the given root.</summary>
    public void SetFadeRoot(Transform fadeRoot)
    {
        fade.SetParent(fadeRoot, false);
    }

    public void Out() { start(EState.Out, OutTime, "OUT"); }
    public void OutSlow() { start(EState.Out, OutSlowTime, "OUT_SLOW"); }
    public void In() { start(EState.In, InTime, "IN"); }

    /// <summary>Back to None at once; covered keeps the fade object shown.</summary>
    public void Reset(bool covered)
    {
        state = EState.None;
        fade.gameObject.SetActive(covered);
    }

    public void Reset() { Reset(false); }

    public void Update()
    {
        if (state != EState.Out && state != EState.In) { return; }
        timer += Time.deltaTime;
        if (timer < duration) { return; }
        if (state == EState.Out)
        {
            state = EState.OutCompleted;
        }
        else
        {
            state = EState.InCompleted;
            fade.gameObject.SetActive(false);
        }
    }

    void start(EState next, float time, string clip)
    {
        state = next;
        duration = time;
        timer = 0f;
        fade.gameObject.SetActive(true);
        if (anim != null) { anim.Play(clip); }
    }
}
