// Stand-in for the Mobile Native Popups plug-in: a preloader that is only tracked, popups reported as a line and pressed by the host.
using System;
using System.Collections.Generic;

public static class MNP
{
    public static bool PreloaderShown { get; private set; }

    public static void ShowPreloader(string title, string message)
    {
        PreloaderShown = true;
        Console.WriteLine("[Preloader] " + title + ": " + message);
    }

    public static void HidePreloader()
    {
        PreloaderShown = false;
    }

    internal static void Reset()
    {
        PreloaderShown = false;
    }
}

public class MNPopup
{
    public static MNPopup Current { get; private set; }

    public readonly string title;
    public readonly string message;
    readonly List<KeyValuePair<string, Action>> actions = new List<KeyValuePair<string, Action>>();
    readonly List<Action> dismissListeners = new List<Action>();

    public MNPopup(string title, string message)
    {
        this.title = title;
        this.message = message;
    }

    public void AddAction(string name, Action callback)
    {
        actions.Add(new KeyValuePair<string, Action>(name, callback));
    }

    public void AddDismissListener(Action callback)
    {
        dismissListeners.Add(callback);
    }

    public void Show()
    {
        Current = this;
        List<string> names = actions.ConvertAll(a => a.Key);
        Console.WriteLine("[Popup] " + title + ": " + message + " [" + string.Join(", ", names) + "]");
    }

    public bool Press(string action)
    {
        if (Current != this) return false;
        int i = actions.FindIndex(a => a.Key == action);
        if (i < 0) return false;
        Current = null;
        actions[i].Value?.Invoke();
        foreach (Action listener in dismissListeners) listener?.Invoke();
        return true;
    }

    internal static void Reset()
    {
        Current = null;
    }
}
