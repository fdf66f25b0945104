// The host's part of the start: what the engine's player does when the game opens, and no more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class Boot
{
	public readonly string DataFolder;
	public readonly List<string> Reached = new List<string>();
	public TitleScene Title { get; private set; }
	// The bundles that the download scene fetched; null when the title went straight home.
	public string[] Fetched { get; private set; }
	GameServer.Server server;

	public Boot(string dataFolder)
	{
		DataFolder = dataFolder;
	}

	// The steps of the boot, in the order the program reaches them.
	static readonly (string name, Func<bool> reached)[] steps =
	{
		("Engine created and started", () => Engine.IsInstanced && Engine.HasSetup),
		("AppClient up: settings, WebApiManager, PurchasingManager", () => EngineSingleton<AppClient>.IsInstanced && AppClient.AppOptions != null
			&& EngineSingleton<WebApiManager>.IsInstanced && EngineSingleton<PurchasingManager>.IsInstanced),
		("Text tables loaded", () => ResourceManager.IsInstanced && ResourceManager.TextDatabase != null),
		("Server start answered", () => AppClient.IsApiStartDone),
		("Master data set up", () => ResourceManager.IsMasterDataReady),
		("Player authorised and loaded", () => WebApiManager.IsAuthorized && ResourceManager.IsPlayerDataReady),
		("Home scene requested", () => SceneManager.GetActiveScene().name == "HomeScene"),
	};

	// Sets the engine's folders, starts the game server stand-in and makes what the title scene holds.
	public void Start(Action<string> print)
	{
		Host.Reset();
		Directory.CreateDirectory(DataFolder);
		Application.persistentDataPath = DataFolder;
		Resources.Folder = Path.Combine(AppContext.BaseDirectory, "Resources");
		string[] saved = Directory.GetFiles(DataFolder, "*" + AppSettings.encext);
		print(saved.Length == 0 ? "settings: none saved yet in " + DataFolder
			: "settings: reading back " + string.Join(", ", Array.ConvertAll(saved, Path.GetFileName)));

		server = new GameServer.Server(Path.Combine(AppContext.BaseDirectory, "GameServer", "data"));
		// A folder keeps its server address from run to run, as a real server does (the bundle cache is kept for
		// the address); a busy port gives way to a free one.
		int port = 10000 + (int)(BitConverter.ToUInt32(MD5.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(DataFolder))), 0) % 20000);
		try { server.Start(port); }
		catch (HttpListenerException) { port = server.Start(); }
		WebApiManager.BaseURL = "http://127.0.0.1:" + port + "/";
		print("game server stand-in: " + WebApiManager.BaseURL);

		// The load completes at the next frame; what is made after it belongs to the title scene.
		SceneManager.LoadScene("TitleScene");
		Host.Step();
		Camera("MainCamera", Tag.MainCamera).AddComponent<MainCamera>();
		Camera("UiCamera", Tag.UiCamera);

		// Built inactive so that every Awake sees its fields set, as a loaded scene does.
		var title = new GameObject("TitleScene");
		title.SetActive(false);
		Title = title.AddComponent<TitleScene>();
		var menu = Child("TitleMenu", title.transform);
		Title.TitleMenu = menu.AddComponent<TitleMenu>();
		Title.TitleMenu.VerText = Child("Version", menu.transform).AddComponent<TextMeshProUGUI>();
		Title.TitleMenu.LoadingRoot = Child("Loading", menu.transform);
		Title.TitleMenu.StartButton = Child("Start", menu.transform).AddComponent<ButtonBase>();
		Title.TitleMenu.StartButton.ButtonID = EButtonID.Title_Start;
		Title.TermsWindow = Window<TermsOfServiceWindow>("TermsOfService", title.transform);
		Title.NameInputWindow = Window<PlayerNameInputWindow>("NameInput", title.transform);
		Title.TakeOverWindow = Window<TakeOverDataWindow>("TakeOver", title.transform);
		Title.WebViewWindow = Window<TitleWebViewWindow>("WebView", title.transform);
		title.SetActive(true);
	}

	// Runs the frame loop, presses start on the title as a player would, and prints each step reached.
	public bool Run(Action<string> print, float maxSeconds = 120f)
	{
		int next = 0;
		bool pressed = false;
		bool done = Host.RunUntil(() =>
		{
			if (!pressed && Title != null && Title.stateMachine != null && Title.stateMachine.CurrentStateId == (int)TitleScene.State.Title)
			{
				print("title: start pressed");
				Title.TitleMenu.StartButton.OnPointerDown(new PointerEventData());
				Title.TitleMenu.StartButton.OnPointerUp(new PointerEventData());
				pressed = true;
			}
			if (Fetched == null && SceneManager.GetActiveScene().name == "DownloadScene")
			{
				Fetched = AssetBundleManager.GetNotCachedAssetBundleNames();
				print("download scene: fetching " + string.Join(", ", Fetched));
				MakeDownloadScene();
			}
			while (next < steps.Length && steps[next].reached())
			{
				Reached.Add(steps[next].name);
				print((next + 1) + ". " + steps[next].name);
				next++;
			}
			return next == steps.Length;
		}, maxSeconds);
		if (!done)
		{
			print("not reached: " + steps[next].name);
		}
		else
		{
			print(Fetched == null ? "asset bundles: all cached, no download" : "asset bundles fetched: " + string.Join(", ", Fetched));
		}
		return done;
	}

	// The app closes: the game hears it as from the engine, then the server stops.
	public void Stop()
	{
		Host.Quit();
		server?.Stop();
	}

	// Makes what the download scene holds: the scene and its window with the fields the window uses.
	static void MakeDownloadScene()
	{
		var root = new GameObject("DownloadScene");
		root.SetActive(false);
		var scene = root.AddComponent<DownloadScene>();
		var window = scene.DownloadWindow = Child("DownloadWindow", root.transform).AddComponent<DownloadWindow>();
		var bar = Child("Progress", window.transform);
		bar.AddComponent<RectTransform>();
		window.progressBar = bar.AddComponent<CommonGauge>();
		window.progressText = Child("ProgressText", window.transform).AddComponent<TextMeshProUGUI>();
		window.loadingTicker = Child("Loading", window.transform);
		window.charaRoot = Child("Charas", window.transform).transform;
		window.charaNameText = Child("CharaName", window.transform).AddComponent<TextMeshProUGUI>();
		window.charaDescText = Child("CharaDesc", window.transform).AddComponent<TextMeshProUGUI>();
		// One page a character: five.
		window.pageAnim = new Animator[5];
		for (int i = 0; i < 5; i++)
			window.pageAnim[i] = Child("Chara" + i, window.charaRoot).AddComponent<Animator>();
		window.arrowButton = new[] { Child("Left", window.transform).AddComponent<ButtonEx>(), Child("Right", window.transform).AddComponent<ButtonEx>() };
		root.SetActive(true);
	}

	static GameObject Camera(string name, string tag)
	{
		var go = new GameObject(name) { tag = tag };
		go.AddComponent<Camera>();
		// The cameras live on into the home scene.
		UnityEngine.Object.DontDestroyOnLoad(go);
		return go;
	}

	static GameObject Child(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	static T Window<T>(string name, Transform parent) where T : Component
	{
		var go = Child(name, parent);
		go.SetActive(false);
		return go.AddComponent<T>();
	}
}
