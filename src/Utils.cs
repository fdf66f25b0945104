using System;
using System.Diagnostics;

/// <summary>
///     汎用関数
/// </summary>
public static class Utils
{
    static Stopwatch setupTimer = new Stopwatch();

    /// <summary>Starts timing a setup coroutine.</summary>
    public static void CheckCoroutineReturnTimingSetup()
    {
        setupTimer.Restart();
    }

    /// <summary>Logs how long the setup coroutine took to return.</summary>
    public static void CheckCoroutineReturnTiming()
    {
        UnityEngine.Debug.Log("Setup returned after " + setupTimer.Elapsed.TotalSeconds.ToString("0.000") + "s");
    }

    public static int EnumLength<T>()
    {
        return Enum.GetValues(typeof(T)).Length;
    }

    public static int SafeLength<T>(this T[] array)
    {
        return array == null ? 0 : array.Length;
    }
}
