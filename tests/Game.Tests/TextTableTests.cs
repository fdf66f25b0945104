/*
 * Checks the text database's two tables: built-in text, which the resource manager's coroutine
 * loads from a resources folder, and common text, set up from a JSON array of key/value pairs. In
 * both, Has… is false for an unknown or empty key, while Get… throws.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class TextTableTests
{
	static readonly string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

	[Fact]
	public void BuiltInTextIsLoadedFromResourcesAndLookedUpByKey()
	{
		Host.Reset();
		Resources.Folder = ResourcesFolder;
		var resourceManager = ResourceManager.Instance;
		resourceManager.StartCoroutine(resourceManager.CoSetupTextTable());
		// The coroutine only sets TextDatabase once frames run, so the frame loop is driven until
		// it appears.
		Assert.True(Host.RunUntil(() => ResourceManager.TextDatabase != null));

		var db = ResourceManager.TextDatabase;
		Assert.True(db.HasBuiltInText("ConnectionError"));
		Assert.False(string.IsNullOrEmpty(db.GetBuiltInText("ConnectionError")));
		Assert.False(db.HasBuiltInText("NoSuchKey"));
		Assert.False(db.HasBuiltInText(""));
		Assert.Throws<NullReferenceException>(() => db.GetBuiltInText("NoSuchKey"));
	}

	[Fact]
	public void CommonTextIsSetUpFromJsonAndMissingKeysAreReported()
	{
		// Common text needs no engine: a bare database is filled straight from JSON.
		var db = new TextDatabase();
		db.SetupCommon("[{\"key\":\"StaminaFullWarning\",\"value\":\"Stamina is full.\"},{\"key\":\"MansionUpgrade\",\"value\":\"Floor {0}\"}]");

		Assert.Equal("Stamina is full.", db.GetCommonText("StaminaFullWarning"));
		// The stored value keeps its {0} placeholder, so formatting with 3 gives "Floor 3".
		Assert.Equal("Floor 3", string.Format(db.GetCommonText("MansionUpgrade"), 3));
		Assert.True(db.HasCommonText("MansionUpgrade"));
		Assert.False(db.HasCommonText("NoSuchKey"));
		Assert.False(db.HasCommonText(null));
		Assert.Throws<NullReferenceException>(() => db.GetCommonText("NoSuchKey"));
	}
}
