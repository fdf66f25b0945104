/*
 * Checks engine pieces one by one: encrypted settings and receipts, stamina recovery, the title
 * flow up to the download scene, the quit fade, audio playback, asset bundle download and cache,
 * the common dialog, the back key and button routing. The helpers build scene objects in code.
 * `Inactive` adds a component to an inactive object, so its `Awake` runs only after the test sets
 * its fields and activates it. `Button` makes a `ButtonBase` with an id, and `Press` sends a
 * pointer down followed by a pointer up. `StartEngine` starts the test server and loads a scene,
 * after which tests wait on `Host.RunUntil` for the state they need.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Xunit;

public class FrameworkTests
{
	static void StartEngine(string scene)
	{
		TestServer.Start();
		TestServer.StartScene(scene);
	}

	static T Inactive<T>(string name, Transform parent = null) where T : Component
	{
		var go = new GameObject(name);
		// Unity calls `Awake` only when the object becomes active, so this has to happen before
		// `AddComponent`.
		go.SetActive(false);
		if (parent != null) go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	static ButtonBase Button(string name, EButtonID id, Transform parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		var button = go.AddComponent<ButtonBase>();
		button.ButtonID = id;
		return button;
	}

	static void Press(ButtonBase button)
	{
		// The down must come first; `ButtonReleaseIsRoutedToButtonClicked` shows that the release
		// reaches the parent window's `ButtonClicked`.
		button.OnPointerDown(new PointerEventData());
		button.OnPointerUp(new PointerEventData());
	}

	[Fact]
	public void SettingsAreSavedEncryptedAndLoadedBack()
	{
		Host.Reset();
		string dir = Directory.CreateTempSubdirectory("framework-").FullName;
		Application.persistentDataPath = dir;
		// Access data kept from before the options existed gives the UUID, and is removed.
		File.WriteAllText(Path.Combine(dir, "SaveData.json"), "{\"UUID\":\"uuid-from-savedata\"}");

		var settings = new AppSettings();
		settings.LoadOptions();
		Assert.Equal("uuid-from-savedata", settings.option.Uuid);
		// With no options file the frame rate defaults to 60.
		Assert.Equal(60, settings.option.FrameRate);
		Assert.False(File.Exists(Path.Combine(dir, "SaveData.json")));
		string optionFile = Path.Combine(dir, "AppOptions.dat");
		// The new options file must not contain the UUID as readable text.
		Assert.DoesNotContain("uuid-from-savedata", File.ReadAllText(optionFile));

		settings.option.FrameRate = 30;
		settings.SaveOptions();
		AppSettings.tempReceipt.receipt = new[] { "receipt-1" };
		AppSettings.tempReceipt.Save();
		// The receipt file must not contain the receipt as readable text either.
		Assert.DoesNotContain("receipt-1", File.ReadAllText(Path.Combine(dir, "$TEMPRC$")));

		var loaded = new AppSettings();
		loaded.LoadOptions();
		AppSettings.tempReceipt.Load();
		Assert.Equal(30, loaded.option.FrameRate);
		Assert.Equal("uuid-from-savedata", loaded.option.Uuid);
		Assert.Equal(new[] { "receipt-1" }, AppSettings.tempReceipt.receipt);

		// A file with the old extension is read when there is no .dat.
		File.Move(optionFile, Path.Combine(dir, "AppOptions.jsen"));
		var old = new AppSettings();
		old.LoadOptions();
		Assert.Equal(30, old.option.FrameRate);
		Assert.Equal("uuid-from-savedata", old.option.Uuid);
	}

	[Fact]
	public void StaminaRecoversOnePointPerPeriodUpToFive()
	{
		StartEngine("HomeScene");
		Assert.True(Host.RunUntil(() => ResourceManager.IsPlayerDataReady));
		PlayerData data = ResourceManager.PlayerData;
		float period = data.StaminaRecoveryTime;
		// The recovery period is 300 seconds, which sets the timer offsets below.
		Assert.Equal(300f, period);

		// The timer is 2.5 periods old, so two whole periods have passed: 2 + 2 = 4, and the half
		// period does not count yet.
		var player = new AppSettings.Player { Stamina = 2, StaminaTimer = DateTime.Now.AddSeconds(-2.5 * period).ToBinary() };
		data.SetPlayerData(player);
		data.TickStaminaTimer();
		Assert.Equal(4, data.Stamina);

		player.Stamina = 4;
		// Ten periods from 4 would give 14, but recovery stops at 5.
		player.StaminaTimer = DateTime.Now.AddSeconds(-10 * period).ToBinary();
		data.SetPlayerData(player);
		data.TickStaminaTimer();
		Assert.Equal(5, data.Stamina);
	}

	// The title scene with its menu and windows, waiting on the title.
	static TitleScene TitleSceneObjects()
	{
		// Built inactive, so every Awake sees its fields set.
		var scene = Inactive<TitleScene>("TitleScene");
		var menu = new GameObject("TitleMenu");
		menu.transform.SetParent(scene.transform, false);
		scene.TitleMenu = menu.AddComponent<TitleMenu>();
		scene.TitleMenu.VerText = new GameObject("Ver").AddComponent<TextMeshProUGUI>();
		scene.TitleMenu.LoadingRoot = new GameObject("Loading");
		scene.TitleMenu.StartButton = Button("Start", EButtonID.Title_Start, menu.transform);
		scene.TitleMenu.ContactButton = Button("Contact", EButtonID.Title_Contact, menu.transform);
		scene.TermsWindow = Inactive<TermsOfServiceWindow>("Terms", scene.transform);
		scene.TermsWindow.BackButton = Button("No", EButtonID.Common_Window_No, scene.TermsWindow.transform);
		Button("Terms", EButtonID.Title_TermsOfService, scene.TermsWindow.transform);
		scene.NameInputWindow = Inactive<PlayerNameInputWindow>("Name", scene.transform);
		scene.TakeOverWindow = Inactive<TakeOverDataWindow>("TakeOver", scene.transform);
		var web = scene.WebViewWindow = Inactive<TitleWebViewWindow>("WebView", scene.transform);
		web.Title = new GameObject("Title").AddComponent<TextMeshProUGUI>();
		web.Anim = web.gameObject.AddComponent<Animator>();
		web.WebView = new GameObject("Page").AddComponent<WebView>();
		web.WebView.transform.SetParent(web.transform, false);
		web.BackButton = Button("Back", EButtonID.Common_Back, web.transform);
		// These two start shown and hide themselves in Start, as in the scene.
		web.gameObject.SetActive(true);
		scene.TermsWindow.gameObject.SetActive(true);
		scene.gameObject.SetActive(true);
		// `stateMachine` is null until the scene starts, so both conditions are checked.
		Assert.True(Host.RunUntil(() => scene.stateMachine != null && scene.stateMachine.CurrentStateId == (int)TitleScene.State.Title));
		return scene;
	}

	static void BackKey()
	{
		// The key goes down and up before one step, and that step lets the scene handle the press.
		Input.SetKey(KeyCode.Escape, true);
		Input.SetKey(KeyCode.Escape, false);
		Host.Step();
	}

	[Fact]
	public void TitleSceneStepsFromStartButtonToTheDownloadScene()
	{
		StartEngine("TitleScene");
		var scene = TitleSceneObjects();
		Assert.Same(scene, Engine.SceneBase);
		// A full second passes to show that master data does not load until the start button is
		// pressed.
		Host.RunUntil(() => false, 1f);
		// Master data waits on the title scene until the start button lets it go.
		Assert.False(ResourceManager.IsMasterDataReady);

		Press(scene.TitleMenu.StartButton);
		var states = new List<TitleScene.State>();
		// Each state is recorded once when it changes, until the download scene becomes active.
		Assert.True(Host.RunUntil(() =>
		{
			if (scene != null && scene.stateMachine != null)
			{
				var state = (TitleScene.State)scene.stateMachine.CurrentStateId;
				if (states.Count == 0 || states[states.Count - 1] != state) states.Add(state);
			}
			// A fresh folder caches no asset bundle yet.
			return SceneManager.GetActiveScene().name == "DownloadScene";
		}));
		// The stored player has a name, so terms and name entry are skipped.
		Assert.Equal(new[] { TitleScene.State.Title, TitleScene.State.Login, TitleScene.State.End }, states);
		Assert.True(WebApiManager.IsAuthorized);
		Assert.True(ResourceManager.IsPlayerDataReady);
		Assert.Equal("Player", ResourceManager.PlayerData.Name);
		// The fade out finishes on black before the scene changes.
		Assert.Equal(FadeController.EState.Black, UIManager.FadeController.CurrentState);
	}

	[Fact]
	public void QuitFadesTheScreenToBlackBeforeTheAppQuits()
	{
		StartEngine("HomeScene");
		Assert.True(Host.RunUntil(() => ResourceManager.IsPlayerDataReady));
		Assert.Equal(FadeController.EState.None, UIManager.FadeController.CurrentState);

		EngineSingleton<AppClient>.Instance.Quit();
		Host.Step();
		// One step after `Quit` the fade has begun, but the quit request waits until the fade is
		// black, within 3 seconds.
		Assert.Equal(FadeController.EState.FadeOut, UIManager.FadeController.CurrentState);
		Assert.False(Host.QuitRequested);
		Assert.True(Host.RunUntil(() => Host.QuitRequested, 3f));
		Assert.Equal(FadeController.EState.Black, UIManager.FadeController.CurrentState);
	}

	[Fact]
	public void BgmChangesAndALoopStopsByItsHandle()
	{
		Host.Reset();
		Application.persistentDataPath = Directory.CreateTempSubdirectory("framework-").FullName;
		// This clears the device's `Playing` and `Started` records, so the lists below hold only
		// this test's sounds.
		CriAtomDevice.Reset();
		var audio = EngineSingleton<CriAudioManager>.Instance;

		audio.PlayBGM(SoundId.BGM_01_Title);
		// The second `PlayBGM` replaces the first, so only BGM_02 is playing.
		audio.PlayBGM(SoundId.BGM_02_Main);
		Assert.Equal(SoundId.BGM_02_Main, audio.LastPlayedBGM);
		int rush = audio.PlaySound(SoundId.SE_1040_RushLoop, true);
		int exp = audio.PlaySound(SoundId.SE_0130_GainExp, true);
		// A sound that does not loop appears in `Started` but is not kept in `Playing`.
		audio.PlaySound(SoundId.SE_0010_OK, false);
		Assert.Equal(new[] { (int)SoundId.BGM_02_Main, (int)SoundId.SE_1040_RushLoop, (int)SoundId.SE_0130_GainExp },
			CriAtomDevice.Playing.ConvertAll(v => v.CueId));

		// The handle from `PlaySound` stops only that loop; the other loop keeps playing.
		audio.StopLoopSound(rush);
		Assert.Equal(new[] { (int)SoundId.BGM_02_Main, (int)SoundId.SE_0130_GainExp }, CriAtomDevice.Playing.ConvertAll(v => v.CueId));

		AppClient.AppOptions.Volume[0] = 0.25f;
		audio.UpdateVolumes();
		// Volume index 0 is applied to the BGM, which is first in `Playing`.
		Assert.Equal(0.25f, CriAtomDevice.Playing[0].Volume);

		audio.StopBGM();
		// `StopBGM` resets `LastPlayedBGM` to 0 and leaves the loop sound playing.
		Assert.Equal((SoundId)0, audio.LastPlayedBGM);
		Assert.Equal(new[] { (int)SoundId.SE_0130_GainExp }, CriAtomDevice.Playing.ConvertAll(v => v.CueId));
		Assert.Contains(CriAtomDevice.Started, v => v.CueId == (int)SoundId.SE_0010_OK);
	}

	[Fact]
	public void AssetBundlesDownloadFromTheMasterDataAddressAndAreRead()
	{
		StartEngine("HomeScene");
		Assert.True(Host.RunUntil(() => ResourceManager.IsMasterDataReady && AssetBundleManager.Initialized));
		// The bundle list is loaded, but nothing is cached yet, so the manager is not ready.
		Assert.False(AssetBundleManager.IsReady);
		string[] names = AssetBundleManager.GetAllAssetBundleNames();
		Assert.Equal(new[] { "title" }, names);

		var progress = new List<float>();
		bool complete = false;
		string error = null;
		AssetBundleManager.DownloadAssetBundle(names, (rate, index, isComplete, err) =>
		{
			progress.Add(rate);
			// `|=` keeps a completion that was reported earlier, while `error` holds the last
			// value reported.
			complete |= isComplete;
			error = err;
		});
		Assert.True(Host.RunUntil(() => complete || error != null));
		Assert.Null(error);
		Assert.Equal(1f, progress[progress.Count - 1]);
		Assert.True(AssetBundleManager.IsReady);
		Assert.Equal("Thank you for playing.", ResourceManager.LoadAsset<TextAsset>("TitleNotice").text);

		// On the next start the downloaded bundles come from the cache.
		string path = Application.persistentDataPath;
		Host.Reset();
		// Restoring the path after `Reset` makes the second start read the same cache folder.
		Application.persistentDataPath = path;
		TestServer.StartScene("HomeScene");
		Assert.True(Host.RunUntil(() => ResourceManager.IsMasterDataReady));
		Assert.True(AssetBundleManager.IsReady);
		Assert.Equal("Thank you for playing.", ResourceManager.LoadAsset<TextAsset>("TitleNotice").text);
	}

	[Fact]
	public void DialogOpensAndReportsTheButtonPressed()
	{
		TestServer.Start();
		var prefab = Inactive<CommonDialog>("CommonDialog");
		prefab.gameObject.AddComponent<Canvas>();
		prefab.buttonRoot = new Transform[2];
		prefab.button = new Button[6];
		// The dialog expects two button roots and six buttons, and each button sits under its own
		// parent object.
		for (int i = 0; i < 2; i++) prefab.buttonRoot[i] = new GameObject("Root" + i).transform;
		for (int i = 0; i < 6; i++)
		{
			var parent = new GameObject("ButtonParent" + i);
			parent.transform.SetParent(prefab.transform, false);
			var b = new GameObject("Button" + i);
			b.transform.SetParent(parent.transform, false);
			prefab.button[i] = b.AddComponent<Button>();
		}
		EngineSingleton<UIManager>.Instance.commonDialogPrefab = prefab.gameObject;
		var client = EngineSingleton<AppClient>.Instance;
		Host.Step();

		client.OpenDialog(new DialogInfo("Delete?", DialogInfo.ButtonPattern.OK_CANCEL));
		Host.Step();
		Assert.True(client.IsDialogActive);
		var dialog = UnityEngine.Object.FindObjectOfType<CommonDialog>();
		// With OK_CANCEL, the second button reports `Result.OK`.
		dialog.button[1].OnPointerClick(new PointerEventData());
		Assert.True(Host.RunUntil(() => !client.IsDialogActive));
		Assert.Equal((int)DialogInfo.Result.OK, client.DialogResult);
	}

	[Fact]
	public void TheBackKeyClosesOnlyTheTopWebViewOnce()
	{
		StartEngine("TitleScene");
		var scene = TitleSceneObjects();
		// Counts how often a cue was started since the device was reset.
		int Played(SoundId se) => CriAtomDevice.Started.FindAll(v => v.CueId == (int)se).Count;

		Press(scene.TitleMenu.ContactButton);
		Assert.True(Host.RunUntil(() => scene.IsWebViewVisible));
		// The counts are taken once the page is visible, so only the sounds caused by the back key
		// are compared.
		int cancels = Played(SoundId.SE_0030_Cancel), closes = Played(SoundId.SE_0060_Close);
		BackKey();
		Assert.True(Host.RunUntil(() => !scene.IsWebViewVisible));
		Assert.Equal(cancels + 1, Played(SoundId.SE_0030_Cancel));
		Assert.Equal(closes + 1, Played(SoundId.SE_0060_Close));

		// The terms page opens over the terms window; back closes the page and leaves the window.
		scene.stateMachine.ReserveState((int)TitleScene.State.Terms);
		Assert.True(Host.RunUntil(() => scene.TermsWindow.IsShowing));
		// The page button is found by the name "Terms" that `TitleSceneObjects` gave it.
		Press(scene.TermsWindow.transform.Find("Terms").GetComponent<ButtonBase>());
		Assert.True(Host.RunUntil(() => scene.IsWebViewVisible));
		BackKey();
		Assert.True(Host.RunUntil(() => !scene.IsWebViewVisible));
		Assert.True(scene.TermsWindow.IsShowing);
		// The second back press closes the terms window within the single step in `BackKey`,
		// without any further waiting.
		BackKey();
		Assert.False(scene.TermsWindow.IsShowing);
	}

	[Fact]
	public void ButtonReleaseIsRoutedToButtonClicked()
	{
		Host.Reset();
		Application.persistentDataPath = Directory.CreateTempSubdirectory("framework-").FullName;
		var window = Inactive<TermsOfServiceWindow>("Terms");
		var ok = Button("Ok", EButtonID.Common_Window_Ok, window.transform);
		window.gameObject.SetActive(true);

		// `Press` sends the release to the window, which accepts the terms and hides itself.
		window.ShowWindow();
		Press(ok);
		Assert.True(window.Accepted);
		Assert.False(window.IsShowing);
	}
}
