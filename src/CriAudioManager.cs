using System.Collections.Generic;

/// <summary>
///     サウンド管理 (CRI ADX2): cues are played by their SoundId number from the loaded cue sheets.
///     BGM, SE and voice have their own player and volume (AppOptions.Volume[0], [1], [2]); each
///     loop (played at the SE volume) gets a player of its own and a handle to stop it with.
/// </summary>
public class CriAudioManager : EngineSingleton<CriAudioManager>
{
    const string BuiltInCueSheet = "BuiltIn";

    readonly List<string> cueSheets = new List<string>();
    CriAtomExPlayer bgmPlayer;
    CriAtomExPlayer sePlayer;
    CriAtomExPlayer voicePlayer;
    readonly Dictionary<int, CriAtomExPlayer> loopPlayers = new Dictionary<int, CriAtomExPlayer>();
    int nextLoopHandle;

    public bool IsLoadingCueSheets { get { return CriAtom.CueSheetsAreLoading; } }

    /// <summary>The built-in cue sheet (system sounds) is loaded.</summary>
    public bool IsReady { get { return cueSheets.Contains(BuiltInCueSheet) && !IsLoadingCueSheets; } }

    /// <summary>The BGM now playing; 0 after StopBGM.</summary>
    public SoundId LastPlayedBGM { get; private set; }

    void Awake()
    {
        bgmPlayer = new CriAtomExPlayer();
        bgmPlayer.Loop(true);
        sePlayer = new CriAtomExPlayer();
        voicePlayer = new CriAtomExPlayer();
        MatchCueSheets(new List<string> { BuiltInCueSheet });
        UpdateVolumes();
    }

    /// <summary>Loads the named cue sheets and releases the others.</summary>
    public void MatchCueSheets(List<string> names)
    {
        foreach (string name in cueSheets.ToArray())
        {
            if (!names.Contains(name))
            {
                CriAtom.RemoveCueSheet(name);
                cueSheets.Remove(name);
            }
        }
        foreach (string name in names)
        {
            if (!cueSheets.Contains(name))
            {
                CriAtom.AddCueSheet(name, name + ".acb", name + ".awb");
                cueSheets.Add(name);
            }
        }
    }

    /// <summary>A loop returns the handle for StopLoopSound; a one-shot returns -1.</summary>
    public int PlaySound(SoundId se, bool loop)
    {
        if (!loop)
        {
            CriAtomExPlayer player = isVoice(se) ? voicePlayer : sePlayer;
            player.SetCue(null, (int)se);
            player.Start();
            return -1;
        }

        var loopPlayer = new CriAtomExPlayer();
        loopPlayer.SetVolume(volume(1));
        loopPlayer.Loop(true);
        loopPlayer.SetCue(null, (int)se);
        loopPlayer.Start();
        int handle = nextLoopHandle++;
        loopPlayers.Add(handle, loopPlayer);
        return handle;
    }

    public void StopLoopSound(int index)
    {
        CriAtomExPlayer player;
        if (loopPlayers.TryGetValue(index, out player))
        {
            player.Stop();
            loopPlayers.Remove(index);
        }
    }

    public void PlayBGM(SoundId bgm)
    {
        bgmPlayer.Stop();
        bgmPlayer.SetCue(null, (int)bgm);
        bgmPlayer.Start();
        LastPlayedBGM = bgm;
    }

    public void StopBGM()
    {
        bgmPlayer.Stop();
        LastPlayedBGM = 0;
    }

    /// <summary>Applies the option volumes to every player, including what is playing.</summary>
    public void UpdateVolumes()
    {
        bgmPlayer.SetVolume(volume(0));
        sePlayer.SetVolume(volume(1));
        voicePlayer.SetVolume(volume(2));
        bgmPlayer.UpdateAll();
        sePlayer.UpdateAll();
        voicePlayer.UpdateAll();
        foreach (CriAtomExPlayer loopPlayer in loopPlayers.Values)
        {
            loopPlayer.SetVolume(volume(1));
            loopPlayer.UpdateAll();
        }
    }

    static float volume(int kind)
    {
        return AppClient.AppOptions.Volume[kind];
    }

    static bool isVoice(SoundId se)
    {
        return se.ToString().Contains("_Voice");
    }
}
