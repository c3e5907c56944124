/*
 * Sends user notices to the Unity log, and errors to its error log.
 */
using UnityEngine;

// Tells the user what happened.
public class Notifications
{
    public void Info(string message)
    {
        Debug.Log("NOTIFICATION " + message);
    }

    public void Error(string message)
    {
        Debug.LogError("NOTIFICATION ERROR " + message);
    }
}
