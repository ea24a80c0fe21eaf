// Stand-in for the game's iOS plug-in Bonjour (seconds since the device booted, read from this machine).
using System;
using System.Globalization;
using System.IO;

public static class Bonjour
{
    /// <summary>Seconds since this machine booted (/proc/uptime; else the system tick count).</summary>
    public static double GetUpTIme()
    {
        try
        {
            string text = File.ReadAllText("/proc/uptime");
            string first = text.Split(' ')[0];
            double seconds;
            if (double.TryParse(first, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                return seconds;
            }
        }
        catch (Exception)
        {
        }
        return Environment.TickCount64 / 1000.0;
    }
}
