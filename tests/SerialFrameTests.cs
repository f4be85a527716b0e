using UnityEngine;
using Xunit;

// The engine stand-in keeps static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class SerialFrameTests
    {
        [Fact]
        public void ArcadeFrameBecomesItsKeyAndShortFrameIsIgnored()
        {
            var switchData = new GameObject().AddComponent<SwitchData>();
            string key = null;
            switchData.OnCallbackKeyEnded(k => key = k);

            switchData.SerialPacket("{U}");
            Assert.Equal("U", key);

            key = null;
            switchData.SerialPacket("{");
            Assert.Null(key);
        }

        [Fact]
        public void SensorErrorFrameHandsOnItsCode()
        {
            var sensorData = new GameObject().AddComponent<SensorData>();
            int code = -1;
            sensorData.OnCallbackErrChecked(ec => code = ec);

            sensorData.SerialPacket("{\"E1\":3}");

            Assert.Equal(3, code);
        }

        [Fact]
        public void HexToColorReadsRedGreenBlueAlpha()
        {
            Color32 c = Game01DataUtil.HexToColor("FF001F80");

            Assert.Equal((255, 0, 31, 128), (c.r, c.g, c.b, c.a));
        }
    }
}
