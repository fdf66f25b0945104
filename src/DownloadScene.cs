using System.Collections;
using UnityEngine;
using UI;

/// <summary>
///     Download scene: its window fetches the asset bundles that the master data lists and the
///     cache does not hold, then the home scene follows.
/// </summary>
public class DownloadScene : SceneBase
{
    public DownloadWindow DownloadWindow;

    protected override void PostInit()
    {
        if (UIManager.FadeController.CurrentState == FadeController.EState.Black)
            UIManager.FadeController.StartState(FadeController.EState.FadeIn, true);
        StartCoroutine(download());
    }

    IEnumerator download()
    {
        DownloadWindow.StartDownload(AssetBundleManager.GetNotCachedAssetBundleNames());
        yield return new WaitUntil(() => DownloadWindow.IsDone);
        LoadLevel("HomeScene");
    }
}
