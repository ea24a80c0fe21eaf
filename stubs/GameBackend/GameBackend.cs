// Stand-in for the game's push-notification server at https://game-backend.example/ (in process, no network).
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The game's server, answering WWW requests in process:
/// notify_me?fcm=TOKEN&amp;type=N&amp;wait=S records a notification for TOKEN due S seconds from now ("ok");
/// check_me?fcm=TOKEN&amp;type=N answers "exists" while one of type N for TOKEN is not yet due, else "none".
/// Other addresses, and requests without a token or with a non-number type or wait, answer with an error.
/// "Now" is the game's Time.realtimeSinceStartup.
/// </summary>
public static class GameBackend
{
    public const string baseUrl = "https://game-backend.example/";

    public class Notification
    {
        public string token;
        public int type;
        public int wait;
        /// <summary>Time.realtimeSinceStartup at which it is sent.</summary>
        public double dueTime;
    }

    static readonly List<string> requests = new List<string>();
    static readonly List<Notification> notifications = new List<Notification>();

    /// <summary>Every address asked for, in order (read-only view for tests).</summary>
    public static IReadOnlyList<string> requestedUrls { get { return requests; } }

    /// <summary>Every notification recorded by notify_me, due or not (read-only view for tests).</summary>
    public static IReadOnlyList<Notification> recordedNotifications { get { return notifications; } }

    static double Now()
    {
        return UnityEngine.Time.realtimeSinceStartup;
    }

    /// <summary>Whether a notification of this type for this token is recorded and not yet due.</summary>
    public static bool IsPending(string token, int type)
    {
        double now = Now();
        foreach (Notification n in notifications)
        {
            if (n.token == token && n.type == type && n.dueTime > now)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Answers one request: text on success (error null), else error set (text null).</summary>
    public static void Handle(string url, out string text, out string error)
    {
        requests.Add(url);
        text = null;
        error = null;
        if (url == null || !url.StartsWith(baseUrl, StringComparison.Ordinal))
        {
            error = "Cannot resolve destination host";
            return;
        }
        string rest = url.Substring(baseUrl.Length);
        int q = rest.IndexOf('?');
        string path = q >= 0 ? rest.Substring(0, q) : rest;
        Dictionary<string, string> query = ParseQuery(q >= 0 ? rest.Substring(q + 1) : "");

        string token;
        int type;
        if (path == "notify_me")
        {
            int wait;
            if (!ReadToken(query, out token) || !ReadInt(query, "type", out type) || !ReadInt(query, "wait", out wait))
            {
                error = "400 Bad Request";
                return;
            }
            notifications.Add(new Notification { token = token, type = type, wait = wait, dueTime = Now() + wait });
            text = "ok";
        }
        else if (path == "check_me")
        {
            if (!ReadToken(query, out token) || !ReadInt(query, "type", out type))
            {
                error = "400 Bad Request";
                return;
            }
            text = IsPending(token, type) ? "exists" : "none";
        }
        else
        {
            error = "404 Not Found";
        }
    }

    /// <summary>Forgets all requests and notifications.</summary>
    public static void Reset()
    {
        requests.Clear();
        notifications.Clear();
    }

    static Dictionary<string, string> ParseQuery(string query)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        foreach (string pair in query.Split('&'))
        {
            if (pair.Length == 0)
            {
                continue;
            }
            int eq = pair.IndexOf('=');
            string key = Uri.UnescapeDataString(eq >= 0 ? pair.Substring(0, eq) : pair);
            string value = eq >= 0 ? Uri.UnescapeDataString(pair.Substring(eq + 1)) : "";
            values[key] = value;
        }
        return values;
    }

    static bool ReadToken(Dictionary<string, string> query, out string token)
    {
        return query.TryGetValue("fcm", out token) && !string.IsNullOrEmpty(token);
    }

    static bool ReadInt(Dictionary<string, string> query, string key, out int value)
    {
        value = 0;
        string s;
        return query.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
    }
}
