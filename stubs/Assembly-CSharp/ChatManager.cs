// Stand-in for the game's Assembly-CSharp: only the newer PossessChat, which takes a locale.
using System;
using UnityEngine;
using UnityEngine.Events;

public class ChatManager
{
    public enum PossessChatID
    {
        None,
        Event
    }

    // Prints what arrived, so a run shows it.
    public void PossessChat(PossessChatID chatID, string message, float typingSpeed, Color color, float messageDelay, bool important, int priority, UnityEvent afterMessage, string locale = "en")
    {
        Console.WriteLine("PossessChat(" + string.Join(", ", chatID, message, typingSpeed, color, messageDelay, important, priority, afterMessage, locale ?? "null") + ")");
    }
}
