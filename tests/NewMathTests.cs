/*
 * Round-trips known screen points through the shot solver. ShotSensor.ArrivalTimes turns each
 * point into four sensor times from the warning.json settings. NewMath, loaded with the same
 * settings, must solve those times back to within three pixels.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class NewMathTests
    {
        [Fact]
        public void SolvesKnownPointsWithinThreePixels()
        {
            JObject json = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Config/warning.json")));
            FentadorMath.NewMath math = new FentadorMath.NewMath();
            math.SetSetting(json);

            // Rows are x, y, inch and subtype. The first five are the four corners 60 px in from
            // each edge and the centre (540, 960); the last uses another inch and subtype.
            double[,] cases = // px, py, inch, subtype
            {
                { 60, 60, 32, 0 }, { 1020, 60, 32, 0 }, { 60, 1860, 32, 0 }, { 1020, 1860, 32, 0 },
                { 540, 960, 32, 0 }, { 300, 1500, 50, 1 },
            };
            for (int k = 0; k < cases.GetLength(0); k++)
            {
                int[] t = ShotSensor.ArrivalTimes(json, cases[k, 0], cases[k, 1], (int)cases[k, 2], (int)cases[k, 3], 25.5);
                math.NewFiguresStart(t[0], t[1], t[2], t[3], 25.5, (int)cases[k, 2], (int)cases[k, 3]);
                Assert.InRange(math.convert_point.x, cases[k, 0] - 3, cases[k, 0] + 3);
                Assert.InRange(math.convert_point.y, cases[k, 1] - 3, cases[k, 1] + 3);
            }
        }
    }
}
