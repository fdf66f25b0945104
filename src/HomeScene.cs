/*
 * Drives the home scene. It loads page prefabs on demand, routes header and footer button clicks,
 * opens and closes modal windows, manages the 3D mansion and its visit and shop rooms, and runs
 * the first-time tutorial. Start loads built-in assets, the tutorial overlay and the first page.
 * PostInit then builds a four-state machine (Setup, Opdemo, Main, End) whose tick methods do the
 * per-frame work. A page asks for a change through RegisterNextPage, and Main_Tick transitions
 * out, loads the page if objs and coLoadPage lack it, swaps it in with setCurrent and transitions
 * back in. While any window's loading handle is non-null, OnClicked ignores input.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 618
/// <summary>
/// Start ends by yielding base.Start(), so the base setup runs only after every page, icon and
/// built-in asset here has loaded.
/// </summary>
public class HomeScene : SceneBase
{
    /// <summary>
    /// Button Id.
    /// </summary>
    public enum ButtonId
    {
        /// <summary>
        /// Each value is a position in buttonNames, because SetListener casts the array index
        /// straight to ButtonId. Adding or reordering a member needs the same change in
        /// buttonNames, or clicks reach the wrong case in OnClicked.
        /// </summary>
        Plus = 0,           // "PlusButton"
        HeartPlus,              // "HeartPlusButton"
        StoryCard,              // "StoryCardButton"
        MenuWindow,             // "MenuButton"
        PresentBox,             // "PresentButton"
        Challenge,              // "ChallengeButton"
        FollowTab,              // "FollowTab/Button"
        FollowersTab,           // "FollowersTab/Button"
        SearchTab,              // "SearchTab/Button"
        QuestionButton,         // "QuestionButton"
        Back,                   // "BackButton"
        FurnitureShop,          // "ShopButton"
        Makeover,               // "MakeoverButton"
        CharaChange,            // "CharaChangeButton"
        Place,                  // "PlaceButton"
        SwitchItem,             // "FurnitureListSwitchButton"
        Buy,                    // "BuyButton"
        Character,              // "CharaButton"
        Setup,                  // "SetUPButton"
        CharDetail,             // "CharaDetailButton"
        CharProfile,            // "CharacterProfileButton"
        Gacha,                  // "GachaButton"
        CharacterGacha,         // "CharacterGashaButton"
        FurnitureGacha,         // "FurnitureGashaButton"
        SpecificCommercialTransactions, // "SpecifiedCommercialTransactionActButton"
        Battle,                 // "BattleButton"
        BattleStart,            // "BattleStartButton"
        BattleBanner,           // "StoryCardBannerButton"
        BattleNext,             // "NextButton"
        BattleOk,               // "OKButton"
        BattleReturn,           // "BackHomeButton"
        FriendList,             // "FriendListButton"
        FriendApply,            // "FriendApplyApproveButton"
        ProfileButton,          // "ProfileButton"
        BeneButton,             // "BeneButton"
        FavoriteButton,         // "FavoriteButton/Button"
        GuestButton,            // "GuestButton"
        ShareButton,            // "ShareButton"
        SaveImageButton,        // "SaveImageButton"
    }
    /// <summary>
    /// Button object names matched in SetListener. An entry with a slash is matched as parent name
    /// plus button name, which separates buttons that share a generic name. Example: a button named
    /// Button under FollowTab misses on its own name, then matches FollowTab/Button at index 6,
    /// which is ButtonId.FollowTab.
    /// </summary>
    string[] buttonNames = new string[]{
            "PlusButton",           // "PlusButton"
            "HeartPlusButton",          // "HeartPlusButton"
            "StoryCardButton",          // "StoryCardButton"
            "MenuButton",               // "MenuButton"
            "PresentButton",            // "PresentButton"
            "ChallengeButton",          // "ChallengeButton"
            "FollowTab/Button",         // "FollowTab/Button"
            "FollowersTab/Button",      // "FollowersTab/Button"
            "SearchTab/Button",         // "SearchTab/Button"
            "QuestionButton",           // "QuestionButton"
            "BackButton",               // "BackButton"
            "ShopButton",               // "ShopButton"
            "MakeoverButton",           // "MakeoverButton"
            "CharaChangeButton",        // "CharaChangeButton"
            "PlaceButton",              // "PlaceButton"
            "FurnitureListSwitchButton",// "FurnitureListSwitchButton"
            "BuyButton",                // "BuyButton"
            "CharaButton",              // "CharaButton"
            "SetUPButton",              // "SetUPButton"
            "CharaDetailButton",        // "CharaDetailButton"
            "CharacterProfileButton",   // "CharacterProfileButton"
            "GachaButton",              // "GachaButton"
            "CharacterGashaButton",     // "CharacterGashaButton"
            "FurnitureGashaButton",     // "FurnitureGashaButton"
            "SpecifiedCommercialTransactionActButton", // "SpecifiedCommercialTransactionActButton"
            "BattleButton",             // "BattleButton"
            "BattleStartButton",        // "BattleStartButton"
            "StoryCardBannerButton",    // "StoryCardBannerButton"
            "NextButton",               // "NextButton"
            "OKButton",                 // "OKButton"
            "BackHomeButton",           // "BackHomeButton"
            "FriendListButton",         // "FriendListButton"
            "FriendApplyApproveButton", // "FriendApplyApproveButton"
            "ProfileButton",            // "ProfileButton"
            "BeneButton",               // "BeneButton"
            "FavoriteButton/Button",    // "FavoriteButton/Button"
            "GuestButton",              // "GuestButton"
            "ShareButton",              // "ShareButton"
            "SaveImageButton",          // "SaveImageButton"
        };
    /// <summary>
    /// Animator on the favorite button's parent, found in SetListener. It stays null when no
    /// FavoriteButton exists, so every use checks it first.
    /// </summary>
    Animator favoriteButtonAnim;
    /// <summary>
    /// Header and footer buttons, inactive ones included, collected once in Start;
    /// ActivateAllButtons toggles exactly these arrays.
    /// </summary>
    Button[] headerBtn;
    Button[] footerBtn;

    /// <summary>
    /// Get Button ID.
    /// </summary>
    public int GetButtonId(string name) { return this.GetButtonId(this.buttonNames, name); }
    /// <summary>
    /// Linear search by exact, case-sensitive string match. It returns the first matching index, or
    /// -1 when absent, and -1 means no listener is attached.
    /// </summary>
    int GetButtonId(string[] names, string name)
    {
        for (int i = 0, length = names.Length; i < length; i++)
            if (names[i] == name) return i;

        return -1;     // not found...
    }

    /// <summary>
    /// Set Button.
    /// </summary>
    void SetListener(Button[] btn)
    {
        for (int i = 0; i < btn.Length; i++)
        {
            if (btn[i] == null) continue;

            // The bare object name is tried first; the parent/name fallback lets generic child
            // names under distinct parent objects still be told apart.
            var name = btn[i].name;
            // A result of -1 casts to a ButtonId with no named member, and the enum comparisons
            // below still treat it as negative.
            var index = (ButtonId)this.GetButtonId(this.buttonNames, name);
            if (index < 0)
            {
                name = btn[i].transform.parent.name + "/" + name;
                index = (ButtonId)this.GetButtonId(this.buttonNames, name);
            }

            // index is declared inside the loop, so each lambda captures its own button id rather
            // than the last one.
            if (index >= 0)     // found...
                btn[i].onClick.AddListener(() => { this.OnClicked(index); });

            // FavoriteButton's entry contains a slash, so only the fallback match reaches this
            // case. Its animator sits on the parent object, and coPlayAnimIn and setFavorite play
            // ON and OFF on it.
            if (index == ButtonId.FavoriteButton)
                this.favoriteButtonAnim = btn[i].transform.parent.GetComponent<Animator>();
        }
    }

    public UI.Home.PageId Selected { get; protected set; }

    /// <summary>
    /// Set first thing in Start and cleared in OnDestroy. MansionModel and Mansion3d return null
    /// while it is unset.
    /// </summary>
    public static HomeScene Instance { get; private set; }

    public Transform baseRoot;
    public Transform headerRoot;
    public Transform footerRoot;
    public Transform fadeRoot;

    public UI.Home.UIHeader uiHeader;
    public UI.Home.UIFooter uiFooter;

    public TMPro.TextMeshProUGUI headerCharaName { get { return uiHeader.charaName; } }
    public TMPro.TextMeshProUGUI headerItemName { get { return uiHeader.itemName; } }
    public TMPro.TextMeshProUGUI headerItemSide { get { return uiHeader.itemSide; } }
    public TMPro.TextMeshProUGUI headerItemType { get { return uiHeader.itemType; } }
    public UI.Home.UICoin UIHeaderCoin { get { return uiHeader.UIHeaderCoin; } }
    public UI.Home.UIPoint UIHeaderPoint { get { return uiHeader.UIHeaderPoint; } }
    /// <summary>
    /// True from OpenHelpDialog until openHelpDialog destroys the popup; OnClicked ignores every
    /// button meanwhile.
    /// </summary>
    public bool IsActiveHelp { get { return this.helpDialog != null; } }

    public GameObject fadeExPrefab;
    public Sprite[] rewardIcons;
    public GameObject cueSheetPrefab;
    public GameObject helpDialogPrefab;

    UI.TutorialPopup helpDialog;
    
    TransitionCtl transitionCtl_;
    /// <summary>
    /// Created in Start around the instantiated fade prefab; Main_Tick calls its Update every frame
    /// of the Main state.
    /// </summary>
    public static TransitionCtl TransitionCtl { get { return Instance.transitionCtl_; } }

    /// <summary>
    /// Null until loadMansion instantiates the mansion and again after unloadMansion, as well as
    /// whenever Instance is unset.
    /// </summary>
    public static GameObject MansionModel { get { return (Instance != null && Instance.mansion3d != null) ? Instance.mansion3d.gameObject : null; } }
    public static MansionScene Mansion3d { get { return (Instance != null && Instance.mansion3d != null) ? Instance.mansion3d : null; } }
    public bool IsOpenPurchaseWindow { get { return this.purchaseWindow != null; } }
    public bool IsWebViewOpened { get { return this.webViewWindow != null; } }
    /// <summary>
    /// A web view whose asset is still loading counts as open here, unlike IsWebViewOpened.
    /// </summary>
    public bool IsOpenWebView { get { return this.IsWebViewOpened || this.loadingWebViewWindow != null; } }
    /// <summary>
    /// While true, taps on the 3D mansion never zoom into a room. The tutorial holds it true except
    /// for the single step where the player picks a room.
    /// </summary>
    public bool IsDisableTapRoom { get; set; }
    public UI.Home.Mansion MansionUI { get { return this.mansionUI; } }
    /// <summary>
    /// The room currently chosen in the mansion UI. Callers handle null themselves, and
    /// coPlayAnimIn treats a null room as owner 0.
    /// </summary>
    public Mansion3d.MansionRoom CurrentRoom { get { return this.mansionUI.Current; } }
    public void DisableRoomInfo() { this.mansionUI.DisableRoomInfo(); }
    public void EnableRoomInfo() { this.mansionUI.EnableRoomInfo(); }
    public UI.Home.UITutorial Tutorial { get { return this.tutorialUI; } }

    // Info frame animation
    public Animator frameAnim;

    // frame Animation
    string lastAnimName;
    /// <summary>
    /// Raised by PlayAnimIn with close set and lowered when coPlayAnimIn starts the new IN clip;
    /// OnClicked rejects all clicks in between.
    /// </summary>
    bool frameAnimClosing;
    public bool IsFrameAnimClosing { get { return frameAnimClosing; } }
    public string LastFrameAnimName { get { return lastAnimName; } }

    /// <summary>
    /// Name prefix of the default frame animation used whenever the home page is shown again; Start
    /// resets it to Home.
    /// </summary>
    public static string HomeAnim = "Home";

    /// <summary>
    /// Frame animation states are named by prefix plus IN or OUT. The closing flag is raised here,
    /// synchronously, so clicks are blocked from this call on rather than from the coroutine's
    /// first step.
    /// </summary>
    public void PlayAnimIn(string name, bool close = false)
    {
        if (close)
            frameAnimClosing = true;

        StartCoroutine(coPlayAnimIn(name, close));
    }

    /// <summary>
    /// Waits for the current frame animation to finish before starting the new one, so two slides
    /// never overlap.
    /// </summary>
    IEnumerator coPlayAnimIn(string name, bool close)
    {
        if (frameAnim != null)
        {
            if (close)
            {
                this.PlayAnimOut();
                // Waiting one frame lets the OUT state started by PlayAnimOut become the
                // animator's current state. Polling at once could still see the previous, already
                // finished state and move on immediately.
                yield return null;
            }

            // normalizedTime reaches 1 once a state has played through once, so this waits out
            // either the OUT clip or whatever state was playing.
            yield return new WaitUntil(() => frameAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f);
        }

        frameAnimClosing = false;

        frameAnim.Play(name + "IN");
        lastAnimName = name;
        PlaySound(SoundId.SE_0090_SlideUI);

        // The room detail frame adapts its footer to the selected room. Owner 0 means no character
        // lives there, so makeover and the screenshot button are disabled.
        if (name == "MansionDetail")
        {
            yield return null;

            if (this.tutorialUI == null)
            {
                var ownerId = this.CurrentRoom != null ? this.CurrentRoom.OwnerId : 0UL;
                this.uiFooter.EnableMakeoverButton(ownerId != 0UL);
                // Example: owner 0 disables makeover and plays in, while any nonzero owner enables
                // makeover and plays change.
                this.uiFooter.charaChangeButtonAnim.Play(ownerId > 0 ? "change" : "in");
                // The favorite toggle shows ON only when the room owner equals the player's
                // favorite character id.
                if (this.favoriteButtonAnim != null)
                    this.favoriteButtonAnim.Play((ownerId == ResourceManager.PlayerData.FavoriteCharaID) ? "ON" : "OFF");
                this.mansionUI.ActivateScreenshotButton(ownerId != 0UL);
            }
            else
                this.uiFooter.EnableFavoriteButton(false);
        }
    }

    /// <summary>
    /// Plays the OUT clip of the last IN animation and forgets its name, so a second call does
    /// nothing until another IN is played.
    /// </summary>
    public void PlayAnimOut()
    {
        if (lastAnimName != null)
        {
            frameAnim.Play(lastAnimName + "OUT");
            lastAnimName = null;
            PlaySound(SoundId.SE_0090_SlideUI);
        }
    }

    /// <summary>
    /// Jumps straight to a full state name with no IN or OUT suffix and no sound. The tutorial
    /// passes normalizedTime 1 to show an OUT state already finished.
    /// </summary>
    public void PlayAnim(string name, float normalizedTime = float.NegativeInfinity)
    {
        frameAnim.Play(name, 0, normalizedTime);
        lastAnimName = name;
    }

    /// <summary>
    /// True when built-in assets were not yet ready as Start began. PostInit uses it to choose
    /// between a normal fade-in and starting the tutorial.
    /// </summary>
    public bool IsFirstScene { get; private set; }
    /// <summary>
    /// Set by setReady once cue sheets have loaded and the fade has settled; the login bonus and
    /// web view coroutines wait on it.
    /// </summary>
    public bool IsReady { get; private set; }

    /// <summary>
    /// Which overlay panel currently replaces the normal home frame. Back in OnClicked dispatches
    /// on it, and new panels open only while it is None.
    /// </summary>
    enum SubWindowType
    {
        None = 0,
        FurnitureList,
        CharacterList,
        CharacterDetail,
        FurnitureShop,
        FriendRoom,
    }

    public bool IsSubWindow { get { return this.subWindow != SubWindowType.None; } }
    public bool IsShop { get { return this.subWindow == SubWindowType.FurnitureShop; } }
    public bool IsFriendRoom { get { return this.subWindow == SubWindowType.FriendRoom; } }
    SubWindowType subWindow = SubWindowType.None;
    /// <summary>
    /// 3D rooms created for the furniture shop and for friend or guest visits. Each is placed under
    /// the mansion while its panel is open and destroyed when the panel closes.
    /// </summary>
    Mansion3d.MansionRoom shopRoom = null;
    Mansion3d.MansionRoom tempRoom = null;
    enum VisitType
    {
        Friend = 0,
        Guest,
    }
    /// <summary>
    /// Friend visits start from the friend list page, while guest visits start from the footer
    /// guest button and add a transition and cut-ins.
    /// </summary>
    VisitType visitType = VisitType.Friend;
    public WebApiManager.VisitPlayer visitPlayer { get; set; }
    public WebApiManager.VisitPlayerRoom visitPlayerRoom { get; set; }
    public RewardInfo visitReward { get; set; }
    /// <summary>
    /// Guards the visit entry paths, both Main_Tick's friend-room branch and openGuestRoom, while a
    /// visit is being built. openFriendRoom clears it when setup finishes.
    /// </summary>
    bool isVisit;

    UI.Home.PageBase current;
    /// <summary>
    /// Swaps the visible page. The outgoing page is either destroyed and dropped from objs and
    /// coLoadPage, so its next selection reloads it, or hidden and told through Leave. The incoming
    /// page must already be in objs.
    /// </summary>
    void setCurrent(UI.Home.PageId id)
    {
        // Current
        if (current != null)
        {
            if (current.DiscardCache)
            {
                GameObject.Destroy(this.objs[this.currentId].gameObject, 0f);
                this.objs.Remove(this.currentId);
                this.coLoadPage.Remove(this.currentId);
            }
            else
            {
                current.SetActive(false);
                current.Leave();
            }
        }

        // The dictionary indexer throws when id was never loaded; every caller loads the page or
        // checks objs first.
        current = this.objs[id];
        current.SetActive(true);

        // The 3D mansion stays active only while the Mansion page is current and is hidden for
        // every other page.
        if (this.mansion3d)
            this.mansion3d.SetActive((id == UI.Home.PageId.Mansion), true);

        // Saved
        current.Previous = this.currentId;
        this.currentId = id;
    }

    UI.Home.PageId currentId;
    public UI.Home.PageId CurrentId { get { return this.currentId; } }
    public UI.Home.PageBase Current { get { return this.current; } }

    /// <summary>
    /// Holds 1 after RegisterNextPage with reload, -1 for the pass after the current page was
    /// discarded, and 0 otherwise; Main_Tick interprets each value.
    /// </summary>
    public int Reload { get; private set; }
    /// <summary>
    /// Only writes the request into the current page's Selected. Nothing moves until Main_Tick sees
    /// current.IsSelected and starts the transition out.
    /// </summary>
    public void RegisterNextPage(UI.Home.PageId id, bool reload = false) { this.current.Selected = id; this.Reload = reload ? 1 : 0; }

    public bool IsTouchedScreeshotButton { get; set; } 
    public bool IsTouchedBeneButton { get; set; }  

    public static bool IsWebApi { get; private set; }
    /// <summary>
    /// Taken from the app client's clock when this scene awakes.
    /// </summary>
    public DateTime CheckInTime { get; private set; }

    /// <summary>
    /// Progress counter for Setup_Tick. Steps 0 and 1 cover login bonuses, 10 to 12 the news web
    /// view, and 20 and 21 the floor-upgrade notice. At 100 or more, setup may leave for Opdemo or
    /// Main.
    /// </summary>
    int setupStep;
    /// <summary>
    /// For each page, the coroutine that loaded it. An entry means the page is loaded or loading,
    /// which stops Main_Tick from starting a second load that would make objs.Add throw on a
    /// duplicate key.
    /// </summary>
    Dictionary<UI.Home.PageId, Coroutine> coLoadPage = new Dictionary<UI.Home.PageId, Coroutine>();
    /// <summary>
    /// Loaded page components by id; a page appears here only after its prefab has been
    /// instantiated.
    /// </summary>
    Dictionary<UI.Home.PageId, UI.Home.PageBase> objs = new Dictionary<UI.Home.PageId, UI.Home.PageBase>();

    protected override void Awake()
    {
        base.Awake();

        // Releases assets no longer referenced before this scene loads its own.
        Resources.UnloadUnusedAssets();

        IsWebApi = true;
        CheckInTime = AppClient.CurrentDateTime;

        UI.Home.Mansion.ResetTalkPattern();
    }

    /// <summary>
    /// Loads everything the scene needs before the base Start runs: built-in assets in the
    /// background, the fade object, button listeners, player and master data, the optional tutorial
    /// overlay, the first page and the icon prefabs. The first page depends on tutorial progress
    /// and on whether the previous scene was the puzzle scene.
    /// </summary>
    protected override IEnumerator Start()
    {
        // Instance is assigned before any yield, so pages and windows created below can already
        // reach the scene.
        Instance = this;
        IsFirstScene = !ResourceManager.IsBuiltInAssetReady;
        this.lastSceneName = Engine.SceneName;

        var coLoad = new List<Coroutine>();
        // Started now but only awaited at the end, together with the icon loads.
        coLoad.Add(base.StartCoroutine(ResourceManager.Instance.CoSetupBuiltIn(false)));

        // Change Scene FadeObject
        this.fadeEx = GameObject.Instantiate<GameObject>(fadeExPrefab);
        // TransitionCtl animates the fade object created from fadeExPrefab.
        transitionCtl_ = new TransitionCtl(this.fadeEx.transform);

        // Scale 16:9
        if (ScreenManager.IsOver_16_9())
        {
            // When ScreenManager.IsOver_16_9 is true, header and footer are pushed outward by
            // scaling their local y. Example: a header at y 400 moves to about 449.9, and a footer
            // at -400 moves to about -449.9.
            var rate = 1.1247803f;

            var pos = this.headerRoot.localPosition;
            pos.y *= rate;
            this.headerRoot.localPosition = pos;

            pos = this.footerRoot.localPosition;
            pos.y *= rate;
            this.footerRoot.localPosition = pos;
        }

        TransitionCtl.SetFadeRoot(fadeRoot);

        StartCoroutine(ChangePaper(AppClient.AppOptions.Paper));

        // The true argument includes inactive buttons, so panels hidden at start still receive
        // listeners.
        headerBtn = this.headerRoot.GetComponentsInChildren<Button>(true);
        this.SetListener(headerBtn);

        footerBtn = this.footerRoot.GetComponentsInChildren<Button>(true);
        this.SetListener(footerBtn);

        // Page selection below reads player and tutorial data, so it waits for both data sets.
        yield return new WaitUntil(() => ResourceManager.IsMasterDataReady && ResourceManager.IsPlayerDataReady);

        // Any tutorial step short of Completed loads the tutorial overlay, blocks room taps and
        // hides the diamond purchase button until the tutorial ends.
        if (AppClient.AppOptions.TutorialStep != (int)UI.Home.UITutorial.StepId.Completed)
        {
            var res = ResourceManager.LoadAssetAsync<GameObject>("UITutorial");
            yield return new WaitUntil(() => res.IsDone);

            var obj = GameObject.Instantiate<GameObject>(res.GetAsset<GameObject>(), null, false);

            this.tutorialUI = obj.GetComponent<UI.Home.UITutorial>();
            this.IsDisableTapRoom = true;
            this.uiHeader.EnableDiaPurchaseButton(false);
        }

        // normalizedTime 1 jumps to the end of the home OUT clip, so the frame starts hidden and
        // setup can slide it in later.
        this.frameAnim.Play("HomeOUT", 0, 1f);
        HomeAnim = "Home";

        this.coLoadPage = new Dictionary<UI.Home.PageId, Coroutine>();
        // battle3Result marks a return from the third tutorial battle. done stays false when the
        // tutorial step needs the normal page choice below.
        bool battle3Result = false;
        bool done = false;

        if (this.tutorialUI != null)
        {
            // A tutorial gacha that has already been decided moves on to the third battle step
            // instead of repeating the gacha.
            if (AppClient.AppOptions.TutorialStep == (int)UI.Home.UITutorial.StepId.Gacha && AppClient.IsTutorialGashaDecided)
                this.tutorialUI.SetStep(UI.Home.UITutorial.StepId.Battle3);

            // Coming back from the puzzle scene advances the tutorial by one battle step. After
            // the third battle only the flag is set, so its result page can be shown.
            if (this.lastSceneName == "PuzzleScene")
            {
                switch ((UI.Home.UITutorial.StepId)AppClient.AppOptions.TutorialStep)
                {
                    case UI.Home.UITutorial.StepId.Battle1:
                        this.tutorialUI.SetStep(UI.Home.UITutorial.StepId.Battle2);
                        break;
                    case UI.Home.UITutorial.StepId.Battle2:
                        this.tutorialUI.SetStep(UI.Home.UITutorial.StepId.Gacha);
                        break;
                    case UI.Home.UITutorial.StepId.Battle3:
                        battle3Result = true;
                        break;
                }
            }

            done = true;
            // Each listed step either loads and shows its single page, or leaves for the puzzle
            // scene through GotoTutorialPuzzle. Unlisted steps fall through to the non-tutorial
            // branch.
            switch ((UI.Home.UITutorial.StepId)AppClient.AppOptions.TutorialStep)
            {
                case UI.Home.UITutorial.StepId.Start:
                    yield return new WaitUntil(() => ResourceManager.IsMasterDataReady);
                    // The coroutine is stored in coLoadPage before it is awaited; that entry is
                    // how Main_Tick later knows this page exists.
                    this.coLoadPage.Add(UI.Home.PageId.Opdemo, this.loadPageOpdemo());
                    yield return this.coLoadPage[UI.Home.PageId.Opdemo];
                    this.setCurrent(UI.Home.PageId.Opdemo);
                    break;
                case UI.Home.UITutorial.StepId.Battle1:
                case UI.Home.UITutorial.StepId.Battle2:
                    // No page is made current on this path.
                    this.GotoTutorialPuzzle();
                    break;
                case UI.Home.UITutorial.StepId.Gacha:
                    this.coLoadPage.Add(UI.Home.PageId.CharacterGacha, this.loadPageCharacterGacha());
                    yield return this.coLoadPage[UI.Home.PageId.CharacterGacha];
                    this.setCurrent(UI.Home.PageId.CharacterGacha);
                    break;
                case UI.Home.UITutorial.StepId.Battle3:
                    // Without a fresh battle result the third battle starts; with one, its result
                    // page is shown.
                    if (!battle3Result)
                        this.GotoTutorialPuzzle();
                    else
                    {
                        this.coLoadPage.Add(UI.Home.PageId.BattleResult, this.loadPageBattleResult());
                        yield return this.coLoadPage[UI.Home.PageId.BattleResult];
                        this.setCurrent(UI.Home.PageId.BattleResult);
                    }
                    break;
                case UI.Home.UITutorial.StepId.Mansion:
                    this.coLoadPage.Add(UI.Home.PageId.Mansion, this.loadPageMansion());
                    yield return this.coLoadPage[UI.Home.PageId.Mansion];
                    this.setCurrent(UI.Home.PageId.Mansion);
                    break;
                default:
                    done = false;
                    break;
            }
        }

        // Normal flow: after a finished battle the result page opens, otherwise the mansion page.
        if (!done)
        {
            if (this.lastSceneName == "PuzzleScene")
            {
                // A missing last result counts as a result to show. Only a retired battle returns
                // straight to the mansion, under a black loading screen.
                this.isBattleResult = ResourceManager.PlayerData.LastBattleResult == null || !ResourceManager.PlayerData.LastBattleResult.IsRetire;
                if (!this.isBattleResult)
                    UIManager.FadeController.StartState(UI.FadeController.EState.BlackAndLoading, false);
            }

            // isBattleResult stays false unless the previous scene was the puzzle scene.
            if (this.isBattleResult)
            {
                this.coLoadPage.Add(UI.Home.PageId.BattleResult, this.loadPageBattleResult());
                yield return this.coLoadPage[UI.Home.PageId.BattleResult];
                this.setCurrent(UI.Home.PageId.BattleResult);
            }
            else
            {
                this.coLoadPage.Add(UI.Home.PageId.Mansion, this.loadPageMansion());
                yield return this.coLoadPage[UI.Home.PageId.Mansion];
                this.setCurrent(UI.Home.PageId.Mansion);
            }
        }

        // Seven icon prefabs load in parallel. Waiting on each coroutine in turn still ends only
        // when all of them, and the built-in setup, have finished.
        this.iconPrefabs = new Dictionary<string, GameObject>();
        coLoad.Add(base.StartCoroutine(this.loadIconPrefab("CharacterIconM")));
        coLoad.Add(base.StartCoroutine(this.loadIconPrefab("CharacterIconS")));
        coLoad.Add(base.StartCoroutine(this.loadIconPrefab("CharacterListIcon")));
        coLoad.Add(base.StartCoroutine(this.loadIconPrefab("CharacterSelectIcon")));
        coLoad.Add(base.StartCoroutine(this.loadIconPrefab("CharacterBondsIcon")));
        coLoad.Add(base.StartCoroutine(this.loadIconPrefab("FurnitureIcon")));
        coLoad.Add(base.StartCoroutine(this.loadIconPrefab("FurnitureShopIcon")));

        var len = coLoad.Count;
        for (int i = 0; i < len; i++)
            yield return coLoad[i];

        SocialPlatform.AutoSignIn();

        // The base Start runs last, after all scene content exists.
        yield return base.Start();
    }

    /// <summary>
    /// Clears the static reference so the static accessors stop reaching a destroyed scene.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Deactivating the object stops its coroutines, so the stored tutorial enumerator is started
    /// again here and continues from its last yield.
    /// </summary>
    void OnEnable()
    {
        if (this.coTutorial != null)
            this.coTutorialProc = StartCoroutine(this.coTutorial);
    }

    /// <summary>
    /// Runs the fade, canvas and audio setup, then builds the state machine. A scene entered
    /// normally fades in, while the first scene starts the tutorial instead, unless a tutorial
    /// coroutine already exists.
    /// </summary>
    protected override void PostInit()
    {
        // A screen left fully black is first reset to the None state.
        if (UIManager.FadeController.CurrentState == UI.FadeController.EState.Black)
            UIManager.FadeController.StartState(UI.FadeController.EState.None, true);

        if (!this.IsFirstScene)
            UIManager.FadeController.StartState(UI.FadeController.EState.FadeIn, true);
        else
        {
            // Tutorial
            if (this.tutorialUI != null && this.coTutorial == null && this.coTutorialProc == null)
                this.coTutorialProc = StartCoroutine(this.tutorialProc());
        }

        // Assigns the UI camera when the scene canvas has none, and places the base and fade
        // canvases on their own sorting layers.
        var canvas = GetComponent<Canvas>();
        if (canvas.worldCamera == null)
            canvas.worldCamera = Engine.UiCamera;

        Canvas c = baseRoot.parent.GetComponent<Canvas>();
        if (c != null)
            c.sortingLayerID = SortingLayerID.UiOverlay;

        c = fadeRoot.GetComponent<Canvas>();
        if (c != null)
            c.sortingLayerID = SortingLayerID.UiFadeEx;

        this.loadCueSheet();

        // State
        this.stateMachine = base.gameObject.AddComponent<StateMachine>();
        // The state count comes from the State enum's member names, so every new State member must
        // also be registered below.
        this.stateMachine.Reset(Enum.GetNames(typeof(State)).Length);
        this.stateMachine.RegisterState((int)State.Setup, State.Setup.ToString(), Setup_Enter, Setup_Tick, Setup_Exit);
        this.stateMachine.RegisterState((int)State.Opdemo, State.Opdemo.ToString(), Opdemo_Enter, Opdemo_Tick, Opdemo_Exit);
        this.stateMachine.RegisterState((int)State.Main, State.Main.ToString(), Main_Enter, Main_Tick, Main_Exit);
        this.stateMachine.RegisterState((int)State.End, State.End.ToString(), End_Enter, End_Tick, End_Exit);

        // Readiness is signalled later by the coroutine; nothing here waits for it.
        StartCoroutine(this.setReady());

        this.uiHeader.ActivateBeneCountTicker(false, true);
    }

    /// <summary>
    /// Waits for cue sheets to load and the fade to end, then marks the scene ready and picks music
    /// for the current page. A tune that is already playing is left running rather than restarted.
    /// </summary>
    IEnumerator setReady()
    {
        yield return new WaitUntil(() => !EngineSingleton<CriAudioManager>.Instance.IsLoadingCueSheets);
        yield return new WaitUntil(() => UIManager.FadeController.CurrentState == UI.FadeController.EState.None);

        IsReady = true;

        // Result pages play a win or loss tune based on the last battle result, and the opening
        // demo keeps whatever is playing. Every other page uses the main tune.
        switch (this.CurrentId)
        {
            case UI.Home.PageId.BattleResult:
            case UI.Home.PageId.BattleResultUnit:
                // A null last result leaves the music unchanged.
                var result = ResourceManager.PlayerData.LastBattleResult;
                if (result != null)
                {
                    if (result.IsVictory)
                    {
                        if (EngineSingleton<CriAudioManager>.Instance.LastPlayedBGM != SoundId.BGM_04_Result)
                        {
                            this.StopBGM();
                            this.PlayBGM(SoundId.BGM_04_Result);
                        }
                    }
                    else
                    {
                        if (EngineSingleton<CriAudioManager>.Instance.LastPlayedBGM != SoundId.BGM_10_ResultLose)
                        {
                            this.StopBGM();
                            this.PlayBGM(SoundId.BGM_10_ResultLose);
                        }
                    }
                }
                break;
            case UI.Home.PageId.Opdemo:
                break;
            default:
                if (EngineSingleton<CriAudioManager>.Instance.LastPlayedBGM != SoundId.BGM_02_Main)
                {
                    this.StopBGM();
                    this.PlayBGM(SoundId.BGM_02_Main);
                }
                break;
        }
    }

    /// <summary>
    /// Chooses the frame animation shown when Setup ends: the gacha frame in the tutorial gacha
    /// step, none for the third tutorial battle, the tutorial mansion step or a battle result, and
    /// the home frame otherwise. The empty branches leave the frame hidden as Start set it.
    /// </summary>
    void playAnimIn()
    {
        if (this.tutorialUI != null && this.tutorialUI.IsGacha)     // Tutorial
            this.PlayAnimIn("CharacterGasya");
        else if (this.tutorialUI != null && this.tutorialUI.IsBattle3)     // Tutorial
            ;
        else if (this.tutorialUI != null && this.tutorialUI.IsMansion)     // Tutorial
            ;
        else if (this.isBattleResult)     // Battle3
            ;
        else
            this.PlayAnimIn(HomeAnim);
    }

    // Load
    Coroutine loadPageOpdemo() { return StartCoroutine(this.loadPage<UI.Home.OpCutScene>(UI.Home.PageId.Opdemo)); }
    /// <summary>
    /// Each loader starts its coroutine at once and returns the Coroutine handle that coLoadPage
    /// stores and callers can wait on.
    /// </summary>
    Coroutine loadPageMansion() { return StartCoroutine(this.loadPage<UI.Home.Mansion>(UI.Home.PageId.Mansion)); }
    Coroutine loadPageBattleResult() { return StartCoroutine(this.loadPage<UI.Home.BattleResult>(UI.Home.PageId.BattleResult)); }
    Coroutine loadPageBattleResultUnit() { return StartCoroutine(this.loadPage<UI.Home.BattleResultUnit>(UI.Home.PageId.BattleResultUnit)); }
    Coroutine loadPageBattlePrepare() { return StartCoroutine(this.loadPage<UI.Home.BattlePrepare>(UI.Home.PageId.BattlePrepare)); }
    Coroutine loadPageCharacterSelect() { return StartCoroutine(this.loadPage<UI.Home.CharacterSelect>(UI.Home.PageId.CharacterSelect)); }
    Coroutine loadPageCharacterGacha() { return StartCoroutine(this.loadPage<UI.Home.CharacterGacha>(UI.Home.PageId.CharacterGacha)); }
    Coroutine loadPageFurnitureGacha() { return StartCoroutine(this.loadPage<UI.Home.FurnitureGacha>(UI.Home.PageId.FurnitureGacha)); }
    Coroutine loadPageHelp() { return StartCoroutine(this.loadPage<UI.Home.Help>(UI.Home.PageId.Help)); }
    Coroutine loadPageOther() { return StartCoroutine(this.loadPage<UI.Home.Other>(UI.Home.PageId.Other)); }
    Coroutine loadPageFriendList() { return StartCoroutine(this.loadPage<UI.Home.FriendList>(UI.Home.PageId.FriendList)); }
    Coroutine loadPageFriendApply() { return StartCoroutine(this.loadPage<UI.Home.FriendApply>(UI.Home.PageId.FriendApply)); }

    /// <summary>
    /// Maps a page id to its prefab name and loads it. The Mansion page also loads the 3D mansion
    /// in parallel and prepares its cut-in. An id with no case loads nothing, so objs never gains
    /// it.
    /// </summary>
    IEnumerator loadPage<T>(UI.Home.PageId pageId) where T : UI.Home.PageBase
    {
        string name = null;
        switch (pageId)
        {
            case UI.Home.PageId.Mansion:
                var coLoad = new List<Coroutine>();
                coLoad.Add(base.StartCoroutine(this.loadPage<T>("Mansion03", pageId)));
                coLoad.Add(base.StartCoroutine(this.loadMansion()));
                var len = coLoad.Count;
                for (int i = 0; i < len; i++)
                    yield return coLoad[i];

                // The cast succeeds because the Mansion case instantiates UI.Home.Mansion through
                // T. mansionUI then backs CurrentRoom and the room buttons.
                this.mansionUI = this.objs[pageId] as UI.Home.Mansion;
                yield return this.mansionUI.SetupCutIn();

                break;
            case UI.Home.PageId.Opdemo: name = "OPdemo"; break;
            case UI.Home.PageId.BattleResult: name = "Result"; break;
            case UI.Home.PageId.BattleResultUnit: name = "ResultUnitLevelUP"; break;
            case UI.Home.PageId.CharacterSelect: name = "CharacterSelect02"; break;
            case UI.Home.PageId.BattlePrepare: name = "BattlePreparation"; break;
            case UI.Home.PageId.CharacterGacha: name = "CharacterGasya"; break;
            case UI.Home.PageId.FurnitureGacha: name = "FurnitureGasya"; break;
            case UI.Home.PageId.Help: name = "Help"; break;
            case UI.Home.PageId.Other: name = "Other"; break;
            case UI.Home.PageId.FriendList: name = "FriendList"; break;
            case UI.Home.PageId.FriendApply: name = "FriendApplyApprove"; break;
        }

        if (name != null)
            yield return this.loadPage<T>(name, pageId);
    }

    /// <summary>
    /// Waits for the asset, instantiates it inactive and registers its T component. Dictionary.Add
    /// throws if pageId is already present, so callers go through coLoadPage first.
    /// </summary>
    IEnumerator loadPage<T>(string name, UI.Home.PageId pageId) where T : UI.Home.PageBase
    {
        var res = ResourceManager.LoadAssetAsync<GameObject>(name);
        yield return new WaitUntil(() => res.IsDone);

        // The opening cut-scene is created at the scene root, outside this object; every other
        // page becomes a child of the scene object.
        var t = (pageId != UI.Home.PageId.Opdemo) ? this.transform : null;
        var obj = GameObject.Instantiate<GameObject>(res.GetAsset<GameObject>(), t, false);
        // Pages stay inactive until setCurrent shows them.
        obj.SetActive(false);
        this.objs.Add(pageId, obj.GetComponent<T>());
    }

    /// <summary>
    /// Loads the 3D mansion prefab for the current floor count and waits until it reports ready.
    /// While loadingMansion is non-null, OnClicked ignores buttons and Main_Tick skips all input.
    /// </summary>
    IEnumerator loadMansion()
    {
        // The tutorial always uses one floor. Example: outside the tutorial with FloorCount[0] of
        // 3, the asset name is MansionSceneRoot_3F.
        var floors = (this.tutorialUI != null) ? 1 : AppClient.AppOptions.FloorCount[0];
        loadingMansion = ResourceManager.LoadAssetAsync<GameObject>(string.Format("MansionSceneRoot_{0}F", floors));
        yield return new WaitUntil(() => loadingMansion.IsDone);

        var obj = GameObject.Instantiate<GameObject>(loadingMansion.GetAsset<GameObject>());
        this.mansion3d = obj.GetComponent<MansionScene>();

        yield return new WaitUntil(() => this.mansion3d.IsReady);
        loadingMansion = null;
    }

    /// <summary>
    /// Destroys the 3D mansion so the next Mansion page load builds a new one.
    /// </summary>
    void unloadMansion()
    {
        GameObject.Destroy(this.mansion3d.gameObject);
        this.mansion3d = null;
    }

    /// <summary>
    /// FloorCount[0] is the count loadMansion builds, and FloorCount[1] the count last synced here.
    /// When they differ they are synced and saved, and a growth is announced first. Example: [0]=3
    /// and [1]=2 shows the upgrade text with 3, then sets [1] to 3; [0]=2 and [1]=3 only sets [1]
    /// to 2.
    /// </summary>
    IEnumerator expandMansionFloor(Action callback = null)
    {
        if (AppClient.AppOptions.FloorCount[0] != AppClient.AppOptions.FloorCount[1])
        {
            if (AppClient.AppOptions.FloorCount[0] > AppClient.AppOptions.FloorCount[1])
            {
                // The upgrade dialog appears only after any running fade has finished.
                yield return new WaitUntil(() => UIManager.FadeController.CurrentState == UI.FadeController.EState.None);

                var text = string.Format(ResourceManager.TextDatabase.GetCommonText("MansionUpgrade"), AppClient.AppOptions.FloorCount[0]);
                var info = new UI.DialogInfo(text, 1);
                EngineSingleton<AppClient>.Instance.OpenDialog(info, 0f, false);
                yield return new WaitUntil(() => EngineSingleton<AppClient>.Instance.IsDialogActive == false);
            }

            AppClient.AppOptions.FloorCount[1] = AppClient.AppOptions.FloorCount[0];
            AppClient.SaveOptions();
        }

        // The callback runs whether or not the floor count changed.
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Icon prefabs by asset name, filled during Start; GetCharacterIconObj returns null for a name
    /// not loaded yet.
    /// </summary>
    Dictionary<string, GameObject> iconPrefabs;
    IEnumerator loadIconPrefab(string name)
    {
        // A name already present is polled until its prefab is non-null, while a new name is
        // loaded and stored.
        if (this.iconPrefabs.ContainsKey(name))
        {
            while (this.iconPrefabs[name] == null)
                yield return null;
        }
        else
        {
            string filename = name;
            var res = ResourceManager.LoadAssetAsync<GameObject>(filename);
            yield return new WaitUntil(() => res.IsDone);
            this.iconPrefabs[name] = res.GetAsset<GameObject>();
        }
    }

    public GameObject GetCharacterIconObj(string name)
    {
        GameObject obj;
        if (this.iconPrefabs.TryGetValue(name, out obj))
            return obj;

        return null;
    }

    // State
    string lastSceneName;

    public void Setup_Enter(StateMachine sm)
    {

    }

    /// <summary>
    /// Runs once the web API date request is done and walks setupStep through ordered phases.
    /// Example without login bonus, from the title scene: 0 jumps to 10 and opens news, 11 waits
    /// for the window, 12 waits for it to close, 20 starts the floor check, 21 waits for dialogs,
    /// and 100 reserves Main.
    /// </summary>
    public void Setup_Tick(StateMachine sm)
    {
        if (AppClient.ReqWebApiDate == AppClient.ReqWebApiDateState.Done)
        {
            // Login bonuses only pop up on the Mansion page outside the tutorial.
            if (WebApiManager.LoginBonusCount > 0 && this.tutorialUI == null && this.CurrentId == UI.Home.PageId.Mansion)
            {
                switch (this.setupStep)
                {
                    case 0:
                        this.coLoginBonus = StartCoroutine(this.procLoginBonus());
                        this.setupStep++;
                        break;
                    case 1:
                        // procLoginBonus clears coLoginBonus once every popup has been closed.
                        if (this.coLoginBonus == null)
                            this.setupStep = 10;
                        break;
                }
            }
            else if (this.setupStep < 10)
                this.setupStep = 10;

            if (this.setupStep >= 10 && this.setupStep < 20)
            {
                // News opens only when arriving from the title or download scene outside the
                // tutorial; otherwise the news phase is skipped.
                if (this.tutorialUI == null && (this.lastSceneName == "TitleScene" || this.lastSceneName == "DownloadScene"))
                {
                    switch (this.setupStep)
                    {
                        case 10:
                            OpenWebViewNewsTop();
                            this.setupStep++;
                            break;
                        case 11:
                            // Step 11 waits for the window to exist, because openWebViewWindow
                            // first waits for IsReady and an asset load.
                            if (this.webViewWindow != null)
                                this.setupStep++;
                            break;
                        case 12:
                            if (this.webViewWindow == null)
                                this.setupStep = 20;
                            break;
                    }
                }
                else
                    this.setupStep = 20;
            }
            else if (this.setupStep < 100)
            {
                switch (this.setupStep)
                {
                    case 20:
                        StartCoroutine(this.expandMansionFloor());
                        this.setupStep++;
                        break;
                    // Setup waits here until no dialog is active before choosing the next state.
                    case 21:
                        if (!EngineSingleton<AppClient>.Instance.IsDialogActive)
                            this.setupStep = 100;
                        break;
                }
            }
            else if (this.setupStep >= 100)
            {
                // The opening demo state is used only at the tutorial Start step with the Opdemo
                // page current.
                if (this.tutorialUI != null && this.tutorialUI.IsStart && this.currentId == UI.Home.PageId.Opdemo)
                    sm.ReserveState((int)State.Opdemo);
                else
                    sm.ReserveState((int)State.Main);
            }
        }
    }

    Coroutine coLoginBonus;
    /// <summary>
    /// Shows each login bonus flagged for popup, one at a time, waiting for each window to close;
    /// entries without the flag are skipped. coLoginBonus is cleared at the end so Setup_Tick can
    /// move on, and the callback runs last.
    /// </summary>
    IEnumerator procLoginBonus(Action callback = null)
    {
        yield return new WaitUntil(() => this.IsReady);

        for (int i = 0; i < WebApiManager.LoginBonusCount; i++)
        {
            var loginBonus = WebApiManager.LoginBonusState[i];
            if (!loginBonus.pop_up_flag)
                continue;

            yield return this.openLoginBonus(loginBonus.login_bonus_id);
            yield return new WaitUntil(() => this.loginBonusWindow == null);
        }

        this.coLoginBonus = null;
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Leaving Setup slides in the frame chosen by playAnimIn.
    /// </summary>
    public void Setup_Exit(StateMachine sm)
    {
        this.playAnimIn();
    }

    /// <summary>
    /// Starts the opening cut-scene page that Start made current.
    /// </summary>
    public void Opdemo_Enter(StateMachine sm)
    {
        if (this.tutorialUI != null && this.tutorialUI.IsStart)
        {
            var cutscene = this.current as UI.Home.OpCutScene;
            cutscene.Play();
        }
    }

    /// <summary>
    /// Once the cut-scene stops, this hides the frame instantly and fades to black with loading,
    /// and the exit step then starts the first tutorial battle.
    /// </summary>
    public void Opdemo_Tick(StateMachine sm)
    {
        var cutscene = this.current as UI.Home.OpCutScene;
        if (cutscene.IsPlaying)
            return;

        sm.ReserveState((int)State.Main);

        this.frameAnim.Play("HomeOUT", 0, 1f);    // Instant
        UIManager.FadeController.StartState(UI.FadeController.EState.BlackAndLoading, false);
    }

    /// <summary>
    /// GotoTutorialPuzzle reads the tutorial step from the app options to choose the enemy.
    /// </summary>
    public void Opdemo_Exit(StateMachine sm)
    {
        this.tutorialUI.SetStep(UI.Home.UITutorial.StepId.Battle1);
        this.GotoTutorialPuzzle();
    }

    /// <summary>
    /// Starts the bene counter in the header when the server reported any.
    /// </summary>
    public void Main_Enter(StateMachine sm)
    {
        if (WebApiManager.BeneCount > 0)
            this.uiHeader.ActivateBeneCountTicker(true, false);
    }

    /// <summary>
    /// Per-frame driver of the Main state. It updates the transition and handles back and taps
    /// while idle. When a transition out completes it discards, loads, waits for, shows and
    /// transitions in the selected page. Badges and the guest button are refreshed every frame
    /// regardless.
    /// </summary>
    public void Main_Tick(StateMachine sm)
    {
        TransitionCtl.Update();

        // Shop and visit panels handle only the back key here; taps and page changes are ignored
        // while either is open.
        if (this.IsShop || this.IsFriendRoom)
        {
            if (AppClient.IsBackButton())
                this.OnClicked(ButtonId.Back);
        }
        else if (this.loadingMansion != null)
        {
            // Waiting for the mansion to load.
        }
        else if (TransitionCtl.IsNone)
        {
            // The mansion tutorial starts from idle only once, while no tutorial coroutine exists
            // yet.
            if (this.tutorialUI != null && this.currentId == UI.Home.PageId.Mansion && this.coTutorial == null && this.coTutorialProc == null)    // Tutorial
                this.coTutorialProc = StartCoroutine(this.tutorialProc());
            else if (current.IsSelected)
            {
                // A page change waits until the menu window is closed, and battle uses the slower
                // transition out.
                if (this.menuWindow == null)
                {
                    if (this.current.Selected == UI.Home.PageId.Battle)
                        transitionCtl_.OutSlow();
                    else
                        transitionCtl_.Out();

                    this.PlayAnimOut();
                }
            }
            else if (!EngineSingleton<AppClient>.Instance.IsDialogActive)
            {
                // The back key closes the topmost open window in this fixed order. With none open
                // it acts as the Back button, except during the tutorial.
                if (AppClient.IsBackButton())
                {
                    if (this.storyCardWindow)
                        StartCoroutine(this.closeStoryCard());
                    else if (this.diaConfirmWindow)
                        StartCoroutine(this.closeDiaConfirm());
                    else if (this.purchaseWindow)
                        StartCoroutine(this.closePurchase());
                    else if (this.presentBoxWindow)
                        StartCoroutine(this.closePresentBox());
                    else if (this.challengeWindow)
                        StartCoroutine(this.closeChallenge());
                    else if (this.loginBonusWindow)
                        StartCoroutine(this.CloseLoginBonus());
                    else if (this.menuWindow)
                        this.CloseMenuWindow();
                    else if (this.tutorialUI == null)   // Tutorial
                        this.OnClicked(ButtonId.Back);
                }
                else
                {
                    // The mansion camera is fetched lazily, because the 3D mansion may finish
                    // loading after Main starts.
                    if (this.cam3d == null)
                        this.cam3d = MansionScene.Instance != null ? MansionScene.Instance.cam3d : null;      // SetupCam...

                    // A tap is a single touch that ends within 0.01 viewport units of where it
                    // began. Example: began at (0.500, 0.500) and ended at (0.505, 0.500) gives
                    // 0.005, so it counts; a drag to (0.52, 0.5) does not.
                    bool checkNoTouch = false;
                    if (Input.touchCount == 1)
                    {
                        if (Input.touches[0].phase == TouchPhase.Began)
                        {
                            this.touched = Engine.UiCamera.ScreenToViewportPoint(Input.mousePosition);
                            this.isOnGui = EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId);
                        }
                        else if (Input.touches[0].phase == TouchPhase.Ended)
                            checkNoTouch = true;
                    }

                    if (checkNoTouch)
                    {
                        // A touch that began over UI never selects a room; its end only clears the
                        // flag.
                        if (this.isOnGui)
                        {
                            this.isOnGui = false;
                        }
                        else if (!this.IsDisableTapRoom && this.cam3d != null)
                        {
                            var pos = Engine.UiCamera.ScreenToViewportPoint(Input.mousePosition);
                            if (Vector3.Distance(this.touched, pos) < 0.01f)
                            {
                                var ray = this.cam3d.camera.ScreenPointToRay(Input.mousePosition);
                                RaycastHit hit;
                                // The collider that is hit belongs to a child of the room object,
                                // so the room component is looked up on the hit object's parent.
                                if (Physics.Raycast(ray, out hit))
                                {
                                    var parent = hit.transform.parent;
                                    if (parent != null)
                                    {
                                        var room = parent.GetComponent<Mansion3d.MansionRoom>();
                                        // During the tutorial only the room with Id 101 can be
                                        // zoomed.
                                        if (room != null && !(this.tutorialUI != null && room.Id != 101))    // Tutorial
                                            this.mansionUI.Zoom(room);
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }
        else if (TransitionCtl.IsInCompleted)
        {
            // After a transition in, the tutorial starts if it is due; otherwise the page may open
            // its spot tutorial.
            TransitionCtl.Reset(false);

            if (this.tutorialUI != null && currentId == UI.Home.PageId.Mansion && this.coTutorial == null && this.coTutorialProc == null)    // Tutorial
                this.coTutorialProc = StartCoroutine(this.tutorialProc());
            else
                this.current.OpenSpotTutorial();
        }
        else if (TransitionCtl.IsOutCompleted)
        {
            // Battle leaves the scene. Once the frame animation has finished, End is reserved and
            // the screen goes black, and End_Tick then loads the puzzle scene.
            if (this.current.Selected == UI.Home.PageId.Battle)
            {
                if (this.frameAnim == null || this.frameAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
                {
                    sm.ReserveState((int)State.End);
                    UIManager.FadeController.StartState(UI.FadeController.EState.BlackAndLoading, false);
                }
            }
            else
            {
                if (this.current.Selected != UI.Home.PageId.None)
                {
                    // First reload pass: if the selected page is cached, the current page and its
                    // cache entries are dropped, and the mansion too when the current page is
                    // Mansion. Reload becomes -1, so the next frame loads the page without the
                    // mansion's fade gate.
                    if (this.Reload > 0)
                    {
                        if (this.coLoadPage.ContainsKey(this.current.Selected))
                        {
                            GameObject.Destroy(this.objs[this.currentId].gameObject, 0f);
                            this.objs.Remove(this.currentId);
                            this.coLoadPage.Remove(this.currentId);

                            if (this.currentId == UI.Home.PageId.Mansion)
                                this.unloadMansion();
                        }

                        this.Reload = -1;
                    }
                    else if (!this.coLoadPage.ContainsKey(this.current.Selected))
                    {
                        // Each selected page starts loading only once; its coLoadPage entry stops
                        // a second start on later frames while it loads.
                        switch (this.current.Selected)
                        {
                            case UI.Home.PageId.Mansion:
                                // A normal return to the mansion first raises the black loading
                                // screen. It starts that screen and retries next frame, waits
                                // until the fade is fully black, and only then loads;
                                // loadingScreen 0 then waits in the block below.
                                if (this.Reload == 0)
                                {
                                    if (!UIManager.LoadingWindow.IsActive)
                                    {
                                        UIManager.FadeController.StartState(UI.FadeController.EState.BlackAndLoading, false);
                                        break;
                                    }
                                    if (UIManager.FadeController.CurrentState != UI.FadeController.EState.Black)
                                        break;

                                    this.loadingScreen = 0;
                                }

                                this.coLoadPage.Add(UI.Home.PageId.Mansion, this.loadPageMansion());
                                break;
                            case UI.Home.PageId.CharacterSelect:
                                this.coLoadPage.Add(UI.Home.PageId.CharacterSelect, this.loadPageCharacterSelect());
                                break;
                            case UI.Home.PageId.BattlePrepare:
                                this.coLoadPage.Add(UI.Home.PageId.BattlePrepare, this.loadPageBattlePrepare());
                                break;
                            case UI.Home.PageId.BattleResultUnit:
                                this.coLoadPage.Add(UI.Home.PageId.BattleResultUnit, this.loadPageBattleResultUnit());
                                break;
                            case UI.Home.PageId.CharacterGacha:
                                this.coLoadPage.Add(UI.Home.PageId.CharacterGacha, this.loadPageCharacterGacha());
                                break;
                            case UI.Home.PageId.FurnitureGacha:
                                this.coLoadPage.Add(UI.Home.PageId.FurnitureGacha, this.loadPageFurnitureGacha());
                                break;
                            case UI.Home.PageId.Help:
                                this.coLoadPage.Add(UI.Home.PageId.Help, this.loadPageHelp());
                                break;
                            case UI.Home.PageId.Other:
                                this.coLoadPage.Add(UI.Home.PageId.Other, this.loadPageOther());
                                break;
                            case UI.Home.PageId.FriendList:
                                this.coLoadPage.Add(UI.Home.PageId.FriendList, this.loadPageFriendList());
                                break;
                            case UI.Home.PageId.FriendApply:
                                this.coLoadPage.Add(UI.Home.PageId.FriendApply, this.loadPageFriendApply());
                                break;
                        }

                        // Reload returns to 0 once a load has started, including the -1 pass.
                        if (this.Reload != 0)
                            this.Reload = 0;
                    }

                    // A loaded page is shown. The mansion also waits for its 3D scene, fades in
                    // (loadingScreen 1) and waits for the loading window to close (100) before
                    // switching.
                    if (this.objs.ContainsKey(this.current.Selected))
                    {
                        if (this.current.Selected == UI.Home.PageId.Mansion && this.loadingScreen < 100)
                        {
                            if (this.loadingScreen == 0)
                            {
                                if (this.mansion3d != null && this.mansion3d.IsReady)
                                {
                                    UIManager.FadeController.StartState(UI.FadeController.EState.FadeIn, false);
                                    this.loadingScreen = 1;
                                }
                            }
                            else if (!UIManager.LoadingWindow.IsActive)
                                this.loadingScreen = 100;
                        }
                        else
                        {
                            // From here current is the new page, so the Selected test further down
                            // reads the new page's own request.
                            this.setCurrent(this.current.Selected);
                            switch (this.currentId)
                            {
                                case UI.Home.PageId.Mansion:
                                    // In the tutorial mansion step the frame is left to
                                    // tutorialMansion.
                                    if (this.tutorialUI != null && this.tutorialUI.IsMansion)    // Tutorial
                                    {
                                    }
                                    else if (this.visitPlayerRoom != null)
                                    {
                                        // A set visitPlayerRoom means the page was left to visit a
                                        // friend's room. isVisit stops this from starting again on
                                        // later frames while the visit loads.
                                        if (isVisit)
                                            break;

                                        this.isVisit = true;
                                        this.subWindow = SubWindowType.FriendRoom;
                                        this.PlayAnimIn("FriendRoom", true);
                                        this.uiFooter.ActivateProfileButton(false);
                                        this.uiFooter.ActivateBeneButton(false);
                                        StartCoroutine(this.openFriendRoom());
                                    }
                                    else
                                    {
                                        // A plain return checks for floor growth, then shows
                                        // pending login bonuses, then slides in the home frame.
                                        StartCoroutine(this.expandMansionFloor(() =>
                                        {
                                            if (WebApiManager.LoginBonusCount > 0 && this.tutorialUI == null && this.CurrentId == UI.Home.PageId.Mansion)
                                                StartCoroutine(this.procLoginBonus(() => this.PlayAnimIn(HomeAnim)));
                                            else
                                                this.PlayAnimIn(HomeAnim);
                                        }));
                                    }

                                    // Returning from the gacha or level-up pages restarts the main
                                    // tune.
                                    switch (this.current.Previous)
                                    {
                                        case UI.Home.PageId.CharacterGacha:
                                        case UI.Home.PageId.BattleResultUnit:
                                            this.StopBGM();
                                            this.PlayBGM(SoundId.BGM_02_Main);
                                            break;
                                    }
                                    break;
                                case UI.Home.PageId.CharacterSelect:
                                    this.PlayAnimIn("CharacterSelect");
                                    break;
                                case UI.Home.PageId.BattlePrepare:
                                    this.PlayAnimIn("BattlePreparation");
                                    break;
                                case UI.Home.PageId.Battle:
                                    break;
                                case UI.Home.PageId.BattleResult:
                                    break;
                                case UI.Home.PageId.BattleResultUnit:
                                    break;
                                case UI.Home.PageId.CharacterGacha:
                                    this.PlayAnimIn("CharacterGasya");
                                    this.StopBGM();
                                    this.PlayBGM(SoundId.BGM_03_Gasha);
                                    break;
                                case UI.Home.PageId.FurnitureGacha:
                                    this.PlayAnimIn("FurnitureGasya");
                                    break;
                                case UI.Home.PageId.Help:
                                    this.PlayAnimIn("Help");
                                    break;
                                case UI.Home.PageId.Other:
                                    this.PlayAnimIn("Other");
                                    break;
                                case UI.Home.PageId.FriendList:
                                    this.PlayAnimIn("FriendList");
                                    break;
                                case UI.Home.PageId.FriendApply:
                                    this.PlayAnimIn("FriendApplyApprove");
                                    break;
                                default:
                                    this.PlayAnimIn(HomeAnim);
                                    break;
                            }
                        }
                    }
                }

                // With no further request pending, the scene transitions in unless the page is
                // still busy. Busy means a gacha cut-scene or gacha not ready, a character select
                // sub-window or page not ready, or a mansion with a visit or present box still
                // open.
                if (this.current.Selected == UI.Home.PageId.None)
                {
                    bool waiting = (this.currentId == UI.Home.PageId.CharacterGacha && (((UI.Home.CharacterGacha)this.current).IsCutScene || !this.current.IsReady)) ||
                        (this.currentId == UI.Home.PageId.CharacterSelect && (((UI.Home.CharacterSelect)this.current).IsOpenSubWindow || !this.current.IsReady)) ||
                        (this.currentId == UI.Home.PageId.Mansion && (this.visitPlayerRoom != null || this.presentBoxWindow != null));

                    if (!waiting)
                        transitionCtl_.In();
                }
            }
        }

        // Present
        if (WebApiManager.PresentBoxCount > 0)
        {
            // Badges are toggled only when their state changes, so the header is not touched every
            // frame.
            if (!this.uiHeader.IsActivePresentBadge)
                this.uiHeader.ActivatePresentBadge(true);
        }
        else if (this.uiHeader.IsActivePresentBadge)
            this.uiHeader.ActivatePresentBadge(false);

        // Challenge
        if (WebApiManager.ChallengeClearCount > 0)
        {
            if (!this.uiHeader.IsActiveChallengeBadge)
                this.uiHeader.ActivateChallengeBadge(true);
        }
        else if (this.uiHeader.IsActiveChallengeBadge)
            this.uiHeader.ActivateChallengeBadge(false);

        // Guest
        if (WebApiManager.GuestPlayer != null && WebApiManager.GuestPlayer.visit_public_id > 0L && this.lastAnimName == "Home")
        {
            // The guest button shows only while the home frame is up and a guest with a positive
            // public id exists. Calling ActivateGuestButton without an id hides it.
            if (!this.uiFooter.IsActivateGuestButton)
                this.uiFooter.ActivateGuestButton(WebApiManager.GuestPlayer.unit_id);
        }
        else if (this.uiFooter.IsActivateGuestButton)
            this.uiFooter.ActivateGuestButton();
    }

    public void Main_Exit(StateMachine sm)
    {
    }

    public void End_Enter(StateMachine sm)
    {
    }

    /// <summary>
    /// Waits until the fade started in Main_Tick reaches black, then loads the puzzle scene.
    /// </summary>
    public void End_Tick(StateMachine sm)
    {
        if (UIManager.FadeController.CurrentState == UI.FadeController.EState.Black)
            this.GotoPuzzle();
    }

    public void End_Exit(StateMachine sm)
    {

    }

    // Button
    public void OnClicked(ButtonId id)
    {
        // Every click is dropped while any window asset is loading, a furniture category change or
        // purchase is running, or the help dialog is up. The checks after this also require the
        // Main state, no closing frame, no dialog and no zoom in progress.
        if (this.loadingMansion != null || this.loadingStoryCard != null || this.loadingPurchase != null || this.loadingPresentBox != null ||
        this.loadingChallenge != null || this.loadingLoginBonus != null || this.loadingMenuWindow != null || this.loadingWebViewWindow != null ||
        this.loadingInfoWindow != null || this.loadingFriendRoom != null || this.loadingFurnitureShop != null || this.loadingFurnitureList != null ||
        this.loadingCharacterList != null || this.changingFurnitureCategory || this.buyingFurniture || this.IsActiveHelp)
            return;

        if (this.frameAnimClosing)
            return;

        if (this.stateMachine == null || this.stateMachine.CurrentStateId != (int)State.Main)
            return;

        if(EngineSingleton<AppClient>.Instance.IsDialogActive)
        {
            return;
        }

        // A zoom that has started but not yet finished also blocks clicks.
        if (this.cam3d != null && this.cam3d.IsZoom && !this.cam3d.IsZoomed)
            return;

        // Click sound id, cast to SoundId at the end. A value of -1 plays nothing, and some cases
        // swap in another id.
        int sound = 10;

        // The current page sees every click first, including clicks that are also handled below.
        if (this.current != null)
            this.current.OnClicked(id);

        switch (id)
        {
            case ButtonId.Plus:
                StartCoroutine(this.openPurchase(0));
                break;
            case ButtonId.HeartPlus:
                StartCoroutine(this.OpenRecoverStaminaWindow());
                break;
            case ButtonId.StoryCard:
                StartCoroutine(this.openStoryCard());
                break;
            case ButtonId.MenuWindow:
                StartCoroutine(this.openMenuWindow());
                break;
            case ButtonId.PresentBox:
                StartCoroutine(this.openPresentBox());
                break;
            case ButtonId.Challenge:
                StartCoroutine(openChallenge());
                break;
            case ButtonId.QuestionButton:
                // The help shown depends on which frame animation was last slid in.
                switch (this.lastAnimName)
                {
                    case "MansionDetail":
                        AppClient.SpotTutorial.OpenMansionRoom(this.transform);
                        break;
                    case "CharacterList":
                        AppClient.SpotTutorial.OpenRoomCharaSellect(this.transform);
                        break;
                    case "FurnitureList":
                        AppClient.SpotTutorial.OpenRoomDeco(this.transform);
                        break;
                    case "FurnitureShop":
                        AppClient.SpotTutorial.OpenShop(this.transform);
                        break;
                    case "FriendList":
                        AppClient.SpotTutorial.OpenFollowList(this.transform);
                        break;
                }
                break;
            case ButtonId.Back:
                // Back plays no click sound here, and the panel to close is chosen by subWindow.
                sound = -1;
                switch (this.subWindow)
                {
                    case SubWindowType.FurnitureList:
                        StartCoroutine(this.closeFurnitureList());
                        break;
                    case SubWindowType.CharacterList:
                        StartCoroutine(this.closeCharacterList());
                        break;
                    case SubWindowType.CharacterDetail:
                        // Back is ignored while the character select page has its own sub-window
                        // open.
                        if (((UI.Home.CharacterSelect)this.current).IsOpenSubWindow)    // Onwer change List
                            return;

                        this.subWindow = SubWindowType.None;
                        this.PlayAnimIn("CharacterSelect", true);
                        break;
                    case SubWindowType.FurnitureShop:
                        if (this.furnitureShop != null && this.furnitureShop.IsOpenDialog)
                            return;

                        StartCoroutine(this.closeFurnitureShop());
                        break;
                    case SubWindowType.FriendRoom:
                        StartCoroutine(this.closeFriendRoom());
                        break;
                    default:
                        // With no panel open, Back offers a return to title, but only on the
                        // Mansion page while the camera is not zoomed.
                        if (this.currentId == UI.Home.PageId.Mansion && !this.cam3d.IsZoom)
                            StartCoroutine(this.returnToTitle());
                        break;
                }
                break;
            case ButtonId.FurnitureShop:
                // New panels open only when no room info animation is playing and no other panel
                // is open. subWindow is set before the coroutine starts, so a second click is
                // refused.
                if (!this.mansionUI.uiRoomInfo.IsPlaying && !this.IsSubWindow)
                {
                    this.subWindow = SubWindowType.FurnitureShop;
                    this.PlayAnimIn("FurnitureShop", true);
                    StartCoroutine(this.openFurnitureShop());
                }
                break;
            case ButtonId.Makeover:
                // Makeover also needs a character in the room, and it hides that character while
                // furniture is edited.
                if (this.CurrentRoom.OwnerId > 0 && !this.mansionUI.uiRoomInfo.IsPlaying && !this.IsSubWindow)
                {
                    this.subWindow = SubWindowType.FurnitureList;
                    this.PlayAnimIn("FurnitureList", true);
                    this.mansionUI.AbortCutIn();
                    this.mansionUI.ActivateScreenshotButton(false);
                    this.CurrentRoom.ActivateCharacter(false);
                    StartCoroutine(this.openFurnitureList());
                }
                break;
            case ButtonId.CharaChange:
                if (!this.mansionUI.uiRoomInfo.IsPlaying && !this.IsSubWindow)
                {
                    this.subWindow = SubWindowType.CharacterList;
                    this.PlayAnimIn("CharacterList", true);
                    this.mansionUI.AbortCutIn();
                    this.mansionUI.ActivateScreenshotButton(false);
                    StartCoroutine(this.openCharacterList());
                }
                break;
            case ButtonId.Place:
                // Place commits whichever list is open, checking the character list first.
                if (this.characterChange != null)
                    StartCoroutine(this.changeOwner());
                else if (this.furnitureChange != null)
                {
                    this.furnitureChange.ChangeFurnitures();
                    StartCoroutine(this.closeFurnitureList());
                }
                break;
            case ButtonId.SwitchItem:
            case ButtonId.Buy:
                break;
            case ButtonId.Character:
            case ButtonId.Setup:
            case ButtonId.CharDetail:
            case ButtonId.CharProfile:
            case ButtonId.Gacha:
            case ButtonId.CharacterGacha:
            case ButtonId.FurnitureGacha:
                break;
            case ButtonId.SpecificCommercialTransactions:
                string url = UI.Home.Other.SpecifiedCommercialTransactionsActURL;
                OpenWebViewWindow(url, ResourceManager.TextDatabase.GetCommonText("OptionalMenuButtonSCTLaw"));
                break;
            case ButtonId.Battle:
                // In the tutorial, Battle goes straight to battle preparation instead of the story
                // card list.
                if (this.tutorialUI != null)  // Tutorial
                    this.RegisterNextPage(UI.Home.PageId.BattlePrepare);
                else
                    StartCoroutine(this.openStoryCard());
                break;
            case ButtonId.BattleStart:
                sound = 20;
                break;
            case ButtonId.BattleBanner:
                sound = -1;
                break;
            case ButtonId.BattleNext:
            case ButtonId.BattleOk:
            case ButtonId.BattleReturn:
            case ButtonId.FriendList:
            case ButtonId.FriendApply:
                break;
            case ButtonId.ProfileButton:
                sound = -1;
                // The profile opens only inside a friend room.
                if (this.friendRoom != null)
                    StartCoroutine(this.friendRoom.OpenProfileWindow());
                break;
            case ButtonId.BeneButton:
                sound = -1;
                break;
            case ButtonId.FavoriteButton:
                sound = 1270;
                StartCoroutine(this.setFavorite());
                break;
            case ButtonId.GuestButton:
                StartCoroutine(this.openGuestRoom());
                break;
            case ButtonId.ShareButton:
            case ButtonId.SaveImageButton:
                break;
        }

        if (sound >= 0)
            PlaySound((SoundId)sound);
    }

    /// <summary>
    /// Sends a bene to the visited room and does nothing outside a friend room.
    /// </summary>
    public void Bene()
    {
        if (this.friendRoom == null)
            return;

        PlaySound(SoundId.SE_1270_Favorite);
        StartCoroutine(this.friendRoom.Bene());
    }

    /// <summary>
    /// Marks the current room's character as favorite on the server. On success it reloads the
    /// favorite and player data and switches the button to ON. A failed request changes nothing,
    /// and empty rooms are ignored.
    /// </summary>
    IEnumerator setFavorite()
    {
        if (this.CurrentRoom.OwnerId > 0)
        {
            WebApiManager.ApiBase webApi = WebApiManager.StartApiUnitFavorite(this.CurrentRoom.OwnerId);
            yield return new WaitUntil(() => webApi.IsDone);

            if (webApi.StatusCode != WebApiStatus.OK)
                yield break;

            AppClient.LoadPlayerUnitFavorite(this.CurrentRoom.OwnerId);
            AppClient.LoadPlayerData(ResourceManager.PlayerData);
            if (this.favoriteButtonAnim != null)
                this.favoriteButtonAnim.Play("ON");
        }
    }

    /// <summary>
    /// Creates the help popup under parent, inactive, and starts its sorting fix and content
    /// loader. IsActiveHelp is true from here on.
    /// </summary>
    public void OpenHelpDialog(string name, Transform parent, bool use_image)
    {
        var obj = GameObject.Instantiate<GameObject>(this.helpDialogPrefab, parent, false);
        StartCoroutine(this.setHelpCanvas(obj));
        obj.SetActive(false);
        this.helpDialog = obj.GetComponent<UI.TutorialPopup>();

        StartCoroutine(this.openHelpDialog(name, use_image));
    }

    /// <summary>
    /// Shows the text stored under name and, when use_image is set, the sprite with the same name.
    /// It then waits until the popup deactivates itself and destroys it.
    /// </summary>
    IEnumerator openHelpDialog(string name, bool use_image)
    {
        string text = ResourceManager.TextDatabase.GetCommonText(name);
        this.helpDialog.ShowMenu(text);

        if (use_image)
        {
            var res = ResourceManager.LoadAssetAsync<Sprite>(name);
            yield return new WaitUntil(() => res.IsDone);
            this.helpDialog.SetImage(res.GetAsset<Sprite>());
        }

        yield return new WaitUntil(() => !this.helpDialog.gameObject.activeSelf);

        GameObject.Destroy(this.helpDialog.gameObject);
        this.helpDialog = null;
    }

    /// <summary>
    /// overrideSorting is enabled first and sortingOrder is set a frame later, giving the popup its
    /// own sorting order of 500.
    /// </summary>
    IEnumerator setHelpCanvas(GameObject obj)
    {
        var canvas = obj.GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.overrideSorting = true;
            yield return null;
            canvas.sortingOrder = 500;
        }
    }

    // Character Detail
    public void OpenCharacterDetail()
    {
        // Shows the character detail frame; Back later returns to the character select frame.
        this.subWindow = SubWindowType.CharacterDetail;
        this.PlayAnimIn("CharacterDetail", true);
    }

    // Story Card.
    IEnumerator openStoryCard()
    {
        // The frame slides out first. The window is created only after its asset has loaded and
        // the OUT animation has finished.
        this.PlayAnimOut();

        this.loadingStoryCard = ResourceManager.LoadAssetAsync<GameObject>("StoryCardWindow");
        yield return new WaitUntil(() => this.loadingStoryCard.IsDone);

        yield return new WaitUntil(() => frameAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f);

        var obj = GameObject.Instantiate<GameObject>(this.loadingStoryCard.GetAsset<GameObject>(), this.transform, false);
        this.storyCardWindow = obj.GetComponent<UI.Home.StoryCardWindow>();
        // Every story card is passed to the window. loadingStoryCard stays set until Open returns,
        // which blocks other clicks.
        yield return this.storyCardWindow.Open(ResourceManager.StoryCardDatabase.GetCardAll());

        this.loadingStoryCard = null;
    }

    public void CloseStoryCard()
    {
        StartCoroutine(this.closeStoryCard());
    }

    /// <summary>
    /// The list view closes on its own. Closing the detail view decides what follows: result 1 goes
    /// to battle preparation, and any other result slides the previous frame back in.
    /// </summary>
    IEnumerator closeStoryCard()
    {
        if (this.storyCardWindow != null && this.storyCardWindow.IsReady)
        {
            if (this.storyCardWindow.IsListWindow)
                yield return this.storyCardWindow.Close();
            else
            {
                yield return this.storyCardWindow.Close();
                this.loadingStoryCard = null;

                if (this.currentId == UI.Home.PageId.BattlePrepare)    // Close stroy card list window to little load.
                {
                    this.current.gameObject.SetActive(false);
                    this.current.gameObject.SetActive(true);
                }

                // Battle
                if (UI.Home.StoryCardWindow.Result == 1)
                    this.RegisterNextPage(UI.Home.PageId.BattlePrepare);
                else if (this.currentId == UI.Home.PageId.Mansion)
                    this.PlayAnimIn(HomeAnim);
                else
                    this.PlayAnimIn("BattlePreparation");
            }
        }
    }

    /// <summary>
    /// A full stamina gauge only shows a warning. Otherwise, enough diamonds lead to a spend
    /// confirmation and too few to the purchase flow with the price. Example: price 5 with 3
    /// diamonds opens purchase with 5, whose dialog reports 2 missing.
    /// </summary>
    public IEnumerator OpenRecoverStaminaWindow()
    {
        var playerData = ResourceManager.PlayerData;

        if (playerData.Stamina >= PlayerData.MaxHeart)
        {
            string text = string.Format(ResourceManager.TextDatabase.GetCommonText("StaminaFullWarning"));
            var info = new UI.DialogInfo(text, 1);
            EngineSingleton<AppClient>.Instance.OpenDialog(info, 0f, false);
            yield return new WaitUntil(() => EngineSingleton<AppClient>.Instance.IsDialogActive == false);
            yield break;
        }

        var globalData = ResourceManager.GlobalDatabase.GetGlobalSettings();
        var diaCount = globalData.StaminaRecoveryPrice;
        var heartCount = globalData.StaminaRecoveryAmount;

        if (playerData.TotalDiamonds >= diaCount)
            yield return this.openDiaConfirm(diaCount, heartCount);
        else
            yield return this.OpenPurchaseWindow(diaCount);
    }

    /// <summary>
    /// Opens the diamond spend window with price and amount in its text, then waits until
    /// diaConfirmWindow becomes null.
    /// </summary>
    IEnumerator openDiaConfirm(int diac, int heartc)
    {
        var textDb = ResourceManager.TextDatabase;

        var res = ResourceManager.LoadAssetAsync<GameObject>("DiaConsumptionWindow");
        yield return new WaitUntil(() => res.IsDone);

        var obj = GameObject.Instantiate<GameObject>(res.GetAsset<GameObject>(), this.transform, false);
        this.diaConfirmWindow = obj.GetComponent<UI.Home.DiaConfirmWindow>();
        var text = string.Format(textDb.GetCommonText("WindowMessageRefillStaminaCheck"), diac, heartc);
        yield return this.diaConfirmWindow.Open(text, diac, heartc);

        yield return new WaitUntil(() => this.diaConfirmWindow == null);
    }

    IEnumerator closeDiaConfirm()
    {
        yield return this.diaConfirmWindow.Close();
    }

    public IEnumerator OpenPurchaseWindow(int dia_count)
    {
        yield return this.openPurchase(dia_count);
    }

    /// <summary>
    /// A dia_count above 0 first asks whether to buy the missing amount, dia_count minus owned
    /// diamonds, and only button 1 continues. Zero, as passed by the Plus button, goes straight on.
    /// A closed shop shows a maintenance dialog instead of the window.
    /// </summary>
    IEnumerator openPurchase(int dia_count)
    {
        bool ok;
        if (dia_count > 0)
        {
            string text = string.Format(ResourceManager.TextDatabase.GetCommonText("WindowMessageLessDia"), dia_count - ResourceManager.PlayerData.TotalDiamonds);
            var info = new UI.DialogInfo(text, 2);
            info.SetButtonText(1, ResourceManager.TextDatabase.GetCommonText("ButtonPurchaseDia"));
            EngineSingleton<AppClient>.Instance.OpenDialog(info, 0f, false);
            yield return new WaitUntil(() => EngineSingleton<AppClient>.Instance.IsDialogActive == false);
            ok = EngineSingleton<AppClient>.Instance.DialogResult == 1;
        }
        else
            ok = true;

        if (ok)
        {
            if(!WebApiManager.IsShopOpen)
            {
                
                var closeInfo = new UI.DialogInfo(ResourceManager.TextDatabase.GetCommonText("PurchaseFailureSystemMaintenance"), 1);
                EngineSingleton<AppClient>.Instance.OpenDialog(closeInfo, 0f, false);
                yield return new WaitUntil(() => EngineSingleton<AppClient>.Instance.IsDialogActive == false);
            }
            else
            {
                this.loadingPurchase = ResourceManager.LoadAssetAsync<GameObject>("DiaPurchaseWindow");
                yield return new WaitUntil(() => this.loadingPurchase.IsDone);

                var obj = GameObject.Instantiate<GameObject>(this.loadingPurchase.GetAsset<GameObject>(), this.transform, false);
                this.purchaseWindow = obj.GetComponent<UI.Home.PurchaseWindow>();
                yield return this.purchaseWindow.Open();

                this.loadingPurchase = null;
                
            }
        }
    }

    public void ClosePurchase()
    {
        StartCoroutine(this.closePurchase());
    }

    /// <summary>
    /// A birthday sub-window inside purchase is closed on its own. Otherwise the whole window
    /// closes, and this waits until its reference is cleared.
    /// </summary>
    IEnumerator closePurchase()
    {
        if (this.purchaseWindow != null && this.purchaseWindow.IsReady)
        {
            if (this.purchaseWindow.IsBirthdayWindow)
                yield return this.purchaseWindow.CloseBirthdayWindow();
            else
            {
                yield return this.purchaseWindow.Close();
                yield return new WaitUntil(() => this.purchaseWindow == null);
            }
        }
    }

    /// <summary>
    /// Same pattern as the other windows: the loading handle blocks clicks until Open completes.
    /// </summary>
    IEnumerator openPresentBox()
    {
        this.loadingPresentBox = ResourceManager.LoadAssetAsync<GameObject>("PresentBoxWindow");
        yield return new WaitUntil(() => this.loadingPresentBox.IsDone);

        var obj = GameObject.Instantiate<GameObject>(this.loadingPresentBox.GetAsset<GameObject>(), this.transform, false);
        this.presentBoxWindow = obj.GetComponent<UI.Home.PresentBoxWindow>();
        yield return this.presentBoxWindow.Open();

        this.loadingPresentBox = null;
    }

    public void ClosePresentBox()
    {
        StartCoroutine(this.closePresentBox());
    }

    IEnumerator closePresentBox()
    {
        if (this.presentBoxWindow != null && this.presentBoxWindow.IsReady)
        {
            yield return this.presentBoxWindow.Close();
            yield return new WaitUntil(() => this.presentBoxWindow == null);
        }
    }

    IEnumerator openChallenge()
    {
        this.loadingChallenge = ResourceManager.LoadAssetAsync<GameObject>("ChallengeWindow");
        yield return new WaitUntil(() => this.loadingChallenge.IsDone);

        var obj = GameObject.Instantiate<GameObject>(this.loadingChallenge.GetAsset<GameObject>(), this.transform, false);
        this.challengeWindow = obj.GetComponent<UI.Home.ChallengeWindow>();
        yield return this.challengeWindow.Open();

        this.loadingChallenge = null;
    }

    public void CloseChallenge()
    {
        StartCoroutine(this.closeChallenge());
    }

    IEnumerator closeChallenge()
    {
        if (this.challengeWindow != null && this.challengeWindow.IsReady)
        {
            yield return this.challengeWindow.Close();
            yield return new WaitUntil(() => this.challengeWindow == null);
        }
    }

    /// <summary>
    /// Daily bonuses use the regular window prefab, and every other type uses the special one.
    /// </summary>
    IEnumerator openLoginBonus(int login_bonus_id)
    {
        var type = WebApiManager.GetLoginBonusTable(login_bonus_id).login_bonus_type;
        string file = (type == WebApiManager.LoginBonusType.Daily) ? "LoginBonusWindow" : "SpecialBonusWindow";
        this.loadingLoginBonus = ResourceManager.LoadAssetAsync<GameObject>(file);
        yield return new WaitUntil(() => this.loadingLoginBonus.IsDone);

        var obj = GameObject.Instantiate<GameObject>(this.loadingLoginBonus.GetAsset<GameObject>(), this.transform, false);
        this.loginBonusWindow = obj.GetComponent<UI.Home.LoginBonusWindow>();
        yield return this.loginBonusWindow.Open(login_bonus_id);

        this.loadingLoginBonus = null;
    }

    /// <summary>
    /// Closes only a window that reports ready, then waits until its reference is cleared.
    /// </summary>
    public IEnumerator CloseLoginBonus()
    {
        if (this.loginBonusWindow != null && this.loginBonusWindow.IsReady)
        {
            yield return this.loginBonusWindow.Close();
            yield return new WaitUntil(() => this.loginBonusWindow == null);
        }
    }

    IEnumerator openMenuWindow()
    {
        this.loadingMenuWindow = ResourceManager.LoadAssetAsync<GameObject>("MenuWindow");
        yield return new WaitUntil(() => this.loadingMenuWindow.IsDone);

        var obj = GameObject.Instantiate<GameObject>(this.loadingMenuWindow.GetAsset<GameObject>(), this.transform, false);
        this.menuWindow = obj.GetComponent<UI.Home.MenuWindow>();
        yield return this.menuWindow.Open();

        this.loadingMenuWindow = null;
    }

    /// <summary>
    /// Back in the menu steps out one level. An open info window or the main menu itself closes; a
    /// sub-menu first closes its input window, then returns to the main menu.
    /// </summary>
    public void CloseMenuWindow()
    {
        if (this.menuWindow.Id == UI.Home.MenuWindow.Menu.Main)
        {
            if (this.infoWindow != null)
                StartCoroutine(this.closeInfoWindow());
            else
                StartCoroutine(this.closeMenuWindow());
        }
        else
        {
            if (this.menuWindow.IsOpenInputWindow)
                StartCoroutine(this.menuWindow.CloseInputWindow());
            else
                this.menuWindow.Id = UI.Home.MenuWindow.Menu.Main;
        }
    }

    /// <summary>
    /// Close is not awaited; completion is detected when menuWindow becomes null.
    /// </summary>
    IEnumerator closeMenuWindow()
    {
        if (this.menuWindow != null && this.menuWindow.IsReady)
        {
            this.menuWindow.Close();
            yield return new WaitUntil(() => this.menuWindow == null);
        }
    }

    public void OpenWebViewWindow(string url, string titleText)
    {
        StartCoroutine(this.openWebViewWindow(url, titleText));
    }

    /// <summary>
    /// The news list page lives under the web API base URL and is titled with the announcement
    /// text.
    /// </summary>
    public void OpenWebViewNewsTop()
    {
        OpenWebViewNews(WebApiManager.BaseURL + "webview/news/list.html",
                        ResourceManager.TextDatabase.GetCommonText("MenuButtonAnnounce"));
    }

    public void OpenWebViewNews(string url, string titleText)
    {
        StartCoroutine(this.openWebViewWindow(url, titleText, true));
    }

    /// <summary>
    /// Only three page names are accepted, chosen by the last path segment: login.html gives 0,
    /// del.html gives 1 and transfer.html gives 2. Any other URL opens nothing. Example: a URL
    /// ending in /del.html opens mode 1.
    /// </summary>
    public void OpenWebViewTwitter(string url, string titleText)
    {
        var arr = url.Split('/');
        int twl;
        switch (arr[arr.Length - 1])
        {
            case "login.html": twl = 0; break;
            case "del.html": twl = 1; break;
            case "transfer.html": twl = 2; break;
            default: twl = -1; break;
        }

        if (twl >= 0)
            StartCoroutine(this.openWebViewWindow(url, titleText, false, twl));
    }

    /// <summary>
    /// Waits for IsReady, then loads and creates the web view window. It opens in twl mode, news
    /// mode or plain mode, in that priority, and every mode closes through CloseWebViewWindow.
    /// </summary>
    IEnumerator openWebViewWindow(string url, string titleText, bool news = false, int twl = -1)
    {
        yield return new WaitUntil(() => this.IsReady);

        this.loadingWebViewWindow = ResourceManager.LoadAssetAsync<GameObject>("WebViewWindow");
        yield return new WaitUntil(() => this.loadingWebViewWindow.IsDone);

        var obj = GameObject.Instantiate<GameObject>(this.loadingWebViewWindow.GetAsset<GameObject>(), this.transform, false);
        this.webViewWindow = obj.GetComponent<UI.Home.WebViewWindow>();

        if (twl >= 0)
            yield return this.webViewWindow.OpenTwitter(url, twl, titleText, () => { this.CloseWebViewWindow(); });
        else if (news)
            yield return this.webViewWindow.OpenNews(url, titleText, () => { this.CloseWebViewWindow(); });
        else
            yield return this.webViewWindow.Open(url, titleText, () => { this.CloseWebViewWindow(); });

        this.loadingWebViewWindow = null;
    }

    public void CloseWebViewWindow()
    {
        StartCoroutine(this.closeWebViewWindow());
    }

    /// <summary>
    /// Clearing webViewWindow after Close is what Setup_Tick step 12 waits for.
    /// </summary>
    IEnumerator closeWebViewWindow()
    {
        if (this.webViewWindow != null && this.webViewWindow.IsReady)
        {
            yield return this.webViewWindow.Close();
            this.webViewWindow = null;
        }
    }

    public void OpenInfoWindow()
    {
        StartCoroutine(this.openInfoWindow());
    }

    IEnumerator openInfoWindow()
    {
        this.loadingInfoWindow = ResourceManager.LoadAssetAsync<GameObject>("InfoWindow");
        yield return new WaitUntil(() => this.loadingInfoWindow.IsDone);
        
        var obj = GameObject.Instantiate<GameObject>(this.loadingInfoWindow.GetAsset<GameObject>(), this.transform, false);
        this.infoWindow = obj.GetComponent<UI.Home.InfoWindow>();
        yield return this.infoWindow.Open();

        this.loadingInfoWindow = null;
    }

    public void CloseInfoWindow()
    {
        StartCoroutine(this.closeInfoWindow());
    }

    IEnumerator closeInfoWindow()
    {
        if (this.infoWindow != null && this.infoWindow.IsReady)
            yield return this.infoWindow.Close();
    }

    IEnumerator openGuestRoom()
    {
        // isVisit is set before the request, so a second tap while the request is pending exits
        // early. On a failed request isVisit is cleared again before this method returns.
        if (WebApiManager.GuestPlayer != null && WebApiManager.GuestPlayer.visit_public_id > 0)
        {
            if (isVisit)
                yield break;

            this.isVisit = true;

            var webApi = WebApiManager.StartApiVisitEvent();
            yield return new WaitUntil(() => webApi.IsDone);

            if (webApi.StatusCode != WebApiStatus.OK)
            {
                this.isVisit = false;
                yield break;
            }

            this.visitPlayer = webApi.ResponseData.visit_player;
            this.visitPlayerRoom = webApi.ResponseData.visit_player_room;
            this.visitReward = ResourceManager.RewardDatabase.GetManagementReward(webApi.ResponseData.reward_management_id);

            this.subWindow = SubWindowType.FriendRoom;
            this.PlayAnimOut();
            this.uiFooter.ActivateProfileButton(true);
            this.uiFooter.ActivateBeneButton(true);
            yield return this.openFriendRoom(WebApiManager.GuestPlayer);
        }
    }

    /// <summary>
    /// Builds a visit. A guest visit transitions out first. The room and its UI load in parallel,
    /// the room takes the place of the mansion's current target room, and the mansion is hidden.
    /// The UI is set up, the camera zooms and the scene transitions in, with guest cut-ins around
    /// that transition.
    /// </summary>
    IEnumerator openFriendRoom(WebApiManager.U_VisitPlayer u_visit_player = null)
    {
        this.visitType = (u_visit_player == null) ? VisitType.Friend : VisitType.Guest;
        if (this.visitType == VisitType.Guest)
        {
            TransitionCtl.Out();
            yield return new WaitUntil(() => TransitionCtl.IsOutCompleted);
        }

        this.loadingFriendRoom = ResourceManager.LoadAssetAsync<GameObject>("FriendRoom");
        var res = ResourceManager.LoadAssetAsync<GameObject>("mansion_friendroom");
        var room = this.mansion3d.GetCurrentTargetRoom();

        yield return new WaitUntil(() => res.IsDone);

        // Created under the target room's parent so it takes that room's place, then reparented to
        // the mansion root while keeping its world position.
        var obj = GameObject.Instantiate<GameObject>(res.GetAsset<GameObject>(), room.transform.parent, false);
        this.tempRoom = obj.GetComponent<Mansion3d.MansionRoom>();
        tempRoom.SetupModels(this.mansion3d);
        this.tempRoom.transform.SetParent(this.mansion3d.transform, true);

        yield return new WaitUntil(() => this.tempRoom.IsReady);
        this.mansion3d.ActivateMansion(false);

        yield return new WaitUntil(() => this.loadingFriendRoom.IsDone);

        obj = GameObject.Instantiate<GameObject>(this.loadingFriendRoom.GetAsset<GameObject>(), this.transform, false);
        this.friendRoom = obj.GetComponent<UI.Home.FriendRoom>();

        ulong guestId = 0UL;
        if (this.visitType == VisitType.Guest)
        {
            var ownUnits = Array.FindAll(AppClient.GetPlayerUnitAll(), u => u != this.visitPlayerRoom.unit_id);

            var count = ownUnits.Length;
            // For a guest visit a random owned character is drawn from those that differ from the
            // visited room's character. With no such character, no guest is set.
            if (count > 0)
                guestId = ownUnits[UnityEngine.Random.Range(0, count)];
        }

        yield return this.friendRoom.Setup(this.tempRoom, this.visitPlayer, this.visitPlayerRoom, this.visitReward, guestId);

        this.mansionUI.Zoom(room, true);
        cam3d.ConvergeZoom();
        yield return new WaitUntil(() => this.cam3d.IsZoomed);

        if (this.visitType == VisitType.Guest)
            yield return this.friendRoom.SetupCutIn();

        TransitionCtl.In();
        yield return new WaitUntil(() => TransitionCtl.IsInCompleted);

        if (this.visitType == VisitType.Guest)
            yield return this.friendRoom.CutIn(this.tempRoom);

        this.loadingFriendRoom = null;
        this.isVisit = false;
    }

    /// <summary>
    /// Undoes a visit. It restores the frame, transitions out, destroys the UI and temporary room,
    /// shows the mansion again, re-zooms to the target room and waits for the camera to leave zoom.
    /// Friend visits then return to the friend list page.
    /// </summary>
    IEnumerator closeFriendRoom()
    {
        if (this.visitType == VisitType.Guest)
            this.PlayAnimIn(HomeAnim, true);
        else
            this.PlayAnimOut();

        TransitionCtl.Out();
        yield return new WaitUntil(() => TransitionCtl.IsOutCompleted);

        if (this.friendRoom != null)
        {
            GameObject.Destroy(this.friendRoom.gameObject);
            this.friendRoom = null;
        }

        var room = MansionScene.Instance.GetCurrentTargetRoom();
        this.mansionUI.Zoom(room, true);
        this.cam3d.ConvergeZoom();
        if (this.tempRoom != null)
            GameObject.Destroy(this.tempRoom.gameObject);
        this.mansion3d.ActivateMansion(true);

        yield return new WaitUntil(() => !this.cam3d.IsZoom);

        if (this.visitType == VisitType.Friend && this.visitPlayerRoom != null)
            this.RegisterNextPage(UI.Home.PageId.FriendList);

        // Clearing visitPlayerRoom lets the Mansion page behave normally on its next switch.
        this.visitPlayerRoom = null;

        this.subWindow = SubWindowType.None;
    }

    /// <summary>
    /// Both asset loads start before the transition out, so they load during it. The shop room
    /// replaces the mansion view the way a visit room does, and the shop spot tutorial opens when
    /// CheckShop reports false.
    /// </summary>
    IEnumerator openFurnitureShop()
    {
        this.loadingFurnitureShop = ResourceManager.LoadAssetAsync<GameObject>("FurnitureShop");
        var res = ResourceManager.LoadAssetAsync<GameObject>("mansion_shoproom");
        TransitionCtl.Out();
        yield return new WaitUntil(() => TransitionCtl.IsOutCompleted);

        var room = this.mansion3d.GetCurrentTargetRoom();
        yield return new WaitUntil(() => res.IsDone);

        var obj = GameObject.Instantiate<GameObject>(res.GetAsset<GameObject>(), room.transform.parent, false);
        this.shopRoom = obj.GetComponent<Mansion3d.MansionRoom>();
        shopRoom.SetupModels(this.mansion3d);
        this.shopRoom.transform.SetParent(this.mansion3d.transform, true);
        this.mansion3d.ActivateMansion(false);

        yield return new WaitUntil(() => this.loadingFurnitureShop.IsDone);

        obj = GameObject.Instantiate<GameObject>(this.loadingFurnitureShop.GetAsset<GameObject>(), this.transform, false);
        this.furnitureShop = obj.GetComponent<UI.Home.FurnitureShop>();

        yield return this.furnitureShop.Setup(this.shopRoom, ResourceManager.ItemDatabase.GetAll());

        this.mansionUI.Zoom(room, true);
        this.cam3d.ConvergeZoom();
        yield return new WaitUntil(() => this.cam3d.IsZoomed);

        TransitionCtl.In();
        yield return new WaitUntil(() => TransitionCtl.IsInCompleted);

        if (!AppClient.SpotTutorial.CheckShop())
            AppClient.SpotTutorial.OpenShop(this.transform);

        this.loadingFurnitureShop = null;
    }

    /// <summary>
    /// Mirrors openFurnitureShop. subWindow returns to None only after the camera has left zoom, so
    /// panel buttons stay blocked until then.
    /// </summary>
    IEnumerator closeFurnitureShop()
    {
        this.PlayAnimIn(HomeAnim, true);
        TransitionCtl.Out();
        yield return new WaitUntil(() => TransitionCtl.IsOutCompleted);

        if (this.furnitureShop != null)
        {
            GameObject.Destroy(this.furnitureShop.gameObject);
            this.furnitureShop = null;
        }

        var room = MansionScene.Instance.GetCurrentTargetRoom();
        this.mansionUI.Zoom(room, true);
        this.cam3d.ConvergeZoom();
        if (this.shopRoom != null)
            GameObject.Destroy(this.shopRoom.gameObject);
        this.mansion3d.ActivateMansion(true);

        yield return new WaitUntil(() => !this.cam3d.IsZoom);

        this.subWindow = SubWindowType.None;
    }

    /// <summary>
    /// Passes the current room and all owned items to the furniture editor.
    /// </summary>
    IEnumerator openFurnitureList()
    {
        this.loadingFurnitureList = ResourceManager.LoadAssetAsync<GameObject>("FurnitureList");
        yield return new WaitUntil(() => this.loadingFurnitureList.IsDone);

        var obj = GameObject.Instantiate<GameObject>(this.loadingFurnitureList.GetAsset<GameObject>(), this.transform, false);
        this.furnitureChange = obj.GetComponent<UI.Home.FurnitureChange>();
        yield return this.furnitureChange.Setup(this.CurrentRoom, AppClient.GetPlayerItemAll());

        this.loadingFurnitureList = null;
    }

    /// <summary>
    /// close is -1 when nothing changed and 1 when the player confirms discarding edits, which
    /// restores the room's furniture. It is 0 when they cancel, which keeps the list open.
    /// </summary>
    IEnumerator closeFurnitureList()
    {
        int close;
        if (this.CurrentRoom.IsFurnitureChanged())
        {
            var text = ResourceManager.TextDatabase.GetCommonText("CloseFurnitureList");
            var info = new UI.DialogInfo(text);
            EngineSingleton<AppClient>.Instance.OpenDialog(info, 0f, false);
            yield return new WaitUntil(() => EngineSingleton<AppClient>.Instance.IsDialogActive == false);

            close = (EngineSingleton<AppClient>.Instance.DialogResult == 1) ? 1 : 0;
        }
        else
            close = -1;

        if (close != 0)
        {
            if (close > 0)
                yield return this.CurrentRoom.RestoreFurnitures();

            this.subWindow = SubWindowType.None;
            this.PlayAnimIn("MansionDetail", true);
            if (this.furnitureChange != null)
            {
                GameObject.Destroy(this.furnitureChange.gameObject);
                this.CurrentRoom.ActivateCharacter(true);
                this.furnitureChange = null;
            }
        }
    }

    IEnumerator openCharacterList()
    {
        this.loadingCharacterList = ResourceManager.LoadAssetAsync<GameObject>("CharacterList");
        yield return new WaitUntil(() => this.loadingCharacterList.IsDone);

        var obj = GameObject.Instantiate<GameObject>(this.loadingCharacterList.GetAsset<GameObject>(), this.transform, false);
        this.characterChange = obj.GetComponent<UI.Home.CharacterChange>();
        yield return this.characterChange.Setup(this.CurrentRoom, AppClient.GetPlayerUnitAll());

        this.loadingCharacterList = null;
    }

    /// <summary>
    /// Uses the same close values as closeFurnitureList: -1 unchanged, 1 confirmed with the owner
    /// restored, and 0 cancelled with the list still open.
    /// </summary>
    IEnumerator closeCharacterList()
    {
        int close;
        if (this.CurrentRoom.IsOwnerChanged())
        {
            var text = ResourceManager.TextDatabase.GetCommonText("CloseCharacterList");
            var info = new UI.DialogInfo(text);
            EngineSingleton<AppClient>.Instance.OpenDialog(info, 0f, false);
            yield return new WaitUntil(() => EngineSingleton<AppClient>.Instance.IsDialogActive == false);

            close = (EngineSingleton<AppClient>.Instance.DialogResult == 1) ? 1 : 0;
        }
        else
            close = -1;

        if (close != 0)
        {
            if (close > 0)
                yield return this.CurrentRoom.RestoreOwner(true);

            this.subWindow = SubWindowType.None;
            this.PlayAnimIn("MansionDetail", true);
            // The favorite button is enabled only when the room has an owner after the change or
            // restore.
            Instance.uiFooter.EnableFavoriteButton(this.CurrentRoom.OwnerId != 0);
            if (this.characterChange != null)
            {
                GameObject.Destroy(this.characterChange.gameObject);
                this.characterChange = null;
            }
        }
    }

    /// <summary>
    /// Assigns the chosen character to the current room. Other rooms already holding that character
    /// receive this room's previous owner instead, after optional warnings. Each changed room is
    /// saved locally, then all of them and the current room are sent to the server before the list
    /// closes.
    /// </summary>
    IEnumerator changeOwner()
    {
        var chrRooms = AppClient.GetCharacterRooms();
        // Selects the other rooms whose owner is the newly selected character; an owner id of 0
        // never matches.
        var rooms = Array.FindAll(chrRooms, c => c.Id != 0UL && c.Id == this.CurrentRoom.OwnerId && c.Room != this.CurrentRoom.Id);

        var list = new List<CharacterRoom>();
        list.Add(new CharacterRoom(this.CurrentRoom.Id, this.CurrentRoom.OwnerId));

        bool change = true;
        if (rooms != null && rooms.Length > 0)
        {
            var textDb = ResourceManager.TextDatabase;
            var charaDb = ResourceManager.CharacterDatabase;

            // Any such room with a guest triggers a warning first, because the swap clears that
            // guest.
            bool bondsEvent = false;
            for (int i = 0; i < rooms.Length; i++)
            {
                if (rooms[i].Guest > 0)
                {
                    bondsEvent = true;
                    break;
                }
            }

            if (bondsEvent)
            {
                var text = textDb.GetCommonText("WindowMessageCharacterKizunaWarning");
                var info = new UI.DialogInfo(text);
                EngineSingleton<AppClient>.Instance.OpenDialog(info, 2f, false);
                yield return new WaitUntil(() => EngineSingleton<AppClient>.Instance.IsDialogActive == false);

                change = EngineSingleton<AppClient>.Instance.DialogResult == 1;
            }

            // The swap confirmation appears only when both the old and the new owner are
            // characters, and it names the old owner first.
            if (change && this.CurrentRoom.OrgOwnerId > 0 && this.CurrentRoom.OwnerId > 0)
            {
                string name1 = charaDb.GetUnitData(this.CurrentRoom.OrgOwnerId).CharacterName;
                string name2 = charaDb.GetUnitData(this.CurrentRoom.OwnerId).CharacterName;
                var text = string.Format(textDb.GetCommonText("WindowMessageCharacterChange"), name1, name2);
                var info = new UI.DialogInfo(text);
                EngineSingleton<AppClient>.Instance.OpenDialog(info, 2f, false);
                yield return new WaitUntil(() => EngineSingleton<AppClient>.Instance.IsDialogActive == false);

                change = EngineSingleton<AppClient>.Instance.DialogResult == 1;
            }

            if (change)
            {
                for (int i = 0; i < rooms.Length; i++)
                {
                    // Each affected room is activated and kept from auto-activation while its
                    // owner changes, then put back to its earlier state.
                    var room = this.mansion3d.FindRoom(rooms[i].Room);
                    var autoactivate = room.IsAutoActivate;
                    var active = room.IsActive;
                    room.SetActive(true);
                    room.IsAutoActivate = false;
                    {
                        var done = false;
                        // done is set by the completion callback, and the loop waits on it before
                        // saving.
                        StartCoroutine(room.ChangeOwner(this.CurrentRoom.OrgOwnerId, 0UL, true, () => done = true));
                        yield return new WaitUntil(() => done);
                    }
                    room.SaveOwner();

                    // The guest pairing is cleared before the rooms are saved.
                    rooms[i].Guest = 0;

                    AppClient.SaveCharacterRooms();

                    yield return null;
                    room.ActivateComponents(false);
                    room.SetActive(active);
                    room.IsAutoActivate = autoactivate;

                    list.Add(rooms[i]);
                }
            }
            else
            {
                // Declining reverts the room's owner and the list's selection, and keeps the list
                // open.
                yield return this.CurrentRoom.RestoreOwner();
                this.characterChange.ResetSelected();
                yield break;
            }
        }

        if (change)
            this.characterChange.ChangeOwner();

        // The list always holds at least the current room, so the request is always sent once this
        // point is reached. A failed request keeps the list open.
        if (list.Count > 0)
        {
            var webApi = WebApiManager.StartApiRoomUnit(list.ToArray());
            yield return new WaitUntil(() => webApi.IsDone);

            if (webApi.StatusCode != WebApiStatus.OK)
                yield break;
        }

        StartCoroutine(this.closeCharacterList());
    }

    /// <summary>
    /// With add_reward set, the reward is first credited to player data by type and the settings
    /// are saved. The text then uses {0} for the amount and {1} for the name. Example: format {0}
    /// {1} with Num 5 and Name Coin gives 5 Coin.
    /// </summary>
    public string GetRewardText(string format, RewardInfo reward, bool add_reward = false)
    {
        if (add_reward)
        {
            switch (reward.Type)
            {
                case RewardTypeId.Coin:
                    ResourceManager.PlayerData.AddCoins(reward.Num);
                    break;
                case RewardTypeId.Dia:
                    ResourceManager.PlayerData.AddDiamonds(reward.Num);
                    break;
                case RewardTypeId.Stamina:
                    ResourceManager.PlayerData.AddStamina(reward.Num);
                    break;
                case RewardTypeId.Point:
                    ResourceManager.PlayerData.AddShoppingPoint(reward.Num);
                    break;
                case RewardTypeId.GoldTicket:
                    ResourceManager.PlayerData.AddGoldTicket(reward.Num);
                    break;
                case RewardTypeId.SilverTicket:
                    ResourceManager.PlayerData.AddSilverTicket(reward.Num);
                    break;
                case RewardTypeId.SkillTicket:
                    ResourceManager.PlayerData.AddSkillTicket(reward.Num);
                    break;
                case RewardTypeId.LevelTicket:
                    ResourceManager.PlayerData.AddLevelTicket(reward.Num);
                    break;
                case RewardTypeId.BondsTicket:
                    ResourceManager.PlayerData.AddBondsTicket(reward.Num);
                    break;
                case RewardTypeId.BoostTicket1:
                    ResourceManager.PlayerData.AddBoostTicket1(reward.Num);
                    break;
                case RewardTypeId.BoostTicket2:
                    ResourceManager.PlayerData.AddBoostTicket2(reward.Num);
                    break;
                case RewardTypeId.BoostTicket3:
                    ResourceManager.PlayerData.AddBoostTicket3(reward.Num);
                    break;
                case RewardTypeId.BoostTicket4:
                    ResourceManager.PlayerData.AddBoostTicket4(reward.Num);
                    break;
                case RewardTypeId.Unit:
                    AppClient.AddPlayerUnit(reward.MiscId);
                    break;
                case RewardTypeId.Item:
                    // Items and gacha tickets are keyed by an int id, so MiscId is narrowed here.
                    AppClient.AddPlayerItem((int)reward.MiscId);
                    break;
                case RewardTypeId.GachaTicket:
                    AppClient.AddPlayerTicket((int)reward.MiscId, reward.Num);
                    break;
            }

            AppClient.SaveSettings();
        }

        return string.Format(format, reward.Num, reward.Name);
    }

    public void SetRewardIcon(Image image, RewardInfo reward, Action callback = null)
    {
        SetRewardIcon(image, reward.Type, reward.MiscId, callback);
    }

    public void SetRewardIcon(Image image, RewardTypeId type, ulong misc_id, Action callback = null)
    {
        StartCoroutine(this.setRewardIcon(image, type, misc_id, callback));
    }

    /// <summary>
    /// Currency and ticket types take a sprite from rewardIcons indexed by the enum value, so that
    /// array must cover those values. Units and items load their icon by name. An unknown id or
    /// type leaves the sprite null, and the callback runs after the sprite is set.
    /// </summary>
    IEnumerator setRewardIcon(Image image, RewardTypeId type, ulong misc_id, Action callback)
    {
        switch (type)
        {
            case RewardTypeId.Coin:
            case RewardTypeId.Dia:
            case RewardTypeId.Stamina:
            case RewardTypeId.Point:
            case RewardTypeId.GoldTicket:
            case RewardTypeId.SilverTicket:
            case RewardTypeId.SkillTicket:
            case RewardTypeId.LevelTicket:
            case RewardTypeId.BondsTicket:
            case RewardTypeId.BoostTicket1:
            case RewardTypeId.BoostTicket2:
            case RewardTypeId.BoostTicket3:
            case RewardTypeId.BoostTicket4:
                image.sprite = this.rewardIcons[(int)type];
                break;
            case RewardTypeId.Unit:
                var unit = ResourceManager.CharacterDatabase.GetUnitData(misc_id);
                if (unit != null)
                {
                    string name = unit.CharaIconName;
                    var res = ResourceManager.LoadAssetAsync<Sprite>(name);
                    yield return new WaitUntil(() => res.IsDone);
                    image.sprite = res.GetAsset<Sprite>();
                }
                else
                    image.sprite = null;
                break;
            case RewardTypeId.Item:
                var item = ResourceManager.ItemDatabase.GetInfo((int)misc_id);
                if (item != null)
                {
                    string name = item.IconName;
                    var res = ResourceManager.LoadAssetAsync<Sprite>(name);
                    yield return new WaitUntil(() => res.IsDone);
                    image.sprite = res.GetAsset<Sprite>();
                }
                else
                    image.sprite = null;
                break;
            case RewardTypeId.GachaTicket:
                image.sprite = this.rewardIcons[(int)type];
                break;
            default:
                image.sprite = null;
                break;
        }

        if (callback != null)
            callback();
    }

    /// <summary>
    /// Asks for confirmation. On button 1 it fades out, waits for black and restarts to title.
    /// </summary>
    IEnumerator returnToTitle()
    {
        var text = ResourceManager.TextDatabase.GetBuiltInText("GoTitleConfirm");
        var info = new UI.DialogInfo(text);
        EngineSingleton<AppClient>.Instance.OpenDialog(info, 0f, false);
        yield return new WaitUntil(() => EngineSingleton<AppClient>.Instance.IsDialogActive == false);

        if (EngineSingleton<AppClient>.Instance.DialogResult == 1)
        {
            UIManager.FadeController.StartState(UI.FadeController.EState.FadeOut, false);
            yield return new WaitUntil(() => UIManager.FadeController.CurrentState == UI.FadeController.EState.Black);

            this.GotoTitle();
        }
    }

    /// <summary>
    /// n selects the background: 0 only removes it, and 1 or 2 load one of two prefabs under
    /// fadeRoot. Out-of-range values change nothing, and the old background is destroyed before the
    /// new one loads.
    /// </summary>
    public IEnumerator ChangePaper(int n)
    {
        if (n < 0 || n > 2)
            yield break;

        string[] name = new string[] { null, "paper_test01", "paper_test02" };

        if (this.paperObj != null)
        {
            GameObject.Destroy(this.paperObj);
            this.paperObj = null;
        }

        if (name[n] != null)
        {
            var res = ResourceManager.LoadAssetAsync<GameObject>(name[n]);
            yield return new WaitUntil(() => res.IsDone);

            this.paperObj = GameObject.Instantiate<GameObject>(res.GetAsset<GameObject>(), this.fadeRoot, false);
        }
    }

    public void SetTeamLeader(ulong unit_id)
    {
        this.uiFooter.SetTeamLeader(unit_id);
    }

    public void SetTeamSub(ulong unit_id)
    {
        this.uiFooter.SetTeamSub(unit_id);
    }

    public void GotoTitle()
    {
        StopBGM();
        EngineSingleton<AppClient>.Instance.SetRestart();
    }

    public void GotoOpdemo()
    {
        Resources.UnloadUnusedAssets();
        base.LoadLevel("OpDemoScene");       
    }

    public void GotoPuzzle()
    {
        Resources.UnloadUnusedAssets();
        base.LoadLevel("PuzzleScene");      
    }

    /// <summary>
    /// Sets up a tutorial battle against the enemy configured for the current step, using the
    /// player's leader, the default sub character and the enemy's minimum level, then loads the
    /// puzzle scene. It returns false without loading when no enemy data is found.
    /// </summary>
    public bool GotoTutorialPuzzle()   // Tutorial
    {
        ulong enemyId;
        switch ((UI.Home.UITutorial.StepId)AppClient.AppOptions.TutorialStep)
        {
            case UI.Home.UITutorial.StepId.Battle1:
                enemyId = ResourceManager.GlobalDatabase.GetGlobalSettings().TutorialEnemy1Id;
                break;
            case UI.Home.UITutorial.StepId.Battle2:
                enemyId = ResourceManager.GlobalDatabase.GetGlobalSettings().TutorialEnemy2Id;
                break;
            case UI.Home.UITutorial.StepId.Battle3:
                enemyId = ResourceManager.GlobalDatabase.GetGlobalSettings().TutorialEnemy3Id;
                break;
            default:
                enemyId = 0;
                break;
        }

        var enemyInfo = ResourceManager.CharacterDatabase.GetEnemyData(enemyId);
        if (enemyInfo != null)
        {
            var playerData = ResourceManager.PlayerData;

            playerData.SetLeaderCharaID(ResourceManager.PlayerData.LeaderCharaID);
            playerData.SetSubCharaID(AppSettings.DefaultUnit.Sub);
            playerData.SetEnemyID(enemyInfo.EnemyId);
            playerData.SetEnemyLevel(enemyInfo.LevelMin);
            playerData.PopulateOtherCharas();

            this.GotoPuzzle();
            return true;
        }

        return false;
    }

    // Audio
    void loadCueSheet()
    {
        // Only these three cue sheets are requested, and setReady waits until loading them
        // completes.
        var names = new List<string>();
        names.Add("BuiltIn");
        names.Add("Common");
        names.Add("Home");
        EngineSingleton<CriAudioManager>.Instance.MatchCueSheets(names);
    }

    /// <summary>
    /// Returns the audio manager's value, which StopLoopSound takes to stop a looping sound.
    /// </summary>
    public static int PlaySound(SoundId se, bool loop = false)
    {
        return EngineSingleton<CriAudioManager>.Instance.PlaySound(se, loop);
    }

    public static void StopLoopSound(int index)
    {
        EngineSingleton<CriAudioManager>.Instance.StopLoopSound(index);
    }

    public void PlayBGM(SoundId bgm)
    {
        EngineSingleton<CriAudioManager>.Instance.PlayBGM(bgm);
    }

    public void StopBGM()
    {
        EngineSingleton<CriAudioManager>.Instance.StopBGM();
    }

    /// <summary>
    /// Enables or disables every header and footer button collected in Start; the arrays are only
    /// filled once Start has run.
    /// </summary>
    public void ActivateAllButtons(bool active)
    {
        for (int i = 0; i < this.headerBtn.Length; i++)
            this.headerBtn[i].enabled = active;

        for (int i = 0; i < this.footerBtn.Length; i++)
            this.footerBtn[i].enabled = active;
    }

    /// <summary>
    /// Waits for an idle screen, then starts the mansion tutorial only at the Mansion step. The
    /// enumerator is kept in coTutorial so that OnEnable can resume it.
    /// </summary>
    IEnumerator tutorialProc()
    {
        yield return new WaitUntil(() => UIManager.FadeController.CurrentState == UI.FadeController.EState.None && TransitionCtl.IsNone);

        if (this.tutorialUI.IsMansion)
        {
            this.coTutorial = this.tutorialMansion();
            StartCoroutine(this.coTutorial);
        }
    }

    /// <summary>
    /// Scripted mansion tutorial. It disables buttons, waits for the rooms, pairs a guest with room
    /// 101's owner and lets the player zoom into that room once. After the detail frame it waits
    /// for the player to leave and shows the final popups. It then marks the tutorial complete,
    /// saves, removes the overlay, restores the buttons and opens bonuses and news.
    /// </summary>
    IEnumerator tutorialMansion()
    {
        this.ActivateAllButtons(false);
        this.uiFooter.EnableBattleButton(false);
        this.uiFooter.EnableBattleStartButton(false);

        yield return new WaitUntil(() => this.mansion3d != null && this.mansion3d.IsRoomsReady);
        var room101 = this.mansion3d.FindRoom(101);
        yield return new WaitUntil(() => UIManager.FadeController.CurrentState == UI.FadeController.EState.None && TransitionCtl.IsNone);
        yield return new WaitForSeconds(0.5f);

        yield return this.tutorialUI.PopupAndWait(500010);

        ulong guestId;
        // The guest id comes from a fixed table keyed by the room owner's unit; any other owner
        // gets the default sub character.
        switch ((UnitId.Name)room101.OwnerId)
        {
            case UnitId.Name.Jonathan:
                guestId = 10050000;
                break;
            case UnitId.Name.Joseph:
                guestId = 20040000;
                break;
            case UnitId.Name.Jotaro3:
                guestId = 30050000;
                break;
            case UnitId.Name.Josuke:
                guestId = 40050000;
                break;
            case UnitId.Name.Giorno:
                guestId = 40020000;
                break;
            default:
                guestId = AppSettings.DefaultUnit.Sub;
                break;
        }

        yield return room101.ChangeGuest(guestId);

        var chrRoom = AppClient.GetCharacterRoom(room101.Id);
        // A room with a pending event switches to its event state.
        if (chrRoom.Event > 0)
            StartCoroutine(room101.CoSetState(global::Mansion3d.MansionRoom.RoomState.Event));

        yield return new WaitForSeconds(0.5f);
        yield return this.tutorialUI.PopupAndWait(500020);

        // Room taps are allowed only until the camera starts zooming, so exactly one room can be
        // chosen.
        this.IsDisableTapRoom = false;
        this.tutorialUI.ActivateFxRoom(true);
        yield return new WaitUntil(() => this.cam3d.IsZoom);
        this.IsDisableTapRoom = true;
        this.tutorialUI.ActivateFxRoom(false);
        yield return new WaitUntil(() => this.cam3d.IsZoomed && !this.tutorialUI.IsActiveFx);
        yield return new WaitForSeconds(2f);

        this.mansionUI.SkipCutIn();
        yield return new WaitUntil(() => !this.mansionUI.IsBusy);

        yield return this.tutorialUI.PopupAndWait(500030);
        yield return this.tutorialUI.PopupAndWait(500040);
        yield return this.tutorialUI.PopupAndWait(500050);

        this.PlayAnimIn("MansionDetail");
        this.uiFooter.EnableBackButton(true, true);
        this.tutorialUI.ActivateFxBackButton(true);
        // Zooming back out is the player's use of the highlighted Back button.
        yield return new WaitUntil(() => !this.cam3d.IsZoomed);
        this.tutorialUI.ActivateFxBackButton(false);
        yield return new WaitUntil(() => !this.IsFrameAnimClosing);

        // Jumps to the end of the detail OUT clip so the frame is hidden at once.
        this.PlayAnim("MansionDetailOUT", 1f);
        this.uiFooter.EnableBackButton(false, true);
        yield return new WaitUntil(() => !this.tutorialUI.IsActiveFx);

        yield return this.tutorialUI.PopupAndWait(500060);
        yield return this.tutorialUI.PopupAndWait(500070);
        yield return this.tutorialUI.PopupAndWait(500080);
        yield return this.tutorialUI.PopupAndWait(500090);
        yield return this.tutorialUI.PopupAndWait(500100);
        yield return this.tutorialUI.PopupAndWait(500110);

        this.ActivateAllButtons(true);
        this.tutorialUI.SetStep(UI.Home.UITutorial.StepId.Completed);
        AppClient.SaveOptions();

        // Tracks an analytics event tagged with the player's public id.
        com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_EVENT_TOKEN");
        adjustEvent.addCallbackParameter("app_user_id", AppClient.AppOptions.PublicId.ToString());
        com.adjust.sdk.Adjust.trackEvent(adjustEvent);

        GameObject.Destroy(this.tutorialUI.gameObject);

        this.uiHeader.EnableDiaPurchaseButton(true);
        this.coTutorial = null;
        this.coTutorialProc = null;
        this.uiFooter.EnableBackButton(true, true);

        // Pending login bonuses are shown before the home frame slides in.
        if (WebApiManager.LoginBonusCount > 0)
        {
            yield return new WaitForSeconds(0.3f);
            yield return this.procLoginBonus();
            this.PlayAnimIn(HomeAnim);
        }
        else
            this.PlayAnimIn(HomeAnim);

        OpenWebViewNewsTop();

        this.IsDisableTapRoom = false;
    }


    /// <summary>
    /// Instance of fadeExPrefab that TransitionCtl animates.
    /// </summary>
    GameObject fadeEx;
    /// <summary>
    /// Current background from ChangePaper, destroyed on every change.
    /// </summary>
    GameObject paperObj;

    // Mansion
    ResourceWrapper loadingMansion;
    /// <summary>
    /// Null until loadMansion instantiates it and again after unloadMansion; it stays non-null
    /// while the scene is still getting ready.
    /// </summary>
    MansionScene mansion3d;

    /// <summary>
    /// Mansion fade gate in Main_Tick: 0 waits for the 3D scene, 1 is fading in, and 100 means the
    /// page may be shown.
    /// </summary>
    int loadingScreen;

    // Story Card
    ResourceWrapper loadingStoryCard;
    /// <summary>
    /// Non-null while the story card window exists; the back key closes it before any other window.
    /// </summary>
    UI.Home.StoryCardWindow storyCardWindow;

    // Dia Confirm
    UI.Home.DiaConfirmWindow diaConfirmWindow;

    // Purchase
    ResourceWrapper loadingPurchase;
    UI.Home.PurchaseWindow purchaseWindow;

    // Present Box
    ResourceWrapper loadingPresentBox;
    UI.Home.PresentBoxWindow presentBoxWindow;

    // ChallengeWindow
    ResourceWrapper loadingChallenge;
    UI.Home.ChallengeWindow challengeWindow;

    // Login Bonus
    ResourceWrapper loadingLoginBonus;
    UI.Home.LoginBonusWindow loginBonusWindow;

    // Menu Window
    ResourceWrapper loadingMenuWindow;
    UI.Home.MenuWindow menuWindow;

    // Web View
    ResourceWrapper loadingWebViewWindow;
    UI.Home.WebViewWindow webViewWindow;

    // Info Window
    ResourceWrapper loadingInfoWindow;
    UI.Home.InfoWindow infoWindow;

    // Friend Room
    ResourceWrapper loadingFriendRoom;
    UI.Home.FriendRoom friendRoom;

    // Furniture Shop
    ResourceWrapper loadingFurnitureShop;
    UI.Home.FurnitureShop furnitureShop;

    // Furniture Change
    ResourceWrapper loadingFurnitureList;
    UI.Home.FurnitureChange furnitureChange;
    /// <summary>
    /// While true, OnClicked drops every click.
    /// </summary>
    bool changingFurnitureCategory;
    /// <summary>
    /// While true, OnClicked drops every click.
    /// </summary>
    bool buyingFurniture;

    // Character Change
    ResourceWrapper loadingCharacterList;
    UI.Home.CharacterChange characterChange;

    // Character Gacha
    ResourceWrapper loadingCharacterGacha;
    UI.Home.CharacterGacha characterGacha;

    // Furniture Gacha
    ResourceWrapper loadingFurnitureGacha;
    UI.Home.FurnitureGacha furnitureGacha;

    // Mansion.
    Mansion3d.MansionCamera cam3d;
    /// <summary>
    /// Viewport position where the current touch began, compared with the end position to detect a
    /// tap.
    /// </summary>
    Vector3 touched;
    /// <summary>
    /// Whether the current touch began over a UI element; such touches never select a room.
    /// </summary>
    bool isOnGui;

    /// <summary>
    /// Registered in PostInit in this order, and the state machine's size is taken from this member
    /// count.
    /// </summary>
    public enum State
    {
        Setup,
        Opdemo,
        Main,
        End,
    };

    /// <summary>
    /// Set when the Mansion page loads; CurrentRoom and the room buttons read through it.
    /// </summary>
    UI.Home.Mansion mansionUI;

    // SE
    bool isBattleResult = false;

    // Cut Scene
    Coroutine coTutorialProc;

    // Tutorial
    UI.Home.UITutorial tutorialUI;
    /// <summary>
    /// The running mansion tutorial enumerator. It is kept so OnEnable can restart it and cleared
    /// when the tutorial ends.
    /// </summary>
    System.Collections.IEnumerator coTutorial;
}
#pragma warning restore 618
