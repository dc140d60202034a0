// Stand-in for the AppsFlyer attribution plug-in: a rich event is reported as a line.
using System;
using System.Collections.Generic;
using System.Linq;

public static class AppsFlyer
{
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string values = eventValues == null ? "" : string.Join(", ", eventValues.Select(v => v.Key + "=" + v.Value));
        Console.WriteLine("[AppsFlyer] " + eventName + " " + values);
    }
}
