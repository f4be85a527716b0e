// Stand-in for the shot sensor device (stubs/Player): the frame it would send for a shot at a screen
// point, from the same geometry the launcher keeps (Warning) and the screen settings (Config).
using System;
using Newtonsoft.Json.Linq;

public static class ShotSensor
{
    public const double Temperature = 25;

    /// <summary>
    /// Arrival times in µs at C1..C4 (left-top, left-bottom, right-top, right-bottom) of a shot at
    /// (px, py) in px from the top left, with the sensors margin[subtype] mm outside the glass corners.
    /// </summary>
    public static int[] ArrivalTimes(JObject warning, double px, double py, int inch, int subtype, double temp)
    {
        double w = inch * 25.4 * 9 / Math.Sqrt(337), h = inch * 25.4 * 16 / Math.Sqrt(337);
        double mx = (double)warning["margin"][subtype]["x"], my = (double)warning["margin"][subtype]["y"];
        double x = px * w / 1080, y = py * h / 1920, v = (331.3 + 0.606 * temp) / 1000; // mm, mm/µs
        double[,] s = { { -mx, -my }, { -mx, h + my }, { w + mx, -my }, { w + mx, h + my } };
        int[] t = new int[4];
        for (int i = 0; i < 4; i++)
            t[i] = 5000 + (int)Math.Round(Math.Sqrt(Math.Pow(x - s[i, 0], 2) + Math.Pow(y - s[i, 1], 2)) / v);
        return t;
    }

    /// <summary>The frame for a shot at a screen point (origin bottom left); mounted from the back (SB), the pairs come swapped.</summary>
    public static string Frame(float x, float y)
    {
        JObject config = SingletonA<Config>.Instance.m_json;
        int subtype = (string)config["subtype"] == "A" ? 1 : 0;
        int inch = AppManager.ScreenTypeConv((int)config["type"]);
        int[] t = ArrivalTimes(SingletonA<Warning>.Instance.m_json, x, 1920 - y, inch, subtype, Temperature);
        if ((bool)config["SB"])
            t = new[] { t[2], t[3], t[0], t[1] };
        return $"{{\"C1\":{t[0]},\"C2\":{t[1]},\"C3\":{t[2]},\"C4\":{t[3]},\"T\":{Temperature}}}";
    }
}
