using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// Starts the game server stand-in for a test and points the game at it.
static class TestServer
{
	static GameServer.Server current;

	// Resets the engine and the client's state, gives a fresh persistent folder and a fresh server with the stored data.
	public static GameServer.Server Start()
	{
		current?.Stop();
		Host.Reset();
		WebApiManager.Logout();
		Application.persistentDataPath = Directory.CreateTempSubdirectory("game-test-").FullName;
		current = new GameServer.Server(Path.Combine(AppContext.BaseDirectory, "GameServer", "data"));
		WebApiManager.BaseURL = "http://127.0.0.1:" + current.Start() + "/";
		return current;
	}

	// Loads the scene (it completes at the next frame), makes the cameras that the engine finds by tag, and sets the engine up.
	public static void StartScene(string scene)
	{
		SceneManager.LoadScene(scene);
		Host.Step();
		var main = new GameObject("MainCamera") { tag = Tag.MainCamera };
		main.AddComponent<Camera>();
		main.AddComponent<MainCamera>();
		var ui = new GameObject("UiCamera") { tag = Tag.UiCamera };
		ui.AddComponent<Camera>();
		// The cameras live on into the next scene, as the player's do.
		UnityEngine.Object.DontDestroyOnLoad(main);
		UnityEngine.Object.DontDestroyOnLoad(ui);
		Engine.Setup();
	}

	// Runs the frame loop until the request is answered.
	public static T Run<T>(T api) where T : WebApiManager.ApiBase
	{
		Host.RunUntil(() => api.IsDone);
		return api;
	}
}
