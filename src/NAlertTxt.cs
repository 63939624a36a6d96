using UnityEngine;

/// <summary>The on-screen alert; here the message goes to the log.</summary>
public static class NAlertTxt
{
    public static void add(string msg, Color color)
    {
        Debug.Log("alert: " + msg);
    }
}
