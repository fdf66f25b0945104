/*
 * Sets up push notifications and tracks the first launch. Awake turns off Unity's global logger
 * and the SDK and web view logs. It then initializes the push SDK and requests a device token, but
 * only when the application, credential and sender IDs are all set in the inspector. Start sends a
 * FirstBoot event once per install, tracked with a PlayerPrefs flag.
 */
using UnityEngine;

public class GrowthbeatHolder : MonoBehaviour
{
    private bool _initialized;

    public string
        _applicationID;    // Your Application ID.

    public string
        _credentialID;     // Your Credentials ID

    public string
        _senderID;     // Your GCM Sender ID

    public static string Token;
    private static readonly string FirstBootKey = "Growthbeat_IsFirstBoot";
    private bool _tokenSent;

    // Use this for initialization
    private void Awake()
    {
        // This disables Unity's default logger for the whole app, not only for this component.
        UnityEngine.Debug.unityLogger.logEnabled = false;
        Growthbeat.GetInstance().SetLoggerSilent(true);
        UniWebViewLogger.Instance.LogLevel = UniWebViewLogger.Level.Off;
        var environment = GrowthPush.Environment.Production;

        // If any of the three IDs is empty, nothing is initialized and Token is not assigned.
        if (!string.IsNullOrEmpty(_applicationID) && !string.IsNullOrEmpty(_credentialID) && !string.IsNullOrEmpty(_senderID))
        {
            var growthPush = GrowthPush.GetInstance();
            growthPush.Initialize(_applicationID, _credentialID, environment);
            growthPush.RequestDeviceToken(_senderID);

            Token = GrowthPush.GetInstance().GetDeviceToken();
            _initialized = true;
        }
    }

    private void Start()
    {
        // A missing key reads as 1, so only the first launch sends the event; every launch then
        // writes 0.
        int isFirstBoot = PlayerPrefs.GetInt(FirstBootKey, 1);
        if (isFirstBoot == 1)
        {
            GrowthPush.GetInstance().TrackEvent("FirstBoot");
        }
        PlayerPrefs.SetInt(FirstBootKey, 0);
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
