using System;
using Newtonsoft.Json.Linq;

namespace FentadorMath
{
    /// <summary>
    /// A 2D point or vector. The unit depends on the use: mm for geometry, px for screen points.
    /// </summary>
    public class Coords
    {
        public double x;
        public double y;

        public Coords()
        {
        }

        public Coords(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// Locates a shot on the 9:16 portrait screen from the arrival times of its sound at four sensors
    /// (time difference of arrival). Works in mm with the origin at the top-left corner of the glass,
    /// x to the right and y downward; the result is in px on the 1080 x 1920 screen, same orientation.
    /// Sensors: C1 left-top, C2 left-bottom, C3 right-top, C4 right-bottom.
    /// </summary>
    public class NewMath
    {
        private const double ScreenWidthPx = 1080.0;
        private const double ScreenHeightPx = 1920.0;
        private const int MaxIterations = 10;

        /// <summary>Solved shot position in px (origin top-left, y down).</summary>
        public Coords convert_point = new Coords();

        /// <summary>Calibration offset in px from warning.json "offset"; the caller subtracts it.</summary>
        public Coords convert_offset = new Coords();

        /// <summary>
        /// Per subtype, how far the sensors sit outside the glass in mm: x beyond the left/right edges,
        /// y beyond the top/bottom edges. Zero (sensors on the corners) until SetSetting is called.
        /// </summary>
        private Coords[] margins = { new Coords(), new Coords() };

        /// <summary>
        /// Reads "margin" (array indexed by subtype of {x, y} in mm) and "offset" ({x, y} in px).
        /// Missing keys keep their current values; other keys are ignored.
        /// </summary>
        public void SetSetting(JObject setting)
        {
            if (setting == null)
            {
                return;
            }
            if (setting["margin"] is JArray marginArray && marginArray.Count > 0)
            {
                margins = new Coords[marginArray.Count];
                for (int i = 0; i < marginArray.Count; i++)
                {
                    margins[i] = ReadCoords(marginArray[i]);
                }
            }
            if (setting["offset"] is JObject offset)
            {
                convert_offset = ReadCoords(offset);
            }
        }

        /// <summary>
        /// c1..c4: arrival times in µs (one shared, unknown emission time). temperature in °C.
        /// type: screen diagonal in inches. subtype: index into "margin" (1 = layout "A").
        /// Solves |P - S_i| = v (c_i - t0) for P and t0 by Gauss-Newton and sets convert_point in px.
        /// </summary>
        public void NewFiguresStart(int c1, int c2, int c3, int c4, double temperature, int type, int subtype)
        {
            if (type <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(type), "Screen diagonal must be positive.");
            }
            double diagonal = type * 25.4;                      // mm
            double width = diagonal * 9.0 / Math.Sqrt(337.0);   // mm, 9^2 + 16^2 = 337
            double height = diagonal * 16.0 / Math.Sqrt(337.0); // mm
            Coords m = margins[Math.Clamp(subtype, 0, margins.Length - 1)];
            double[] sx = { -m.x, -m.x, width + m.x, width + m.x };
            double[] sy = { -m.y, height + m.y, -m.y, height + m.y };

            // Speed of sound in m/s equals mm/ms, so divide by 1000 for mm/µs; times become path lengths in mm.
            double v = (331.3 + 0.606 * temperature) / 1000.0;
            double[] r = { v * c1, v * c2, v * c3, v * c4 };

            // Unknowns: x, y in mm and b = v * t0 in mm, started from the screen centre.
            double x = width / 2.0;
            double y = height / 2.0;
            double b = (r[0] + r[1] + r[2] + r[3]) / 4.0 - Math.Sqrt(Sq(x + m.x) + Sq(y + m.y));
            for (int iter = 0; iter < MaxIterations; iter++)
            {
                // Normal equations (J^T J) step = -J^T e for the residuals e_i = |P - S_i| - (r_i - b).
                double[,] a = new double[3, 4];
                for (int i = 0; i < 4; i++)
                {
                    double dx = x - sx[i];
                    double dy = y - sy[i];
                    double d = Math.Max(Math.Sqrt(dx * dx + dy * dy), 1e-9);
                    double[] j = { dx / d, dy / d, 1.0 };
                    double e = d - (r[i] - b);
                    for (int p = 0; p < 3; p++)
                    {
                        for (int q = 0; q < 3; q++)
                        {
                            a[p, q] += j[p] * j[q];
                        }
                        a[p, 3] -= j[p] * e;
                    }
                }
                double det = Det(a, 0, 1, 2);
                if (Math.Abs(det) < 1e-12)
                {
                    break;
                }
                double stepX = Det(a, 3, 1, 2) / det;
                double stepY = Det(a, 0, 3, 2) / det;
                x += stepX;
                y += stepY;
                b += Det(a, 0, 1, 3) / det;
                if (Math.Abs(stepX) + Math.Abs(stepY) < 1e-4)
                {
                    break;
                }
            }
            convert_point = new Coords(x * ScreenWidthPx / width, y * ScreenHeightPx / height);
        }

        private static Coords ReadCoords(JToken token)
        {
            return new Coords((double?)token["x"] ?? 0.0, (double?)token["y"] ?? 0.0);
        }

        private static double Sq(double value)
        {
            return value * value;
        }

        /// <summary>Determinant of the 3x3 matrix made of columns c0, c1, c2 of a (Cramer's rule).</summary>
        private static double Det(double[,] a, int c0, int c1, int c2)
        {
            return a[0, c0] * (a[1, c1] * a[2, c2] - a[1, c2] * a[2, c1])
                - a[0, c1] * (a[1, c0] * a[2, c2] - a[1, c2] * a[2, c0])
                + a[0, c2] * (a[1, c0] * a[2, c1] - a[1, c1] * a[2, c0]);
        }
    }
}
