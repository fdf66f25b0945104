// Stand-in for the CRI ADX2 audio runtime (CriAtom cue sheets, CriAtomExPlayer): cue sheets load at
// once, and the device plays nothing but keeps what was started and what still plays.
using System.Collections.Generic;

public static class CriAtom
{
	static readonly HashSet<string> cueSheets = new HashSet<string>();

	public static bool CueSheetsAreLoading { get { return false; } }

	public static void AddCueSheet(string name, string acbFile, string awbFile) { cueSheets.Add(name); }

	public static void RemoveCueSheet(string name) { cueSheets.Remove(name); }

	internal static int CueSheetCount { get { return cueSheets.Count; } }

	internal static void Clear() { cueSheets.Clear(); }
}

// A loaded cue sheet's data.
public class CriAtomExAcb
{
}

public class CriAtomExPlayer
{
	int cueId;
	float volume = 1f;
	bool loop;
	readonly List<CriAtomDevice.Voice> voices = new List<CriAtomDevice.Voice>();

	// A null acb looks the cue up in every loaded cue sheet.
	public void SetCue(CriAtomExAcb acb, int id) { cueId = id; }
	public void SetVolume(float volume) { this.volume = volume; }
	public void Loop(bool sw) { loop = sw; }

	// Nothing plays while no cue sheet is loaded. A one-shot has ended by the time anyone asks; a
	// loop plays until stopped.
	public void Start()
	{
		if (CriAtom.CueSheetCount == 0) { return; }
		var voice = new CriAtomDevice.Voice { CueId = cueId, Volume = volume };
		CriAtomDevice.Started.Add(voice);
		if (loop)
		{
			voices.Add(voice);
			CriAtomDevice.Playing.Add(voice);
		}
	}

	public void Stop()
	{
		foreach (var voice in voices) { CriAtomDevice.Playing.Remove(voice); }
		voices.Clear();
	}

	// Applies the player's volume to what it is playing.
	public void UpdateAll()
	{
		foreach (var voice in voices) { voice.Volume = volume; }
	}
}

// The stand-in device's record, for the host and tests.
public static class CriAtomDevice
{
	public class Voice
	{
		public int CueId;
		public float Volume;
	}

	public static readonly List<Voice> Started = new List<Voice>();
	public static readonly List<Voice> Playing = new List<Voice>();

	public static void Reset()
	{
		Started.Clear();
		Playing.Clear();
		CriAtom.Clear();
	}
}
