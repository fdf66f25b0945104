/*
 * Builds the home scene by hand inside a test host and drives it the way a player would, checking
 * both what the UI shows and what the test server keeps. The helpers at the top create GameObjects
 * and components as the editor would, register prefabs by name with Resources or keep them as
 * templates in fields, and simulate clicks, taps and frames through Host. Boot starts TestServer,
 * loads HomeScene, waits for player data, registers the shared prefabs and builds the scene root,
 * which it stores in the static scene field that every helper reads. Each test begins with Boot or
 * BootToMansion, then registers the prefabs its page loads, acts, and advances frames with
 * Host.RunUntil until the expected state holds.
 */
using System;
using System.Collections;
using System.Linq;
using Mansion3d;
using TMPro;
using UI;
using UI.Home;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tests share one static scene field, so a helper that reads it only works after Boot has run
/// in the same test.
/// </summary>
public class HomeTests
{
	// ---- building the scene and its prefabs as the editor would ----

	internal static GameObject Obj(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		// worldPositionStays is false, so the child keeps its new local identity transform under
		// the parent instead of being moved to keep a world position.
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// Each component gets its own new child object, so two components built through these helpers
	/// never share a GameObject. Text, Anim and Btn are shorthands for the three component types
	/// the scene builders use most.
	/// </summary>
	internal static T Add<T>(string name, Transform parent) where T : Component => Obj(name, parent).AddComponent<T>();
	internal static TextMeshProUGUI Text(string name, Transform parent) => Add<TextMeshProUGUI>(name, parent);
	internal static Animator Anim(string name, Transform parent) => Add<Animator>(name, parent);
	internal static Button Btn(string name, Transform parent) => Add<Button>(name, parent);

	// Built inactive so nothing runs before its fields are set, then registered as a prefab.
	internal static GameObject Prefab(string name, Action<GameObject> build)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		build(go);
		// Registration comes only after build has run, so anything that loads this name finds the
		// finished object. The name is the only link, so it must match exactly what the scene asks
		// for.
		Resources.Register(name, go);
		return go;
	}

	// A prefab held in a field rather than loaded by name.
	internal static GameObject Template(string name, Action<GameObject> build = null)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		build?.Invoke(go);
		// Fields keep whatever Host.MakePrefab returns, so callers use the return value rather
		// than the go built above. build may be null, which leaves a bare inactive object.
		return Host.MakePrefab(go);
	}

	/// <summary>
	/// Calls the button's click handler directly with a fresh event, so no raycast or EventSystem
	/// routing is involved and the button need not be under a pointer.
	/// </summary>
	internal static void Click(Button button) => button.OnPointerClick(new PointerEventData());

	/// <summary>
	/// A touch begins on one frame and ends on the next. Clearing the touch array on a third frame
	/// keeps later frames from still seeing a touch, which code waiting for a fresh tap would
	/// otherwise read as input.
	/// </summary>
	static void Tap()
	{
		Input.touches = new[] { new Touch { phase = TouchPhase.Began } };
		Host.Step();
		Input.touches = new[] { new Touch { phase = TouchPhase.Ended } };
		Host.Step();
		Input.touches = new Touch[0];
		Host.Step();
	}

	/// <summary>
	/// Set by Boot, and replaced by the retired-battle test when it builds a second HomeScene.
	/// </summary>
	internal static HomeScene scene;

	// The engine, the server and the player as the title scene leaves them, then the home scene.
	static void Boot(int tutorialStep = (int)UITutorial.StepId.Completed, Action morePrefabs = null)
	{
		TestServer.Start();
		// Static request state outlives Host.Reset; a fresh start has made no date request yet.
		AppClient.ReqWebApiDate = AppClient.ReqWebApiDateState.None;
		TestServer.StartScene("HomeScene");
		// Everything below depends on the player data the server returned, so nothing is built
		// until it is ready. If it never becomes ready, the assertion fails here rather than in
		// some later step.
		Assert.True(Host.RunUntil(() => ResourceManager.IsPlayerDataReady));
		// Set after the player data has loaded and before the scene exists, so the scene starts
		// with this step.
		AppClient.AppOptions.TutorialStep = tutorialStep;
		// Assigned before the scene is built, so any dialog opened from the first frame on uses
		// this template.
		EngineSingleton<UIManager>.Instance.commonDialogPrefab = DialogPrefab();
		RegisterPrefabs();
		morePrefabs?.Invoke();
		// BuildScene activates the root as its last step, so the scene only begins running at this
		// line.
		scene = BuildScene();
	}

	// Boots and closes the login bonus the server has for the player, up to the idle mansion.
	internal static void BootToMansion(Action morePrefabs = null)
	{
		Boot(morePrefabs: morePrefabs);
		// The pattern match is false while no window exists yet, so the wait covers both the
		// window's creation and its IsReady. The close button is clicked only after that.
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<LoginBonusWindow>() is LoginBonusWindow w && w.IsReady));
		Click(UnityEngine.Object.FindObjectOfType<LoginBonusWindow>().closeButton);
		Assert.True(Host.RunUntil(() => IsIdle));
	}

	/// <summary>
	/// The null check comes first because the state machine does not exist until the scene has
	/// started. The last condition keeps a login bonus window that is still closing from counting
	/// as idle.
	/// </summary>
	internal static bool IsIdle => scene.stateMachine != null && scene.stateMachine.CurrentStateId == (int)HomeScene.State.Main
		&& scene.IsReady && HomeScene.TransitionCtl.IsNone && !scene.IsFrameAnimClosing
		&& UnityEngine.Object.FindObjectOfType<LoginBonusWindow>() == null;

	internal static GameObject DialogPrefab()
	{
		// Sizes match what AnswerDialog indexes: two button roots and six buttons, each button
		// under its own parent, with three texts and three animators.
		return Template("CommonDialog", go =>
		{
			go.AddComponent<Canvas>();
			Obj("Root", go.transform);
			var d = go.AddComponent<CommonDialog>();
			d.descText = Text("Desc", go.transform);
			d.buttonRoot = new Transform[2];
			d.button = new Button[6];
			for (int i = 0; i < 2; i++) d.buttonRoot[i] = Obj("Root" + i, go.transform).transform;
			for (int i = 0; i < 6; i++) d.button[i] = Btn("Button" + i, Obj("ButtonParent" + i, go.transform).transform);
			d.buttonText = Enumerable.Range(0, 3).Select(i => Text("ButtonText" + i, go.transform)).ToArray();
			d.buttonAnim = Enumerable.Range(0, 3).Select(i => Anim("ButtonAnim" + i, go.transform)).ToArray();
		});
	}

	// Answers the open dialog: 0 and 1 are the two-button dialog's buttons, 2 the one-button dialog's.
	static void AnswerDialog(int button)
	{
		// Waits for both the AppClient flag and the dialog object. The extra Step gives the dialog
		// one frame of its own before the click. Afterwards the method returns only once the flag
		// has cleared, so the caller continues with the dialog closed.
		Assert.True(Host.RunUntil(() => EngineSingleton<AppClient>.Instance.IsDialogActive && UnityEngine.Object.FindObjectOfType<CommonDialog>() != null));
		Host.Step();
		UnityEngine.Object.FindObjectOfType<CommonDialog>().button[button].OnPointerClick(new PointerEventData());
		Assert.True(Host.RunUntil(() => !EngineSingleton<AppClient>.Instance.IsDialogActive));
	}

	/// <summary>
	/// Registers everything the idle mansion loads by name: the mansion page, three cut-in
	/// variants, the first-floor root with three rooms, two wallpapers, three furnishings, six
	/// characters, the login bonus window, the Other page and four character-icon prefabs.
	/// </summary>
	static void RegisterPrefabs()
	{
		Prefab("Mansion03", go =>
		{
			var m = go.AddComponent<Mansion>();
			m.anim = go.AddComponent<Animator>();
			// One root on each side; the friend-room test reads the left root's cut-in as the
			// owner's.
			m.CutinRoots = new[] { Obj("CutinLeft", go.transform), Obj("CutinRight", go.transform) };
			m.uiRoomInfo = Add<UIRoomInfo>("RoomInfo", go.transform);
			m.uiRoomInfo.anim = m.uiRoomInfo.gameObject.AddComponent<Animator>();
			m.lockText = Text("LockText", go.transform);
			m.unlockButton = Btn("UnlockButton", go.transform);
			m.uiScreenshotObj = Obj("Screenshot", go.transform);
			Btn("Button", m.uiScreenshotObj.transform);
			m.roomUnlockPrefab = Template("RoomUnlock");
			m.expTagRoot = Obj("ExpTag", go.transform).transform;
			m.expText = Text("ExpText", m.expTagRoot);
			m.coinText = Text("CoinText", m.expTagRoot);
			m.expAnim = Anim("ExpAnim", go.transform);
			m.coinAnim = Anim("CoinAnim", go.transform);
			m.expParticlePrefab = Template("ExpParticle", p => p.AddComponent<ParticleSystem>());
		});
		// The three cut-in prefabs have the same shape and differ only in the name they are loaded
		// by.
		foreach (var side in new[] { "CutIn_Left", "CutIn_Right", "CutIn_FriendRoom" })
			Prefab(side, go =>
			{
				var c = go.AddComponent<UICutIn>();
				c.anim = go.AddComponent<Animator>();
				c.balloon = Anim("Balloon", go.transform);
				c.text = Text("Text", go.transform);
				c.nameText = Text("Name", go.transform);
				c.charaRoot = Obj("Chara", go.transform).transform;
				c.canvas = go.AddComponent<Canvas>();
			});
		Prefab("MansionSceneRoot_1F", go =>
		{
			var mansion = go.AddComponent<MansionScene>();
			var cam = Obj("Camera3d", go.transform);
			mansion.cam3d = cam.AddComponent<MansionCamera>();
			mansion.cam3d.camera = cam.AddComponent<Camera>();
			// Slot 0 holds no prefab; slots 1 to 3 are the Lock, Unlock and Event templates.
			mansion.roomStatePrefab = new[] { null, Template("Lock"), Template("Unlock"), Template("Event") };
			// Three rooms, each under its own Room1 to Room3 object and placed 10 units apart
			// along x. Each room has Owner, Guest and Special anchors in trs and two character
			// slots in chr.
			for (int i = 0; i < 3; i++)
			{
				var root = Obj("Room" + (i + 1), go.transform);
				root.transform.localPosition = new Vector3(i * 10, 0, 0);
				var room = Add<MansionRoom>("Room", root.transform);
				room.trs = new[] { Obj("Owner", room.transform).transform, Obj("Guest", room.transform).transform, Obj("Special", room.transform).transform };
				room.chr = new Character[2];
				Add<SkinnedMeshRenderer>("Wall", room.transform);
			}
		});
		// Wallpapers are registered as materials rather than GameObjects, under their folder
		// paths.
		Resources.Register("Room_Materials/wallpaper_000", new Material());
		Resources.Register("Room_Materials/wallpaper_001", new Material());
		foreach (var file in new[] { "wall_clock", "sofa", "trophy" })
			Prefab("Room_Furnishings/" + file, go => go.AddComponent<SkinnedMeshRenderer>());
		// Each model's CharaController lists three motions named chara + "_" + motion.
		// Concatenating an enum uses its name, so for chara_1001 the Wait entry is
		// "chara_1001_Wait". The inner loop below registers a prefab under exactly those names, so
		// every listed motion can be loaded.
		foreach (var chara in new[] { "chara_1001", "chara_1005", "chara_2001", "chara_2004", "chara_3001", "chara_3005" })
		{
			Prefab(chara + "_model", go =>
			{
				var c = go.AddComponent<CharaController>();
				foreach (var motion in new[] { ECharaMotion.Wait, ECharaMotion.Atk, ECharaMotion.BattleWait })
					c.motionData.Add(new CharaController.MotionData { Motion = motion, ModelName = chara + "_" + motion });
			});
			foreach (var motion in new[] { ECharaMotion.Wait, ECharaMotion.Atk, ECharaMotion.BattleWait })
				Prefab(chara + "_" + motion, go =>
				{
					Anim("Body", go.transform);
					Add<SkinnedMeshRenderer>("Mesh", go.transform);
				});
		}
		// Seven days, each under a Day object with its own reward text, icon and stamp. The login
		// bonus test reads the stamps and reward texts by day index.
		Prefab("LoginBonusWindow", go =>
		{
			var w = go.AddComponent<LoginBonusWindow>();
			w.anim = go.AddComponent<Animator>();
			w.titleText = Text("Title", go.transform);
			w.rewardTexts = new TextMeshProUGUI[7];
			w.rewardIcons = new Image[7];
			w.stamps = new GameObject[7];
			for (int i = 0; i < 7; i++)
			{
				var day = Obj("Day" + (i + 1), go.transform);
				w.rewardTexts[i] = Text("Reward", day.transform);
				w.rewardIcons[i] = Add<Image>("Icon", day.transform);
				w.stamps[i] = Obj("Stamp", day.transform);
			}
			w.closeButton = Btn("Close", go.transform);
		});
		Prefab("Other", go => go.AddComponent<Other>());
		// The four icon prefabs share one shape; tag is an empty array.
		foreach (var name in new[] { "CharacterListIcon", "CharacterIconM", "CharacterSelectIcon", "CharacterBondsIcon" })
			Prefab(name, go =>
			{
				var icon = go.AddComponent<CharacterIcon>();
				icon.image = Add<Image>("Image", go.transform);
				icon.tag = new GameObject[0];
			});
	}

	/// <summary>
	/// The EventSystem is created first. The root stays inactive while HomeScene and its children
	/// are filled in; Unity does not call Awake or OnEnable on components of an inactive object, so
	/// the scene sees every field set when it starts.
	/// </summary>
	static HomeScene BuildScene()
	{
		new GameObject("EventSystem").AddComponent<EventSystem>();
		var root = new GameObject("HomeSceneRoot");
		root.SetActive(false);
		root.AddComponent<Canvas>();
		var s = root.AddComponent<HomeScene>();
		var frame = Obj("Base", root.transform);
		frame.AddComponent<Canvas>();
		s.baseRoot = Obj("BaseRoot", frame.transform).transform;
		s.headerRoot = Obj("Header", root.transform).transform;
		s.footerRoot = Obj("Footer", root.transform).transform;
		s.fadeRoot = Obj("FadeRoot", root.transform).transform;
		s.fadeExPrefab = Template("FadeEx", go => go.AddComponent<Animator>());
		// One slot per RewardTypeId value, all left null.
		s.rewardIcons = new Sprite[Enum.GetValues(typeof(RewardTypeId)).Length];
		s.frameAnim = Anim("Frame", root.transform);
		s.helpDialogPrefab = Template("HelpDialog", go =>
		{
			var p = go.AddComponent<UI.TutorialPopup>();
			p.text = Text("Text", go.transform);
			p.image = Add<Image>("Image", go.transform);
			p.closeButton = Btn("Close", go.transform);
		});

		var h = s.uiHeader = Add<UIHeader>("UIHeader", s.headerRoot);
		h.charaName = Text("CharaName", h.transform);
		h.itemName = Text("ItemName", h.transform);
		h.itemSide = Text("ItemSide", h.transform);
		h.itemType = Text("ItemType", h.transform);
		h.UIHeaderCoin = Add<UICoin>("Coin", h.transform);
		// Coin, point and diamond use UnityEngine.UI.Text; the other header labels are
		// TextMeshPro.
		h.UIHeaderCoin.text = Add<Text>("Text", h.UIHeaderCoin.transform);
		h.UIHeaderPoint = Add<UIPoint>("Point", h.transform);
		h.UIHeaderPoint.text = Add<Text>("Text", h.UIHeaderPoint.transform);
		h.diamond = Add<UIDiamond>("Diamond", h.transform);
		h.diamond.text = Add<Text>("Text", h.diamond.transform);
		h.diamond.plusButton = Btn("PlusButton", h.diamond.transform);
		h.rank = Add<UIRank>("Rank", h.transform);
		h.rank.levelText = Text("Level", h.rank.transform);
		h.rank.expGauge = Add<Image>("Gauge", h.rank.transform);
		h.rank.center = Obj("Center", h.rank.transform).transform;
		h.storyCardBanner = Add<Image>("StoryCardBanner", h.transform);
		h.storyCardProgress = Text("StoryCardProgress", h.transform);
		// Both badges start inactive. The present and challenge tests assert they are on after
		// boot, so the scene itself turns them on. The buttons are found by the paths
		// UIHeader/PresentButton and UIHeader/ChallengeButton.
		h.presentBadge = Obj("PresentBadge", Btn("PresentButton", h.transform).transform);
		h.presentBadge.SetActive(false);
		h.challengeBadge = Obj("ChallengeBadge", Btn("ChallengeButton", h.transform).transform);
		h.challengeBadge.SetActive(false);
		Btn("MenuButton", h.transform);
		h.beneCountTicker = Anim("BeneTicker", h.transform);
		h.beneCountText = Text("BeneCount", h.beneCountTicker.transform);
		// Each tab's Button is named Button inside its tab object. The order Follow, Followers,
		// Search is the order the friend test indexes with listKindId.
		h.friendTabs = new[] { "FollowTab", "FollowersTab", "SearchTab" }.Select(t => Btn("Button", Obj(t, h.transform).transform)).ToArray();

		var f = s.uiFooter = Add<UIFooter>("UIFooter", s.footerRoot);
		f.makeoverButton = Add<UIButton>("MakeoverButton", f.transform);
		// A UIButton and a Button share this object, so the path lookup UIFooter/MakeoverButton
		// finds the Button the furniture test clicks.
		f.makeoverButton.gameObject.AddComponent<Button>();
		f.charaChangeButtonAnim = Anim("CharaChangeAnim", f.transform);
		f.backButton = Btn("BackButton", f.transform).gameObject;
		Obj("Arrow", f.backButton.transform);
		f.charachangeButton = Btn("CharaChangeButton", f.transform).gameObject;
		f.favoriteButton = Obj("FavoriteButton", f.transform);
		f.favoriteButton.AddComponent<Animator>();
		Btn("Button", f.favoriteButton.transform);
		f.profileButton = Btn("ProfileButton", f.transform).gameObject;
		f.beneObject = Obj("Bene", f.transform);
		f.beneObject.AddComponent<Animator>();
		Btn("BeneButton", f.beneObject.transform);
		f.textFriendNum = Text("FriendNum", Obj("FriendNumRoot", f.transform).transform);
		var guest = Obj("Guest", f.transform);
		// Starts inactive, like the header badges.
		guest.SetActive(false);
		f.guest = guest.AddComponent<UIGuestButton>();
		f.guest.iconRoot = Obj("IconRoot", guest.transform).transform;
		f.guest.iconAnim = Anim("IconAnim", guest.transform);
		// These buttons exist only to be found by name. Tests reach them through paths such as
		// UIFooter/GachaButton and UIFooter/PlaceButton.
		foreach (var name in new[] { "GachaButton", "CharaButton", "ShopButton", "MakeoverButton2", "PlaceButton", "BattleButton", "BattleStartButton", "FriendListButton", "QuestionButton" })
			Btn(name, f.transform);

		// Activation runs the scene's startup with every field set, as the comment on BuildScene's
		// first lines explains.
		root.SetActive(true);
		return s;
	}

	// ---- tests ----

	[Fact]
	public void LoginBonusIsShownFromTheServersStateBeforeTheMansionIsUsed()
	{
		// Only Boot is used here, because BootToMansion would close the window before it could be
		// inspected.
		Boot();
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<LoginBonusWindow>() is LoginBonusWindow w && w.IsReady));
		var window = UnityEngine.Object.FindObjectOfType<LoginBonusWindow>();
		// While the window is up the page is already the mansion, but the state machine is still
		// in Setup, not Main.
		Assert.Equal(UI.Home.PageId.Mansion, scene.CurrentId);
		Assert.Equal((int)HomeScene.State.Setup, scene.stateMachine.CurrentStateId);

		// Bonus 1 is on its third day: days 1 to 3 are stamped, its seven days list their rewards.
		Assert.Equal("Daily bonus", window.titleText.text);
		Assert.Equal(new[] { true, true, true, false, false, false, false }, window.stamps.Select(s => s.activeSelf));
		Assert.Equal("Coins x300", window.rewardTexts[0].text);
		Assert.Equal("Diamonds x100", window.rewardTexts[2].text);

		// Only the bonus flagged for a pop-up is shown, once; closing it lets the scene go on.
		Click(window.closeButton);
		Assert.True(Host.RunUntil(() => IsIdle));
		Assert.Null(UnityEngine.Object.FindObjectOfType<LoginBonusWindow>());
		// Closing the window clears the pop-up flag, so the same bonus would not open again.
		Assert.False(WebApiManager.LoginBonusState[0].pop_up_flag);
	}

	[Fact]
	public void PagesSwitchThroughTheStateMachineAndBackReturnsToTheMansion()
	{
		BootToMansion();
		var mansion = scene.Current;
		Assert.IsType<Mansion>(mansion);
		Assert.True(scene.MansionUI.gameObject.activeSelf);

		// A page asked for is loaded after the fade-out and shown with the fade-in.
		scene.RegisterNextPage(UI.Home.PageId.Other);
		Assert.True(Host.RunUntil(() => scene.CurrentId == UI.Home.PageId.Other && IsIdle));
		var other = scene.Current;
		Assert.IsType<Other>(other);
		Assert.Equal(UI.Home.PageId.Mansion, other.Previous);
		// The hidden mansion also turns off the 3D camera. Both come back when the test returns to
		// the mansion below.
		Assert.False(mansion.gameObject.activeSelf);
		Assert.False(MansionScene.Instance.cam3d.camera.enabled);

		// Back on the page returns to the page before it, which was kept.
		Click(scene.uiFooter.backButton.GetComponent<Button>());
		Assert.True(Host.RunUntil(() => scene.CurrentId == UI.Home.PageId.Mansion && IsIdle));
		Assert.Same(mansion, scene.Current);
		Assert.Equal(UI.Home.PageId.Other, mansion.Previous);
		// The mansion is the same instance as before, but it comes back not selected.
		Assert.False(mansion.IsSelected);
		Assert.True(mansion.gameObject.activeSelf);
		Assert.True(MansionScene.Instance.cam3d.camera.enabled);
		Assert.False(other.gameObject.activeSelf);
	}

	[Fact]
	public void AfterARetiredBattleHomeFadesInOnTheMansion()
	{
		BootToMansion();
		Assert.True(ResourceManager.IsBuiltInAssetReady);

		// Back from a retired battle: no result page, the mansion behind the battle's black fade.
		ResourceManager.PlayerData.SetBattleResult(new BattleResultData { IsRetire = true });
		// Leaves for the puzzle scene and returns, as a real battle would. The scene base is
		// cleared before HomeScene loads again.
		SceneManager.LoadScene("PuzzleScene");
		Host.Step();
		Engine.SetSceneBase(null);
		SceneManager.LoadScene("HomeScene");
		Host.Step();
		// The hand-built objects are made again for the new load, as Boot does. The server and
		// player data are kept from the first boot, which is why IsFirstScene is false below.
		RegisterPrefabs();
		scene = BuildScene();
		// Besides idling, the wait requires the fade to be over, so the mansion is fully visible
		// before the asserts.
		Assert.True(Host.RunUntil(() => IsIdle && UIManager.FadeController.CurrentState == UI.FadeController.EState.None));
		Assert.False(scene.IsFirstScene);
		Assert.Equal(UI.Home.PageId.Mansion, scene.CurrentId);
	}

	[Fact]
	public void ARoomsOwnerIsChangedWithItsModelAndSaved()
	{
		BootToMansion();
		var mansion = MansionScene.Instance;
		Assert.True(Host.RunUntil(() => mansion.IsRoomsReady));
		var room = mansion.FindRoom(101);
		Assert.Equal(30010000UL, room.OwnerId);
		Assert.Equal(30010000UL, room.Owner.Id);
		Assert.NotNull(room.Owner.MainController);

		bool done = false;
		// The test class is not a MonoBehaviour, so the scene hosts the coroutine. The callback
		// flips done, which the next line waits on.
		scene.StartCoroutine(room.ChangeOwner(10010000UL, 0UL, true, () => done = true));
		Assert.True(Host.RunUntil(() => done));

		Assert.Equal(10010000UL, room.Owner.Id);
		Assert.Equal(10010000UL, AppClient.GetCharacterRoom(101).Id);
		Assert.Contains(AppClient.GetCharacterRooms(), r => r.Room == 101 && r.Id == 10010000UL);
		// The change stays pending until SaveOwner is called, even though AppClient already shows
		// the new owner.
		Assert.True(room.IsOwnerChanged());
		room.SaveOwner();
		Assert.False(room.IsOwnerChanged());
	}

	// Zooms into the room and closes the help that its first visit shows.
	static MansionRoom ZoomIntoRoom(int roomId)
	{
		Assert.True(Host.RunUntil(() => MansionScene.Instance.IsRoomsReady));
		var room = MansionScene.Instance.FindRoom(roomId);
		scene.MansionUI.Zoom(room);
		Assert.True(Host.RunUntil(() => scene.IsActiveHelp));
		Click(UnityEngine.Object.FindObjectOfType<UI.TutorialPopup>().closeButton);
		Assert.True(Host.RunUntil(() => !scene.IsActiveHelp && !scene.MansionUI.IsBusy));
		return room;
	}

	[Fact]
	public void ARoomsOwnerIsChosenFromTheCharacterListAndKept()
	{
		BootToMansion();
		// These prefabs are registered after boot because only the character list loads them.
		// CharacterListArea has ten icon slots.
		Prefab("CharacterList", go =>
		{
			var change = go.AddComponent<CharacterChange>();
			change.listRoot = Obj("List", go.transform).transform;
			change.arrowButton = new[] { Add<ButtonEx>("Left", go.transform), Add<ButtonEx>("Right", go.transform) };
		});
		Prefab("CharacterListArea", go => go.AddComponent<CharacterListPanel>().iconRoots = Enumerable.Range(0, 10).Select(i => Obj("Slot" + i, go.transform).transform).ToArray());
		var room = ZoomIntoRoom(101);

		// The list shows an icon per unit, and its help the first time, once the icons are loaded.
		Click(scene.footerRoot.Find("UIFooter/CharaChangeButton").GetComponent<Button>());
		Assert.True(Host.RunUntil(() => scene.IsActiveHelp));
		var icons = UnityEngine.Object.FindObjectsOfType<CharacterIcon>();
		// Compares sorted ids, so the check holds whatever order the icons are laid out in.
		Assert.Equal(AppClient.GetPlayerUnitAll().OrderBy(id => id), icons.Select(i => i.Id).OrderBy(id => id));
		Click(UnityEngine.Object.FindObjectOfType<UI.TutorialPopup>().closeButton);
		Assert.True(Host.RunUntil(() => !scene.IsActiveHelp));

		// A tapped icon's unit moves in; Place keeps it.
		icons.First(i => i.Id == 10010000UL).OnPointerClick(new PointerEventData());
		// Waiting for the frame animation to finish as well keeps the Place click below from
		// arriving while the frame is still moving.
		Assert.True(Host.RunUntil(() => room.Owner != null && room.Owner.Id == 10010000UL && !scene.IsFrameAnimClosing));
		Click(scene.footerRoot.Find("UIFooter/PlaceButton").GetComponent<Button>());
		Assert.True(Host.RunUntil(() => !scene.IsSubWindow));
		// Place saves the change, so nothing is left pending and AppClient keeps the new owner.
		Assert.False(room.IsOwnerChanged());
		Assert.Equal(10010000UL, AppClient.GetCharacterRoom(101).Id);
	}

	/// <summary>
	/// Builds a leader or sub panel inline under the page, not as a registered prefab. The
	/// RectTransform is added before the other components.
	/// </summary>
	static CharacterSimple Simple(string name, Transform parent)
	{
		var go = Obj(name, parent);
		go.AddComponent<RectTransform>();
		var simple = go.AddComponent<CharacterSimple>();
		simple.iconRoot = Obj("Icon", go.transform).transform;
		simple.levelText = Text("Level", go.transform);
		simple.powerText = Text("Power", go.transform);
		simple.skillLevel = Text("SkillLevel", go.transform);
		simple.skillDesc = Text("SkillDesc", go.transform);
		simple.frame = Obj("Frame", go.transform);
		simple.xmark = Obj("XMark", go.transform);
		simple.detailButton = Btn("Detail", go.transform);
		simple.unlockButton = Btn("Unlock", go.transform);
		simple.skillIcon = Add<CharacterSkillIcon>("Skill", go.transform);
		simple.skillIcon.skillRangeRoot = Obj("Ranges", simple.skillIcon.transform).transform;
		simple.skillIcon.skillRangeIcon = Add<Image>("Range", simple.skillIcon.transform);
		simple.skillIcon.skillTypeIcon = Add<Image>("Type", simple.skillIcon.transform);
		return simple;
	}

	[Fact]
	public void ALevelTicketRaisesTheShownUnitsExpOneTicketAPress()
	{
		BootToMansion();
		Prefab("CharacterSelect02", go =>
		{
			var page = go.AddComponent<CharacterSelect>();
			page.root = Obj("Root", go.transform).transform;
			page.mainRoot = Obj("Main", page.root).transform;
			page.chrSimple = new[] { Simple("Leader", page.mainRoot), Simple("Sub", page.mainRoot) };
			page.chrTable = Add<CharacterTable>("Table", page.mainRoot);
			page.chrTable.listRoot = Obj("List", page.chrTable.transform).transform;
			page.chrTable.pagePrefab = Template("TablePage");
			page.chrFolder = Add<CharacterFolder>("Folder", page.mainRoot);
			page.chrFolder.iconRoot = Obj("Icons", page.chrFolder.transform).transform;
			page.arrowButton = new[] { Add<ButtonEx>("Left", go.transform), Add<ButtonEx>("Right", go.transform) };
		});
		Prefab("CharacterDetail", go =>
		{
			var d = go.AddComponent<CharacterDetail>();
			foreach (var field in new[] { "nameText", "levelText", "powerText", "skillNameText", "skillLevelText", "skillDescText", "leaderSkillText" })
				typeof(CharacterDetail).GetField(field).SetValue(d, Text(field, go.transform));
			d.iconRoot = Obj("Icons", go.transform).transform;
			d.unlockButton = Btn("Unlock", go.transform);
			d.skillTicketButton = Btn("SkillTicket", go.transform);
			d.levelTicketButton = Btn("LevelTicket", go.transform);
			d.helpButton = Btn("Help", go.transform);
			d.levelTicketUpPrefab = Template("LevelTicketUp", t =>
			{
				var up = t.AddComponent<LevelTicketUp>();
				up.levelNum = Text("Level", t.transform);
				up.powerNum = Text("Power", t.transform);
				up.expGauge = Add<CommonGauge>("Gauge", t.transform);
				up.expGauge.gameObject.AddComponent<Image>();
				up.maxupRoot = Obj("MaxUp", t.transform);
				up.maxupText = Text("MaxUpText", t.transform);
				up.anim = t.AddComponent<Animator>();
				up.levelupAnim = Anim("LevelUp", t.transform);
			});
		});
		Click(scene.footerRoot.Find("UIFooter/CharaButton").GetComponent<Button>());
		Assert.True(Host.RunUntil(() => scene.CurrentId == UI.Home.PageId.CharacterSelect && IsIdle));
		var page = (CharacterSelect)scene.Current;

		// The leader's detail, after its help on the first visit.
		Click(page.Leader.detailButton);
		Assert.True(Host.RunUntil(() => scene.IsActiveHelp));
		Click(UnityEngine.Object.FindObjectOfType<UI.TutorialPopup>().closeButton);
		var detail = UnityEngine.Object.FindObjectOfType<CharacterDetail>();
		Assert.True(Host.RunUntil(() => !scene.IsActiveHelp && !page.IsOpenSubWindow && detail.Id == 30010000UL));
		var unit = ResourceManager.CharacterDatabase.GetUnitData(30010000UL);
		ulong exp = unit.variant.Exp;
		int tickets = ResourceManager.PlayerData.LevelTicket;

		// One press uses one ticket: the server adds its exp to the shown unit, and the detail shows the new level.
		Click(detail.levelTicketButton);
		// The ticket window is already open when the click returns. The longer 60 limit on the
		// next wait leaves room for the server call and the window's animations.
		Assert.True(page.IsOpenTicketWindow);
		Assert.True(Host.RunUntil(() => !page.IsOpenTicketWindow, 60f));
		unit = ResourceManager.CharacterDatabase.GetUnitData(30010000UL);
		// The exp rises by exactly one LevelTicketExp and the ticket count falls by one.
		Assert.Equal(exp + (ulong)ResourceManager.GlobalDatabase.GetGlobalSettings().LevelTicketExp, unit.variant.Exp);
		Assert.Equal(tickets - 1, ResourceManager.PlayerData.LevelTicket);
		// The level text has the form level/max, for example "5/40" for level 5 with a maximum of
		// 40, and is read from the reloaded unit data.
		Assert.True(Host.RunUntil(() => detail.levelText.text == string.Format("{0}/{1}", unit.variant.Level, unit.variant.MaxLevel)));
	}

	[Fact]
	public void ARoomsSpotTutorialIsShownOnceAndTheFavouriteChosenThereIsKept()
	{
		BootToMansion();
		Assert.True(Host.RunUntil(() => MansionScene.Instance.IsRoomsReady));
		var room = MansionScene.Instance.FindRoom(101);
		// False before the first zoom and true once the help is shown, so the flag is set on
		// showing, not on closing.
		Assert.False(AppClient.SpotTutorial.CheckMansionRoom());

		// The first zoom into a room brings its help once the camera has arrived.
		scene.MansionUI.Zoom(room);
		Assert.True(Host.RunUntil(() => scene.IsActiveHelp));
		Assert.True(MansionScene.Instance.cam3d.IsZoomed);
		Assert.Same(room, MansionScene.Instance.GetCurrentTargetRoom());
		var help = UnityEngine.Object.FindObjectOfType<UI.TutorialPopup>();
		Assert.Equal("Help: the shared mansion rooms.", help.text.text);
		Assert.True(AppClient.SpotTutorial.CheckMansionRoom());

		Click(help.closeButton);
		Assert.True(Host.RunUntil(() => !scene.IsActiveHelp && !scene.MansionUI.IsBusy));

		// The room's owner becomes the favourite.
		var favorite = scene.footerRoot.Find("UIFooter/FavoriteButton").GetComponent<Animator>();
		// The favourite button's animator is in state OFF before the click and ON after it.
		Assert.True(Host.RunUntil(() => favorite.GetCurrentAnimatorStateInfo(0).IsName("OFF")));
		Click(scene.footerRoot.Find("UIFooter/FavoriteButton/Button").GetComponent<Button>());
		Assert.True(Host.RunUntil(() => favorite.GetCurrentAnimatorStateInfo(0).IsName("ON")));

		// Out and in again: the help is not shown a second time, and the favourite is still on.
		scene.MansionUI.Zoom(room);
		Assert.True(Host.RunUntil(() => !MansionScene.Instance.cam3d.IsZoom && IsIdle));
		scene.MansionUI.Zoom(room);
		Assert.True(Host.RunUntil(() => MansionScene.Instance.cam3d.IsZoomed && !scene.MansionUI.IsBusy));
		// The result is ignored: this just runs a second of frames so that a help, if one were
		// coming, would have appeared.
		Host.RunUntil(() => false, 1f);
		Assert.False(scene.IsActiveHelp);
		Assert.True(favorite.GetCurrentAnimatorStateInfo(0).IsName("ON"));
	}

	[Fact]
	public void RewardTextNamesEachKindOfRewardAndCreditsIt()
	{
		BootToMansion();
		var player = ResourceManager.PlayerData;
		int coins = player.Coins, dias = player.Diamonds, gold = player.GoldTicket, boost = player.BoostTicket1;
		int ticket = AppClient.GetPlayerTicket(1001).num;
		// This local function hides the class's Text helper inside this test. In the format, {0}
		// is the number and {1} the reward's name: Coin with 300 gives "Coins x300". The true
		// argument also credits the reward.
		string Text(RewardTypeId type, int num, ulong misc = 0) =>
			scene.GetRewardText("{1} x{0}", new RewardInfo { RewardType = type, Num = num, MiscId = misc }, true);

		Assert.Equal("Coins x300", Text(RewardTypeId.Coin, 300));
		Assert.Equal("Diamonds x5", Text(RewardTypeId.Dia, 5));
		Assert.Equal("Gold tickets x2", Text(RewardTypeId.GoldTicket, 2));
		Assert.Equal("Boost ticket 1 x1", Text(RewardTypeId.BoostTicket1, 1));
		Assert.Equal("Rival x1", Text(RewardTypeId.Unit, 1, 20040000));
		Assert.Equal("Sofa x1", Text(RewardTypeId.Item, 1, 120001));
		Assert.Equal("Normal ticket x2", Text(RewardTypeId.GachaTicket, 2, 1001));

		// Every credited kind has grown by its amount, and the unit and item are now owned.
		Assert.Equal(coins + 300, player.Coins);
		Assert.Equal(dias + 5, player.Diamonds);
		Assert.Equal(gold + 2, player.GoldTicket);
		Assert.Equal(boost + 1, player.BoostTicket1);
		Assert.Equal(20040000UL, AppClient.GetPlayerUnit(20040000));
		Assert.Equal(120001, AppClient.GetPlayerItem(120001));
		Assert.Equal(ticket + 2, AppClient.GetPlayerTicket(1001).num);

		// Without add_reward only the text is made.
		Assert.Equal("Coins x50", scene.GetRewardText("{1} x{0}", new RewardInfo { RewardType = RewardTypeId.Coin, Num = 50 }));
		// The coins are still coins + 300, so the two-argument call added nothing.
		Assert.Equal(coins + 300, player.Coins);
	}

	[Fact]
	public void AFurniturePurchaseGoesThroughTheServerAndTakesItsPriceAndRaisesMansionExp()
	{
		BootToMansion();
		var player = ResourceManager.PlayerData;
		// Start state: 40 points, 450 mansion exp and rank 3 in the header.
		Assert.Equal(40, player.ShoppingPoint);
		Assert.Equal(450UL, AppClient.GetMansionExp());
		Assert.True(Host.RunUntil(() => scene.uiHeader.rank.levelText.text == "3"));

		// As the shop does: the server takes the price in points and adds the item, then its experience is counted up.
		var info = ResourceManager.ItemDatabase.GetInfo(100002);
		var api = TestServer.Run(WebApiManager.StartApiItemPurchase(new[] { 100002 }));
		Assert.Equal(WebApiStatus.OK, api.StatusCode);
		// The purchase costs 30 points and adds the item, but leaves the mansion exp at 450; the
		// client counts that up afterwards.
		Assert.Equal(40 - 30, player.ShoppingPoint);
		Assert.Equal(100002, AppClient.GetPlayerItem(100002));
		Assert.Equal(450UL, AppClient.GetMansionExp());

		bool done = false;
		// Then flips done once the count-up coroutine has finished.
		scene.StartCoroutine(Then(scene.MansionUI.SetMansionExp(info.MansionExp), () => done = true));
		// Level 4 is reached at 600.
		AnswerDialog(0);
		Assert.True(Host.RunUntil(() => done));
		// From 450 to 600, so this item's MansionExp is 150. The exp tag is hidden once the count
		// is done.
		Assert.Equal(600UL, AppClient.GetMansionExp());
		Assert.Equal(4, AppClient.GetMansionLevel());
		Assert.Equal("4", scene.uiHeader.rank.levelText.text);
		Assert.False(scene.MansionUI.expTagRoot.gameObject.activeSelf);

		// The server kept the same; a second one is more than the points left.
		Assert.Equal(WebApiStatus.ItemException, TestServer.Run(WebApiManager.StartApiItemPurchase(new[] { 100002 })).StatusCode);
		var kept = TestServer.Run(WebApiManager.StartApiPlayer()).ResponseData.u_player;
		Assert.Equal((10, 600UL, 4), (kept.shopping_point, kept.mansion_exp, kept.mansion_level));
		Assert.Equal("Player", kept.player_name);
	}

	[Fact]
	public void ASpecialItemTappedInTheFurnitureListIsPlacedAndDescribed()
	{
		// FurnitureIcon goes in through BootToMansion, so it is registered before the scene is
		// built. The list prefab is registered afterwards.
		BootToMansion(() => Prefab("FurnitureIcon", go =>
		{
			var icon = go.AddComponent<ItemIcon>();
			icon.image = Add<Image>("Image", go.transform);
			icon.frameRoot = Obj("Frame", go.transform).transform;
			icon.tagPlaced = Obj("Placed", go.transform);
			icon.tagPrice = Obj("Price", go.transform);
			icon.tagCategory = Obj("Category", go.transform);
		}));
		Prefab("FurnitureList", go =>
		{
			var list = go.AddComponent<FurnitureChange>();
			list.listRoot = Obj("List", go.transform).transform;
			list.detailObj = Obj("Detail", go.transform);
			list.descText = Text("Desc", list.detailObj.transform);
			list.descImage = Add<Image>("Thumbnail", list.detailObj.transform);
			list.tabButton = Enumerable.Range(0, 6).Select(i => Btn("Tab" + i, go.transform)).ToArray();
			list.tabText = list.tabButton.Select(b => Text("Text", b.transform)).ToArray();
			list.tabAnim = list.tabButton.Select(b => b.gameObject.AddComponent<Animator>()).ToArray();
			list.layoutButton = Btn("Layout", go.transform);
			list.groupText = Text("Group", Obj("GroupRoot", go.transform).transform);
			list.arrowButton = new[] { Add<ButtonEx>("Left", go.transform), Add<ButtonEx>("Right", go.transform) };
			list.scrollBar = Add<Scrollbar>("Scroll", go.transform);
			list.listAreaPrefab = Template("FurnitureListArea", area =>
			{
				var panel = area.AddComponent<ItemListPanel>();
				// Fifteen slots per list page and no category texts.
				panel.trs = Enumerable.Range(0, 15).Select(i => Obj("Slot" + i, area.transform).transform).ToArray();
				panel.cateText = new TextMeshProUGUI[0];
				panel.frameObj = Obj("Selected", area.transform);
			});
		});
		Prefab("Room_Furnishings/vase", go => go.AddComponent<SkinnedMeshRenderer>());
		// The player is given both special items before the list opens.
		AppClient.AddPlayerItem(130001);
		AppClient.AddPlayerItem(130002);
		var room = ZoomIntoRoom(101);

		Click(scene.footerRoot.Find("UIFooter/MakeoverButton").GetComponent<Button>());
		Assert.True(Host.RunUntil(() => scene.IsActiveHelp));
		Click(UnityEngine.Object.FindObjectOfType<UI.TutorialPopup>().closeButton);
		Assert.True(Host.RunUntil(() => !scene.IsActiveHelp));
		var list = UnityEngine.Object.FindObjectOfType<FurnitureChange>();
		ItemIcon Icon(int id) => UnityEngine.Object.FindObjectsOfType<ItemIcon>().FirstOrDefault(i => i.Id == id);
		// The specials' series is on the last page.
		while (Icon(130001) == null)
		{
			Assert.True(list.arrowButton[1].gameObject.activeSelf);
			list.arrowButton[1].onLongPress.Invoke();
			// The row settles on the page before a press counts as a tap.
			Host.RunUntil(() => false, 1f);
		}

		// Each special item tapped takes the room's special place, and the panel tells of it, also while it is open.
		foreach (var (id, desc) in new[] { (130001, "A prize."), (130002, "Holds flowers.") })
		{
			// The header's item name is emptied after each item, so the wait on its length sees
			// the name set for the next item.
			Icon(id).OnPointerClick(new PointerEventData());
			Assert.True(Host.RunUntil(() => room.furnitureList.Exists(f => f.id == id) && scene.uiHeader.itemName.text.Length > 0));
			Assert.True(list.detailObj.activeSelf);
			Assert.Equal(desc, list.descText.text);
			Assert.Equal(ResourceManager.ItemDatabase.GetInfo(id).Name, scene.uiHeader.itemName.text);
			scene.uiHeader.itemName.text = string.Empty;
		}
		// The second special took the room's one special place, so the first is no longer in the
		// room.
		Assert.DoesNotContain(room.furnitureList, f => f.id == 130001);
	}

	static void RegisterPurchaseWindow()
	{
		Prefab("DiaPurchaseWindow", go =>
		{
			var w = go.AddComponent<PurchaseWindow>();
			w.root = Obj("Root", go.transform).transform;
			w.contentRoot = Obj("Content", w.root).transform;
			w.bannerObj = Template("PurchaseBanner", b =>
			{
				var banner = b.AddComponent<PurchaseBanner>();
				banner.name = Text("Name", b.transform);
				banner.desc = Text("Desc", b.transform);
				banner.price = Text("Price", b.transform);
				banner.button = Btn("Button", b.transform);
			});
			w.birthdayObj = Template("BirthdayWindow", b =>
			{
				var birthday = b.AddComponent<BirthdayWindow>();
				birthday.inputField = Add<TMP_InputField>("Input", b.transform);
				birthday.button = new[] { Btn("OK", b.transform), Btn("Cancel", b.transform), Btn("Terms", b.transform) };
				birthday.anim = b.AddComponent<Animator>();
			});
			// Total, paid and free diamond texts, and two buttons: close, then law.
			w.diaText = new[] { Add<Text>("Total", go.transform), Add<Text>("Paid", go.transform), Add<Text>("Free", go.transform) };
			w.buttons = new[] { Btn("Close", go.transform), Btn("Law", go.transform) };
			w.anim = go.AddComponent<Animator>();
		});
	}

	static PurchaseWindow OpenShop()
	{
		// Page 0 of the purchase window. The wait requires three banners in its content.
		scene.StartCoroutine(scene.OpenPurchaseWindow(0));
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<PurchaseWindow>() is PurchaseWindow w && w.IsReady && w.contentRoot.childCount == 3));
		return UnityEngine.Object.FindObjectOfType<PurchaseWindow>();
	}

	[Fact]
	public void APurchaseIsRefusedByTheUnpaidStoreAndWaitsForABirthday()
	{
		BootToMansion();
		RegisterPurchaseWindow();
		var window = OpenShop();
		var diamonds = ResourceManager.PlayerData.TotalDiamonds;
		Func<PurchaseBanner> first = () => window.contentRoot.GetChild(0).GetComponent<PurchaseBanner>();
		Assert.Equal("100 diamonds", first().name.text);

		// Confirmed, the store answers unpaid: the failure is shown and nothing is kept or added.
		Click(first().button);
		// Button 1 confirms the purchase.
		AnswerDialog(1);
		Assert.True(Host.RunUntil(() => PurchasingManager.IsDone && EngineSingleton<AppClient>.Instance.IsDialogActive));
		Assert.True(PurchasingManager.IsError);
		Assert.Equal(UnityEngine.Purchasing.PurchaseFailureReason.PaymentDeclined, PurchasingManager.FailureReason);
		// The one-button failure dialog is closed with button 2.
		AnswerDialog(2);
		Assert.True(Host.RunUntil(() => !window.IsBusy));
		Assert.Empty(PurchasingManager.PurchasingReceipt);
		Assert.Null(PurchasingManager.CheckUnverifiedReceipt());
		Assert.Equal(diamonds, ResourceManager.PlayerData.TotalDiamonds);
		// Unity's == reports a destroyed object as null, which Assert.NotNull would not, so this
		// checks that the window was not destroyed by the failure.
		Assert.True(window != null);

		// Without a birthday the birthday window comes first; closed without one, nothing is bought.
		AppClient.SavePlayerBirthday("");
		AppClient.LoadPlayerData(ResourceManager.PlayerData);
		Click(first().button);
		Assert.True(Host.RunUntil(() => window.IsBirthdayWindow));
		var birthday = UnityEngine.Object.FindObjectOfType<BirthdayWindow>();
		// Waits until the birthday window's animation has played once, then one more frame, before
		// pressing Cancel.
		Assert.True(Host.RunUntil(() => birthday.anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f));
		Host.Step();
		Click(birthday.button[1]);
		Assert.True(Host.RunUntil(() => !window.IsBirthdayWindow));
		// A second of frames with no dialog and no receipt shows that Cancel ends the purchase.
		Host.RunUntil(() => false, 1f);
		Assert.False(EngineSingleton<AppClient>.Instance.IsDialogActive);
		Assert.Empty(PurchasingManager.PurchasingReceipt);
	}

	[Fact]
	public void ThePresentBoxListsItsPresentsTakesAllButUnitsAndItemsAndAUnitWithItsCutScene()
	{
		BootToMansion();
		Prefab("PresentBoxWindow", go =>
		{
			var w = go.AddComponent<PresentBoxWindow>();
			w.baseRoot = Obj("Base", go.transform).transform;
			w.contentRoot = Obj("Content", w.baseRoot).transform;
			w.bannerObj = Template("PresentBanner", b =>
			{
				var banner = b.AddComponent<PresentBanner>();
				banner.rewardText = Text("Reward", b.transform);
				banner.messageText = Text("Message", b.transform);
				banner.icon = Add<Image>("Icon", b.transform);
				banner.receiveButton = Btn("Receive", b.transform);
			});
			w.buttons = new[] { Btn("Close", go.transform), Btn("BoxTab", go.transform), Btn("HistoryTab", go.transform), Btn("ReceiveAll", go.transform) };
			w.tabAnim = new[] { Anim("Tab0", go.transform), Anim("Tab1", go.transform) };
			w.anim = new[] { go.AddComponent<Animator>(), Anim("Pages", go.transform) };
			w.warningText = Text("Warning", go.transform);
			w.scrollRect = Add<ScrollRect>("Scroll", go.transform);
			w.receiveAllText = Text("ReceiveAllText", go.transform);
		});
		// The badge is already on before the box is opened, since four presents wait.
		Assert.True(scene.uiHeader.IsActivePresentBadge);

		Click(scene.headerRoot.Find("UIHeader/PresentButton").GetComponent<Button>());
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<PresentBoxWindow>() is PresentBoxWindow w && w.contentRoot.childCount == 4));
		var window = UnityEngine.Object.FindObjectOfType<PresentBoxWindow>();
		PresentBanner[] Banners() => Enumerable.Range(0, window.contentRoot.childCount).Select(i => window.contentRoot.GetChild(i).GetComponent<PresentBanner>()).ToArray();
		var banners = Banners();
		Assert.Equal(new[] { "Coins x1000", "Diamonds x50", "Rival x1", "Trophy x1" }, banners.Select(b => b.rewardText.text));
		Assert.Equal("Login reward", banners[0].messageText.text);
		Assert.Equal("You received Coins x1000.", banners[0].ReceivedMessage);
		// Only the third banner carries a unit id and only the fourth an item id. These two are
		// left by take-all.
		Assert.Equal(new[] { 0UL, 0UL, 20040000UL, 0UL }, banners.Select(b => b.unit_id));
		Assert.Equal(new[] { 0, 0, 0, 130001 }, banners.Select(b => b.item_id));

		// Take-all leaves the unit and the item, which are taken one at a time.
		int coins = ResourceManager.PlayerData.Coins, diamonds = ResourceManager.PlayerData.TotalDiamonds;
		// buttons[3] is ReceiveAll, whose result comes in a one-button dialog.
		Click(window.buttons[3]);
		AnswerDialog(2);
		Assert.True(Host.RunUntil(() => !window.IsBusy && window.contentRoot.childCount == 2));
		Assert.Equal(new[] { "Rival x1", "Trophy x1" }, Banners().Select(b => b.rewardText.text));
		Assert.Equal(coins + 1000, ResourceManager.PlayerData.Coins);
		Assert.Equal(diamonds + 50, ResourceManager.PlayerData.TotalDiamonds);
		Assert.Equal(2, WebApiManager.PresentBoxCount);

		// A unit is taken on its own, with its cut scene.
		RegisterGacha();
		Prefab("PresentBoxCutScene", go => go.AddComponent<PresentBoxCutScene>().charaRoot = Obj("Chara", go.transform).transform);
		Host.Step();
		Click(Banners()[0].receiveButton);
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<GachaGet>() is GachaGet g && g.IsDone));
		// Unity names an instantiated copy after its source with "(Clone)" added, so the cut scene
		// holds the unit's model.
		Assert.Equal("chara_2004_model(Clone)", UnityEngine.Object.FindObjectOfType<PresentBoxCutScene>().charaRoot.GetChild(0).name);
		Assert.True(UnityEngine.Object.FindObjectOfType<GachaGet>().tagNew.activeSelf);
		Tap();
		AnswerDialog(2);
		// The cut scene is gone once the unit has been taken, and the trophy is the one banner
		// left.
		Assert.True(Host.RunUntil(() => !window.IsBusy && window.contentRoot.childCount == 1));
		Assert.Null(UnityEngine.Object.FindObjectOfType<PresentBoxCutScene>());
		Assert.Equal(20040000UL, AppClient.GetPlayerUnit(20040000));

		// The history lists what was taken.
		Click(window.buttons[2]);
		Assert.True(Host.RunUntil(() => window.contentRoot.childCount == 4));
		Assert.Equal("Rival x1", Banners()[0].rewardText.text);
	}

	[Fact]
	public void FriendsAreListedUnfollowedFollowedAndSearched()
	{
		BootToMansion();
		Prefab("FriendList", go =>
		{
			var list = go.AddComponent<FriendList>();
			list.buttons = new[] { Btn("Search", go.transform), Btn("Invite", go.transform) };
			list.textCenter = Text("Center", go.transform);
			list.listRoot = Obj("List", go.transform);
			list.bannerRoot = Obj("Banners", list.listRoot.transform).transform;
			list.searchRoot = Obj("SearchRoot", go.transform);
			list.friendBannerPrefab = Template("FriendBanner", b =>
			{
				var banner = b.AddComponent<FriendBanner>();
				banner.nameText = Text("Name", b.transform);
				banner.levelText = Text("Level", b.transform);
				banner.charaIcon = Add<Image>("Icon", b.transform);
				banner.followerMark = Obj("Follower", b.transform);
				banner.button = Btn("Button", b.transform);
			});
			list.friendSearchPrefab = Template("FriendSearch", f =>
			{
				var search = f.AddComponent<FriendSearch>();
				search.button = Btn("Search", f.transform);
				search.textPublicId = Text("MyId", f.transform);
				search.inputField = Add<TMP_InputField>("Input", f.transform);
			});
			list.friendProfilePrefab = Template("FriendProfile", f =>
			{
				var profile = f.AddComponent<FriendProfileWindow>();
				profile.nameText = Text("Name", f.transform);
				profile.levelText = Text("Level", f.transform);
				profile.beneText = Text("Bene", f.transform);
				profile.scoreText = Text("Score", f.transform);
				profile.followText = Text("Follower", f.transform);
				profile.charaIcon = Add<Image>("Icon", f.transform);
				// One button per ProfileButtonId name, each with a Label text. Enum.GetNames
				// follows the values' order, so indexing with (int)ProfileButtonId below relies on
				// the values running 0, 1, 2 and so on.
				profile.buttons = Enum.GetNames(typeof(ProfileButtonId)).Select(n => { var b = Btn(n, f.transform); Text("Label", b.transform); return b; }).ToArray();
				profile.anim = f.AddComponent<Animator>();
			});
		});

		Click(scene.footerRoot.Find("UIFooter/FriendListButton").GetComponent<Button>());
		Assert.True(Host.RunUntil(() => scene.CurrentId == UI.Home.PageId.FriendList && IsIdle));
		var page = (FriendList)scene.Current;
		// The list's help comes up on the first visit.
		Assert.True(Host.RunUntil(() => scene.IsActiveHelp));
		Click(UnityEngine.Object.FindObjectOfType<UI.TutorialPopup>().closeButton);
		Assert.True(Host.RunUntil(() => !scene.IsActiveHelp && page.bannerRoot.childCount == 1));
		var banner = page.bannerRoot.GetChild(0).GetComponent<FriendBanner>();
		Assert.Equal("Friend", banner.nameText.text);
		Assert.Equal("2", banner.levelText.text);
		// The footer shows the follow count against the limit: 1 of 30.
		Assert.Equal("1/30", scene.uiFooter.textFriendNum.text);

		// The banner opens the profile; its follow button asks before unfollowing.
		Click(banner.button);
		Assert.True(Host.RunUntil(() => page.GetComponentInChildren<FriendProfileWindow>() != null));
		var profile = page.GetComponentInChildren<FriendProfileWindow>();
		// One frame lets the profile fill its texts before they are read.
		Host.Step();
		var follow = profile.buttons[(int)ProfileButtonId.setDelFollow];
		TextMeshProUGUI Label() => follow.GetComponentInChildren<TextMeshProUGUI>();
		Assert.Equal("Unfollow", Label().text);
		Assert.True(follow.gameObject.activeSelf);
		Click(follow);
		// Button 1 of the two-button dialog goes on with the unfollow, as the label turning to
		// Follow shows.
		AnswerDialog(1);
		Assert.True(Host.RunUntil(() => Label().text == "Follow"));
		Click(follow);
		Assert.True(Host.RunUntil(() => Label().text == "Unfollow"));

		// Back closes the profile first; then the search tab finds a player by id.
		Click(scene.uiFooter.backButton.GetComponent<Button>());
		Assert.True(Host.RunUntil(() => page.GetComponentInChildren<FriendProfileWindow>() == null));
		Click(scene.uiHeader.friendTabs[(int)listKindId.search]);
		Assert.True(Host.RunUntil(() => page.searchRoot.activeSelf));
		// The active search tab is made not interactable.
		Assert.False(scene.uiHeader.friendTabs[(int)listKindId.search].interactable);
		Click(page.buttons[(int)ButtonTabId.searchPlayer]);
		Assert.True(Host.RunUntil(() => page.GetComponentInChildren<FriendSearch>() != null));
		var search = page.GetComponentInChildren<FriendSearch>();
		Host.Step();
		// The text is set directly on the input field; the search button then reads it.
		search.inputField.text = "210987654321";
		Click(search.button);
		Assert.True(Host.RunUntil(() => page.GetComponentInChildren<FriendProfileWindow>() != null));
		profile = page.GetComponentInChildren<FriendProfileWindow>();
		Host.Step();
		Assert.Equal("Friend", profile.nameText.text);
		Assert.True(profile.buttons[(int)ProfileButtonId.search].gameObject.activeSelf);
		Assert.False(profile.buttons[(int)ProfileButtonId.friendRoom].gameObject.activeSelf);
		// The shown search button names the action, as the hidden follow button does.
		Assert.Equal("Unfollow", profile.buttons[(int)ProfileButtonId.search].GetComponentInChildren<TextMeshProUGUI>().text);

		// An unknown id is not found; another player of the data, once followed, is on the next list.
		Assert.Equal(WebApiStatus.FriendException, TestServer.Run(WebApiManager.StartApiFriendSearch(999L)).StatusCode);
		Assert.Equal(WebApiStatus.OK, TestServer.Run(WebApiManager.StartApiFriendFollow(345678901234L)).StatusCode);
		var ids = TestServer.Run(WebApiManager.StartApiFriendFollowIds()).ResponseData.follow_ids;
		Assert.Equal(new[] { 210987654321L, 345678901234L }, ids);
		var followed = TestServer.Run(WebApiManager.StartApiFriendFollowList(ids)).ResponseData.u_follow;
		Assert.Equal(new[] { "Friend", "Neighbour" }, followed.Select(f => f.player_name));
		Assert.All(followed, f => Assert.True(f.is_follow));
		TestServer.Run(WebApiManager.StartApiFriendUnfollow(210987654321L));
		Assert.Equal(new[] { 345678901234L }, TestServer.Run(WebApiManager.StartApiFriendFollowIds()).ResponseData.follow_ids);
	}

	[Fact]
	public void AClearedChallengesRewardIsTaken()
	{
		BootToMansion();
		Prefab("ChallengeWindow", go =>
		{
			var w = go.AddComponent<ChallengeWindow>();
			w.contentRoot = Obj("Content", go.transform).transform;
			w.bannerObj = Template("ChallengeBanner", b =>
			{
				var banner = b.AddComponent<ChallengeBanner>();
				banner.descText = Text("Desc", b.transform);
				banner.typeText = Text("Type", b.transform);
				banner.timeText = Text("Time", Obj("TimeRoot", b.transform).transform);
				banner.itemText = Text("Item", b.transform);
				banner.clearText = Text("Clear", b.transform);
				banner.progressText = Text("Progress", b.transform);
				var gauge = Obj("Gauge", b.transform);
				gauge.AddComponent<Image>();
				banner.progressBar = gauge.AddComponent<CommonGauge>();
				banner.progressBar.GaugeType = CommonGauge.EGaugeType.Radial;
				banner.itemIcon = Add<Image>("Icon", b.transform);
				banner.recvButton = Btn("Receive", b.transform);
				banner.anim = b.AddComponent<Animator>();
			});
			// One button per ButtonType name, indexed below with (int)ButtonType, so the same rule
			// on enum order holds here.
			w.buttons = Enum.GetNames(typeof(ButtonType)).Select(n => Btn(n, go.transform)).ToArray();
			w.tabAnim = new[] { Anim("Daily", go.transform), Anim("Overall", go.transform), Anim("Event", go.transform) };
			w.badges = new[] { Obj("Badge0", go.transform), Obj("Badge1", go.transform), Obj("Badge2", go.transform) };
			w.anim = new[] { go.AddComponent<Animator>(), Anim("Tabs", go.transform) };
			w.emptyText = Text("Empty", go.transform);
		});
		Assert.True(scene.uiHeader.IsActiveChallengeBadge);

		Click(scene.headerRoot.Find("UIHeader/ChallengeButton").GetComponent<Button>());
		Assert.True(Host.RunUntil(() => scene.IsActiveHelp));
		Click(UnityEngine.Object.FindObjectOfType<UI.TutorialPopup>().closeButton);
		var window = UnityEngine.Object.FindObjectOfType<ChallengeWindow>();
		Assert.True(Host.RunUntil(() => window.IsReady && !scene.IsActiveHelp));

		// The overall tab has the cleared challenge; its button takes the reward.
		Click(window.buttons[(int)ButtonType.OVERALL]);
		Assert.True(Host.RunUntil(() => window.contentRoot.childCount == 1));
		var banner = window.contentRoot.GetChild(0).GetComponent<ChallengeBanner>();
		Assert.Equal("Play 10 battles", banner.descText.text);
		var challenge = ResourceManager.ChallengeDatabase.GetPermanentChallenges()[0];
		int coins = ResourceManager.PlayerData.Coins;
		// The overall tab's badge is on while a cleared reward waits and off once it has been
		// taken.
		Assert.True(window.badges[(int)TabType.OVERALL].activeSelf);
		Click(banner.recvButton);
		AnswerDialog(2);
		Assert.True(Host.RunUntil(() => !window.IsBusy && window.contentRoot.childCount == 0));
		Assert.False(window.badges[(int)TabType.OVERALL].activeSelf);
		Assert.Equal(0, WebApiManager.ChallengeClearCount);
		Assert.True(Host.RunUntil(() => !scene.uiHeader.IsActiveChallengeBadge));
		// Its reward, 300 coins, is the player's; taken once, it can't be taken again.
		Assert.Equal(coins + 300, ResourceManager.PlayerData.Coins);
		Assert.Equal(WebApiStatus.ChallengeException, TestServer.Run(WebApiManager.StartApiChallengeGet(challenge)).StatusCode);
		// No challenge is left cleared but not taken.
		Assert.Equal(0, TestServer.Run(WebApiManager.StartApiChallengeList()).ResponseData.m_challenge.Count(c => c.clear_flag && !c.get_flag));
	}

	/// <summary>
	/// Registers the gacha page with its banner and confirm templates, the cut scene, and the
	/// result panel. The names are the ones these pages are loaded by. Each banner has three buy
	/// buttons.
	/// </summary>
	static void RegisterGacha()
	{
		Prefab("CharacterGasya", go =>
		{
			var page = go.AddComponent<CharacterGacha>();
			page.priceIcon = new Sprite[3];
			page.bannerRoot = Obj("Banners", go.transform).transform;
			page.bannerPrefab = Template("GachaBanner", b =>
			{
				var banner = b.AddComponent<UIGachaBanner>();
				banner.btnBuy = Enumerable.Range(0, 3).Select(n =>
				{
					var button = Add<UIGachaButton>("Buy" + n, b.transform);
					button.btn = button.gameObject.AddComponent<Button>();
					button.btnText = Text("Text", button.transform);
					button.priceIcon = Add<Image>("PriceIcon", button.transform);
					button.priceText = Text("Price", button.transform);
					return button;
				}).ToArray();
				banner.dateText = Text("Date", b.transform);
				banner.bannerImage = Add<RawImage>("Banner", b.transform);
			});
			page.confirmWindowPrefab = Template("GachaConfirmWindow", w =>
			{
				var confirm = w.AddComponent<GachaConfirmWindow>();
				confirm.root = w.transform;
				confirm.anim = w.AddComponent<Animator>();
				confirm.desc = Text("Desc", w.transform);
				confirm.bannerImage = Add<RawImage>("Banner", w.transform);
				confirm.priceText = new[] { Add<Text>("Have", w.transform), Add<Text>("After", w.transform) };
				confirm.priceIcon = new[] { Add<Image>("HaveIcon", w.transform), Add<Image>("AfterIcon", w.transform) };
				Btn("OKButton", w.transform);
				Btn("CancelButton", w.transform);
			});
		});
		Prefab("GashaCutScene", go =>
		{
			var cut = go.AddComponent<GachaCutScene>();
			cut.root = Obj("Root", go.transform).transform;
			cut.camRoot = Anim("Camera", cut.root).transform;
			cut.charaRoot = Obj("Chara", cut.root).transform;
			cut.bgRenderer = Add<SkinnedMeshRenderer>("Bg", cut.root);
			cut.bgRenderer.material = new Material();
			cut.bgTexture = new Texture[6];
		});
		Prefab("GashaGet", go =>
		{
			go.AddComponent<Canvas>();
			var get = go.AddComponent<GachaGet>();
			get.unitName = Text("Unit", go.transform);
			get.charName = Text("Chara", go.transform);
			get.skillName = Text("Skill", go.transform);
			get.skillLevel = Text("SkillLevel", go.transform);
			get.skillParam = Enumerable.Range(0, 4).Select(n => Text("Param", Obj("Row" + n, go.transform).transform)).ToArray();
			var gauge = Obj("Gauge", go.transform);
			gauge.AddComponent<Image>();
			get.expGauge = gauge.AddComponent<CommonGauge>();
			get.expGauge.GaugeType = CommonGauge.EGaugeType.Radial;
			get.tagGet = Anim("Get", go.transform).gameObject;
			get.tagNew = Obj("New", go.transform);
			get.tagSkill = Obj("Skill", go.transform);
			get.tagSkillUp = Anim("SkillUp", go.transform).gameObject;
			get.tagSkillLevelUp = Anim("SkillLevelUp", go.transform).gameObject;
			get.efxSkillLevelUp = Obj("Efx", go.transform);
			get.canvasGroup = new[] { Add<CanvasGroup>("Group", go.transform) };
			get.anim = go.AddComponent<Animator>();
			get.rarityImage = Add<Image>("Rarity", go.transform);
			get.raritySprite = new Sprite[6];
			get.rarityEff = new GameObject[6];
			get.skillMaxTag = Obj("SkillMax", go.transform);
		});
	}

	[Fact]
	public void ACharacterGachaDrawGoesThroughTheServerAndAddsTheUnit()
	{
		BootToMansion();
		RegisterGacha();
		// The premium ticket is spent first, so that its gacha offers paid draws.
		TestServer.Run(WebApiManager.StartApiGasha(2, (int)GachaKind.Ticket, 1002));
		// Snapshot of owned units, compared after the draw.
		var units = AppClient.GetPlayerUnitAll();
		Click(scene.footerRoot.Find("UIFooter/GachaButton").GetComponent<Button>());
		Assert.True(Host.RunUntil(() => scene.CurrentId == UI.Home.PageId.CharacterGacha && IsIdle));
		var page = (CharacterGacha)scene.Current;

		// One banner per gacha on sale, from the list the server gave GachaDatabase.
		var banners = page.bannerRoot.GetComponentsInChildren<UIGachaBanner>();
		Assert.Equal(3, banners.Length);
		// Three banners for the three active gachas 1, 2 and 4.
		Assert.Equal(new[] { 1, 2, 4 }, ResourceManager.GachaDatabase.GetActiveGachaAll().Select(g => g.Id));
		// Each gacha has its own banner image, loaded for each banner.
		Assert.True(Host.RunUntil(() => new[] { 1, 2, 4 }.All(id => ResourceManager.GachaDatabase.GetGacha(id).BannerTexture != null)));

		// The normal gacha is drawn with one of the player's tickets.
		var buy = banners[0].btnBuy[0];
		Assert.True(buy.gameObject.activeSelf);
		Assert.Equal("Draw 1", buy.btnText.text);
		Click(buy.btn);
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<GachaConfirmWindow>() != null));
		var confirm = UnityEngine.Object.FindObjectOfType<GachaConfirmWindow>();
		Host.Step();
		Assert.Equal("Use a Normal ticket to draw?", confirm.desc.text);
		// OK is found by name, since the confirm window keeps no field for it.
		Click(confirm.transform.Find("OKButton").GetComponent<Button>());

		// The cut scene reveals the unit; a tap shows what was got, another ends it.
		Assert.True(Host.RunUntil(() => page.IsCutScene));
		// The page and the header are hidden while the cut scene plays and come back after it.
		Assert.False(page.gameObject.activeSelf);
		Assert.False(scene.headerRoot.gameObject.activeSelf);
		var cut = UnityEngine.Object.FindObjectOfType<GachaCutScene>();
		Assert.True(Host.RunUntil(() => cut.charaRoot.childCount == 1));
		Tap();
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<GachaGet>() is GachaGet g && g.IsDone));
		Assert.True(Host.RunUntil(() => page.IsDecided));
		// Half a span passes before the second tap, so the result panel does not take it as the
		// first.
		Host.RunUntil(() => false, 0.5f);
		Tap();
		Assert.True(Host.RunUntil(() => !page.IsCutScene && !page.IsBusy));
		Assert.True(page.gameObject.activeSelf);
		Assert.True(scene.headerRoot.gameObject.activeSelf);

		// The ticket is spent and the unit drawn is the player's.
		Assert.Equal(2, AppClient.GetPlayerTicket(1001).num);
		var drawn = AppClient.GetPlayerUnitAll().Except(units).ToArray();
		// Except leaves nothing when the drawn unit was already owned. The check therefore also
		// accepts an empty difference as long as 10050000 is held, and any new unit must be one of
		// the two listed.
		Assert.True(drawn.Length == 1 || AppClient.GetPlayerUnit(10050000) != 0);
		Assert.All(drawn, id => Assert.Contains(id, new[] { 10050000UL, 20040000UL }));

		// Too few paid diamonds for a paid draw (30 held, 50 asked, 150 free beside them) offer the shop with the real shortfall.
		Assert.True(Host.RunUntil(() => ResourceManager.GachaDatabase.GetGacha(2).BannerTexture != null));
		// The third buy button of the second banner is a paid draw.
		Click(banners[1].btnBuy[2].btn);
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<CommonDialog>() != null));
		// 50 asked less 30 paid held gives 20; the 150 free diamonds are not counted.
		Assert.Equal("You need 20 more diamonds.", UnityEngine.Object.FindObjectOfType<CommonDialog>().descText.text);
		AnswerDialog(0);
	}

	[Fact]
	public void TheMenuOpensTheNewsInTheWebViewAndLeadsToOtherPages()
	{
		BootToMansion();
		Prefab("MenuWindow", go =>
		{
			var menu = go.AddComponent<MenuWindow>();
			menu.anim = go.AddComponent<Animator>();
			menu.menuRoots = new[] { Obj("Main", go.transform), Obj("Profile", go.transform) };
			// Menu buttons in index order: Close 0, Info 1, News 2, Help 3, Other 4, Profile 5.
			menu.buttons = new[] { "Close", "Info", "News", "Help", "Other", "Profile" }.Select(n => Btn(n, menu.menuRoots[0].transform)).ToArray();
			menu.nameButton = Btn("Name", menu.menuRoots[1].transform);
			var input = Obj("NameInput", go.transform);
			menu.inputWindow = input.AddComponent<PlayerNameInputWindow>();
			menu.inputWindow.NameInput = Add<TMP_InputField>("Input", input.transform);
			menu.inputWindow.ButtonRoot = new[] { Obj("Ok", input.transform) };
		});
		Prefab("WebViewWindow", go =>
		{
			var w = go.AddComponent<WebViewWindow>();
			w.title = Text("Title", go.transform);
			w.anim = go.AddComponent<Animator>();
			w.webView = Add<WebView>("WebView", go.transform);
			w.closeButton = Btn("Close", go.transform);
		});

		Click(scene.headerRoot.Find("UIHeader/MenuButton").GetComponent<Button>());
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<MenuWindow>() is MenuWindow m && m.IsReady));
		var menuWindow = UnityEngine.Object.FindObjectOfType<MenuWindow>();
		Assert.Equal(MenuWindow.Menu.Main, menuWindow.Id);

		// The news page comes from the game server, in the web view.
		Click(menuWindow.buttons[2]);
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<WebViewWindow>() is WebViewWindow w && w.IsReady));
		var webView = UnityEngine.Object.FindObjectOfType<UniWebView>();
		// The URL is BaseURL with the news path added.
		Assert.Equal(WebApiManager.BaseURL + "webview/news/list.html", webView.Url);
		Assert.True(webView.IsShowing);
		Assert.True(scene.IsWebViewOpened);
		Click(UnityEngine.Object.FindObjectOfType<WebViewWindow>().closeButton);
		Assert.True(Host.RunUntil(() => !scene.IsOpenWebView && UnityEngine.Object.FindObjectOfType<WebViewWindow>() == null));

		// A sub-menu goes back to the main menu with the back key; from the main menu it closes.
		Click(menuWindow.buttons[5]);
		Assert.Equal(MenuWindow.Menu.Profile, menuWindow.Id);
		Assert.True(menuWindow.menuRoots[1].activeSelf && !menuWindow.menuRoots[0].activeSelf);
		// Escape is held for one frame and released on the next, so the menu sees a single back
		// press.
		Input.SetKey(KeyCode.Escape, true);
		Host.Step();
		Input.SetKey(KeyCode.Escape, false);
		Host.Step();
		Assert.Equal(MenuWindow.Menu.Main, menuWindow.Id);

		// Other pages are opened once the menu has closed.
		Click(menuWindow.buttons[4]);
		// Unity's == treats the destroyed menu as null, so this waits for the menu to be gone
		// before the page switch.
		Assert.True(Host.RunUntil(() => menuWindow == null));
		Assert.True(Host.RunUntil(() => scene.CurrentId == UI.Home.PageId.Other && IsIdle));
	}

	[Fact]
	public void ARoomWithAGuestPlaysTheTalkCutInsAndItsBondsEvent()
	{
		BootToMansion();
		Assert.True(Host.RunUntil(() => MansionScene.Instance.IsRoomsReady));
		var room = MansionScene.Instance.FindRoom(102);
		Assert.Equal(30050000UL, room.Owner.Id);
		Assert.Equal(10050000UL, room.Guest.Id);
		int coins = ResourceManager.PlayerData.Coins;

		// Owner and guest each come in with their model; a tap ends the talk.
		scene.MansionUI.Zoom(room);
		// The cut-ins are looked up right after Zoom is called, and both already exist.
		var cutIns = UnityEngine.Object.FindObjectsOfType<UICutIn>();
		Assert.Equal(2, cutIns.Length);
		Assert.True(Host.RunUntil(() => cutIns.All(c => c.IsInCompleted)));
		Assert.All(cutIns, c => Assert.Equal(1, c.charaRoot.childCount));
		Assert.True(scene.MansionUI.IsPlayingCutIn);
		Tap();
		Assert.True(Host.RunUntil(() => cutIns.All(c => !c.IsPlaying)));
		Assert.All(cutIns, c => Assert.False(c.gameObject.activeSelf));

		// Then the visit is rewarded once by the server.
		Assert.True(Host.RunUntil(() => scene.IsActiveHelp || !scene.MansionUI.IsBusy && AppClient.GetMansionExp() == 470));
		Assert.True(Host.RunUntil(() => !scene.MansionUI.IsBusy));
		// The visit adds 20 exp (450 to 470) and 100 coins, and removes the room's guest.
		Assert.Equal(470UL, AppClient.GetMansionExp());
		Assert.Equal(coins + 100, ResourceManager.PlayerData.Coins);
		Assert.Equal(0UL, AppClient.GetCharacterRoom(102).Guest);
		// The server has kept the gains and ended the event.
		var kept = TestServer.Run(WebApiManager.StartApiPlayer()).ResponseData;
		Assert.Equal((coins + 100, 470UL), (kept.u_player.coin, kept.u_player.mansion_exp));
		Assert.Equal(0, kept.u_room.Single(r => r.room_no == 102).bonds_event_id);
	}

	[Fact]
	public void AGuestVisitToARoomOfThePlayersOnlyCharacterGoesOnWithoutAGuest()
	{
		BootToMansion();
		Prefab("FriendRoom", go =>
		{
			var f = go.AddComponent<FriendRoom>();
			f.CutinRoots = new[] { Obj("CutinLeft", go.transform).transform, Obj("CutinRight", go.transform).transform };
			f.nameText = Text("Name", go.transform);
		});
		Prefab("mansion_friendroom", go =>
		{
			var room = go.AddComponent<MansionRoom>();
			room.trs = new[] { Obj("Owner", go.transform).transform, Obj("Guest", go.transform).transform, Obj("Special", go.transform).transform };
			room.chr = new Character[2];
			Add<SkinnedMeshRenderer>("Wall", go.transform);
		});
		// The player owns only the character of the visited room, so none is left to be the guest.
		AppClient.LoadPlayerUnits(new[] { new WebApiManager.U_Unit { unit_id = 20010000 } });
		Assert.Equal(new[] { 20010000UL }, AppClient.GetPlayerUnitAll());
		Assert.Equal(210987654321, WebApiManager.GuestPlayer.visit_public_id);
		int coins = ResourceManager.PlayerData.Coins;

		// The visit still opens the room, with its owner and no guest.
		scene.OnClicked(HomeScene.ButtonId.GuestButton);
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<FriendRoom>() is FriendRoom f && f.CutinRoots[0].GetComponentInChildren<UICutIn>() is UICutIn c && c.IsInCompleted));
		var friendRoom = UnityEngine.Object.FindObjectOfType<FriendRoom>();
		// Single throws unless exactly one room hangs directly under MansionScene, which makes it
		// the visited room.
		var room = UnityEngine.Object.FindObjectsOfType<MansionRoom>().Single(r => r.transform.parent == MansionScene.Instance.transform);
		Assert.Equal(20010000UL, room.Owner.Id);
		Assert.Null(room.Guest);
		Assert.Equal(0UL, room.GuestId);
		Assert.Equal("Friend", friendRoom.nameText.text);

		// Only the owner's cut-in plays; a tap ends it, then the visit's reward is shown.
		var owner = friendRoom.CutinRoots[0].GetComponentInChildren<UICutIn>();
		Assert.Equal(1, owner.charaRoot.childCount);
		// The right root's cut-in exists but stays inactive, since there is no guest.
		Assert.False(friendRoom.CutinRoots[1].GetComponentInChildren<UICutIn>(true).gameObject.activeSelf);
		Tap();
		// The visit's reward comes in a one-button dialog.
		AnswerDialog(2);

		// The visit ends (its flag is cleared with it) with the friend room's panel in and the frame open to clicks.
		Assert.True(Host.RunUntil(() => scene.LastFrameAnimName == "FriendRoom" && !scene.IsFrameAnimClosing));
		Assert.True(scene.IsFriendRoom);
		Assert.False(owner.IsPlaying);
		Assert.Equal(coins + 300, ResourceManager.PlayerData.Coins);
	}

	[Fact]
	public void TheTutorialStartsWithTheOpeningDemoAndGoesOnToItsFirstBattle()
	{
		// Starts at the tutorial's first step, with the tutorial and demo prefabs registered
		// before the scene is built.
		Boot((int)UITutorial.StepId.Start, () =>
		{
			Prefab("UITutorial", go =>
			{
				var t = go.AddComponent<UITutorial>();
				t.popup = Add<UI.TutorialPopup>("Popup", go.transform);
				t.popup.text = Text("Text", t.popup.transform);
				t.popup.image = Add<Image>("Image", t.popup.transform);
				t.popup.closeButton = Btn("Close", t.popup.transform);
				t.fxRoom = Obj("FxRoom", go.transform);
				t.fxBackButton = Obj("FxBack", go.transform);
				t.fxNextButton = Obj("FxNext", go.transform);
			});
			Prefab("OPdemo", go => go.AddComponent<OpCutScene>().anim = go.AddComponent<Animator>());
		});

		Assert.True(Host.RunUntil(() => scene.stateMachine != null && scene.stateMachine.CurrentStateId == (int)HomeScene.State.Opdemo));
		Assert.Equal(UI.Home.PageId.Opdemo, scene.CurrentId);
		Assert.True(scene.Tutorial.IsStart);
		Assert.True(((OpCutScene)scene.Current).IsPlaying);

		// When the demo ends, the tutorial's first battle starts; the home scene ticks no more once it has asked for the load.
		var errors = new System.IO.StringWriter();
		// Error output is caught while the battle loads and restored in finally, even if the wait
		// fails. The caught text must not mention an exception.
		var stderr = Console.Error;
		Console.SetError(errors);
		try { Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "PuzzleScene")); }
		finally { Console.SetError(stderr); }
		Assert.DoesNotContain("Exception", errors.ToString());
		// The step has moved on to the first battle, and the enemy is the tutorial's first.
		Assert.Equal((int)UITutorial.StepId.Battle1, AppClient.AppOptions.TutorialStep);
		Assert.Equal(ResourceManager.GlobalDatabase.GetGlobalSettings().TutorialEnemy1Id, ResourceManager.PlayerData.EnemyID);
	}

	/// <summary>
	/// Runs co as a nested coroutine and calls done only after it has finished. If co throws, done
	/// is never called, and a wait on it fails.
	/// </summary>
	static IEnumerator Then(IEnumerator co, Action done)
	{
		yield return co;
		done();
	}
}
