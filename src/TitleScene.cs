/*
 * PostInit starts a StateMachine whose five states carry the player from the title to a scene
 * load; each tick polls a flag or window and reserves the next state, which takes over on the
 * following frame. Login hands its waiting to the login coroutine, which sets isLoggedIn for
 * Login_Tick to see. Declining the terms leads back to Title, so the flow can loop. The menu
 * windows open beside the state machine, mostly from coroutines, and the web view ones share one
 * window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;

/// <summary>
///     タイトルシーン: waits for the start button, then lets master data load, authorises and loads
///     the player, asks a new player (no name yet) to accept the terms and choose a name, and goes
///     on to the download scene while asset bundles are missing from the cache, else to the home
///     scene. The take-over, contact, cache and web view windows open from the menu.
/// </summary>
public class TitleScene : SceneBase
{
    /// <summary>
    /// Values double as state ids: Reset sizes the machine by the enum count and reserves id 0, so
    /// Title must stay first and each value needs a RegisterState.
    /// </summary>
    public enum State { Title, Login, Terms, Name, End }

    public TitleMenu TitleMenu;
    public TermsOfServiceWindow TermsWindow;
    public PlayerNameInputWindow NameInputWindow;
    public TakeOverDataWindow TakeOverWindow;
    public TitleWebViewWindow WebViewWindow;

    /// <summary>
    /// Set only by the login coroutine and polled by Login_Tick; cleared on each Login_Enter so a
    /// repeat pass waits again.
    /// </summary>
    bool isLoggedIn;
    /// <summary>
    /// Once true it stays true, so End_Tick loads a scene only once.
    /// </summary>
    bool isLoading;

    public bool IsWebViewVisible { get { return WebViewWindow.IsVisible; } }

    protected override void PostInit()
    {
        var names = new List<string>();
        names.Add("BuiltIn");
        names.Add("Common");
        names.Add("Title");
        EngineSingleton<CriAudioManager>.Instance.MatchCueSheets(names);
        EngineSingleton<CriAudioManager>.Instance.PlayBGM(SoundId.BGM_01_Title);

        if (UIManager.FadeController.CurrentState == FadeController.EState.Black)
            UIManager.FadeController.StartState(FadeController.EState.FadeIn, true);

        if (TitleMenu.SocialButton != null)
            TitleMenu.SocialButtonReady();

        // A new component replaces whatever stateMachine the scene held.
        this.stateMachine = gameObject.AddComponent<StateMachine>();
        // Reset reserves state 0, so Title_Enter runs on the next Update.
        this.stateMachine.Reset(Enum.GetNames(typeof(State)).Length);
        this.stateMachine.RegisterState((int)State.Title, State.Title.ToString(), Title_Enter, Title_Tick, null);
        this.stateMachine.RegisterState((int)State.Login, State.Login.ToString(), Login_Enter, Login_Tick, Login_Exit);
        this.stateMachine.RegisterState((int)State.Terms, State.Terms.ToString(), Terms_Enter, Terms_Tick, null);
        this.stateMachine.RegisterState((int)State.Name, State.Name.ToString(), Name_Enter, Name_Tick, null);
        this.stateMachine.RegisterState((int)State.End, State.End.ToString(), End_Enter, End_Tick, null);
    }

    void Title_Enter(StateMachine sm)
    {
        TitleMenu.ResetStatus();
    }

    void Title_Tick(StateMachine sm)
    {
        if (TitleMenu.StartPressed)
            sm.ReserveState((int)State.Login);
    }

    void Login_Enter(StateMachine sm)
    {
        TitleMenu.ShowLoading(true);
        // Cleared before the coroutine starts, so a pass back from Terms cannot see the previous
        // true.
        isLoggedIn = false;
        StartCoroutine(login());
    }

    /// <summary>
    /// Master data is held back on the title scene until here; the player is loaded after it.
    /// </summary>
    IEnumerator login()
    {
        yield return new WaitUntil(() => AppClient.IsApiStartDone);
        ResourceManager.IsReadyToSetupMaster = true;
        yield return new WaitUntil(() => ResourceManager.IsMasterDataReady);
        yield return EngineSingleton<ResourceManager>.Instance.CoSetupPlayerData();
        isLoggedIn = true;
    }

    void Login_Tick(StateMachine sm)
    {
        if (!isLoggedIn) return;
        if (string.IsNullOrEmpty(ResourceManager.PlayerData.Name))
            sm.ReserveState((int)State.Terms);
        else
            sm.ReserveState((int)State.End);
    }

    void Login_Exit(StateMachine sm)
    {
        TitleMenu.ShowLoading(false);
    }

    void Terms_Enter(StateMachine sm)
    {
        TermsWindow.ShowWindow();
    }

    void Terms_Tick(StateMachine sm)
    {
        if (TermsWindow.IsShowing) return;
        // Declining returns to Title, whose enter resets the menu before the next start press.
        sm.ReserveState((int)(TermsWindow.Accepted ? State.Name : State.Title));
    }

    void Name_Enter(StateMachine sm)
    {
        // Cleared so a name typed on an earlier pass is not offered again.
        NameInputWindow.Name = string.Empty;
        NameInputWindow.ShowWindow();
    }

    void Name_Tick(StateMachine sm)
    {
        if (NameInputWindow.IsShowing) return;
        // Whatever name the window holds when it closes is saved, then the player data is loaded
        // again from the client.
        AppClient.SavePlayerName(NameInputWindow.Name);
        AppClient.LoadPlayerData(ResourceManager.PlayerData);
        sm.ReserveState((int)State.End);
    }

    void End_Enter(StateMachine sm)
    {
        UIManager.FadeController.StartState(FadeController.EState.BlackAndLoading, false);
    }

    void End_Tick(StateMachine sm)
    {
        // Loads only after the fade from End_Enter reaches black and the bundle manager is
        // initialised; the tick returns until then.
        if (isLoading || UIManager.FadeController.CurrentState != FadeController.EState.Black || !AssetBundleManager.Initialized) return;
        isLoading = true;
        // For example, one bundle name not yet cached is enough to go to DownloadScene.
        LoadLevel(AssetBundleManager.GetNotCachedAssetBundleNames().Length > 0 ? "DownloadScene" : "HomeScene");
    }

    // Windows opened from the menu

    public void ShowTakeOverWindow()
    {
        TakeOverWindow.ShowWindow();
    }

    public void ShowContactWindow()
    {
        StartCoroutine(showWebView(WebApiManager.BaseURL + "webview/contact.html", "TitleButtonContact"));
    }

    public void ShowCacheWindow()
    {
        StartCoroutine(clearCache());
    }

    public IEnumerator ShowTerms()
    {
        yield return showWebView(WebApiManager.BaseURL + "webview/terms.html", "TitleButtonTermsOfService");
    }

    public IEnumerator ShowPrivacy()
    {
        yield return showWebView(WebApiManager.BaseURL + "webview/privacy.html", "TitleButtonPrivacyPolicy");
    }

    public IEnumerator ShowTwitterTransfer()
    {
        WebViewWindow.ShowWindow();
        yield return WebViewWindow.SetTwitterTransfer(WebApiManager.BaseURL + "webview/twitter/transfer.html",
            ResourceManager.TextDatabase.GetBuiltInText("TitleButtonTransitionLinkTwitter"));
        // The caller's coroutine resumes only after the window is hidden.
        yield return new WaitWhile(() => IsWebViewVisible);
    }

    public void CloseWebView()
    {
        WebViewWindow.HideWindow();
    }

    IEnumerator showWebView(string url, string titleKey)
    {
        WebViewWindow.ShowWindow();
        // CloseWebView is handed over as the close action, and hiding the window ends the wait
        // below.
        WebViewWindow.SetData(url, ResourceManager.TextDatabase.GetBuiltInText(titleKey), CloseWebView);
        yield return new WaitWhile(() => IsWebViewVisible);
    }

    /// <summary>
    /// Asks first, then deletes the downloaded asset bundles.
    /// </summary>
    IEnumerator clearCache()
    {
        var client = EngineSingleton<AppClient>.Instance;
        client.OpenDialog(new DialogInfo(ResourceManager.TextDatabase.GetBuiltInText("TitleWindowCacheClear"), DialogInfo.ButtonPattern.OK_CANCEL));
        yield return new WaitUntil(() => !client.IsDialogActive);
        // Any result other than OK, such as Cancel, ends here without deleting anything.
        if (client.DialogResult != (int)DialogInfo.Result.OK) yield break;

        AssetBundleManager.ClearCache();
        client.OpenDialog(new DialogInfo(ResourceManager.TextDatabase.GetBuiltInText("TitleWindowCacheClearSuccess"), DialogInfo.ButtonPattern.OK));
        // The coroutine ends once the success dialog is closed.
        yield return new WaitUntil(() => !client.IsDialogActive);
    }
}
