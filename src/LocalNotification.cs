/*
 * Schedules and cancels native Android local notifications by calling a Java class through a new
 * AndroidJavaObject on each call.
 */
using UnityEngine;

public class LocalNotification
{
    private static string javaclass = "com.grounding.mellavik.LocalNotification";

    public static void Register()
    {
    }

    public static void Send(int id, int sec, string text)
    {
        // Cancelling the same id first means a new send replaces any notification pending under
        // that id.
        Cancel(id);
        AndroidJavaObject jo = new AndroidJavaObject(javaclass);
        if (jo != null)
        {
            jo.Call("send", id, sec, text);
        }
    }

    public static void CancelAll(int max)
    {
        // Cancels ids 0 to max-1, so a max of zero or less cancels nothing.
        for (int i = 0; i < max; i++)
        {
            Cancel(i);
        }
    }

    public static void Cancel(int id)
    {
        AndroidJavaObject jo = new AndroidJavaObject(javaclass);
        if (jo != null)
        {
            jo.Call("cancel", id);
        }
    }
}
