/*
 * Tests the serial frame parsers and the game01 scene's shot handling. SwitchData and SensorData
 * receive raw frame strings and must call their registered callbacks. HexToColor must read a hex
 * colour. Booted game01 runs turn shot and sensor commands into bullets, and the newest bullet's
 * local position is compared with the target point.
 */
using Newtonsoft.Json.Linq;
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
            // A bare component on a new GameObject is enough; the callback gets the text between
            // the braces.
            var switchData = new GameObject().AddComponent<SwitchData>();
            string key = null;
            switchData.OnCallbackKeyEnded(k => key = k);

            switchData.SerialPacket("{U}");
            Assert.Equal("U", key);

            key = null;
            // A lone brace is too short to be a frame, so the callback must not run.
            switchData.SerialPacket("{");
            Assert.Null(key);
        }

        [Fact]
        public void SensorErrorFrameHandsOnItsCode()
        {
            var sensorData = new GameObject().AddComponent<SensorData>();
            int code = -1;
            sensorData.OnCallbackErrChecked(ec => code = ec);

            // The E1 value must be passed on as the error code unchanged.
            sensorData.SerialPacket("{\"E1\":3}");

            Assert.Equal(3, code);
        }

        [Fact]
        public void HexToColorReadsRedGreenBlueAlpha()
        {
            // Pairs are read in order: FF is 255, 00 is 0, 1F is 31 and 80 is 128.
            Color32 c = Game01DataUtil.HexToColor("FF001F80");

            Assert.Equal((255, 0, 31, 128), (c.r, c.g, c.b, c.a));
        }

        private static Vector3 NewestBullet()
        {
            // The last child is the latest bullet. Going by the asserts, its local position is
            // measured from (540, 960), so screen point (300, 1300) gives (-240, 340).
            Transform list = Cabinet.Get("PlayerUI/ShootPanel/BulletList").transform;
            return list.GetChild(list.childCount - 1).localPosition;
        }

        [Fact]
        public void ShotFromTheBackLandsWhereItHitAfterThePairsSwap()
        {
            // The config is written before boot, and Return then leaves the first page.
            Cabinet.Boot("game01", data => System.IO.File.WriteAllText(data + "/Config/config.json",
                "{\"type\":1,\"SB\":true,\"effectvolume\":80,\"shotpointsize\":50,\"subtype\":\"A\"}"));
            Cabinet.Do("key Return");

            Cabinet.Do("shot 300 1300");

            Vector3 p = NewestBullet();
            Assert.InRange(p.x, 300 - 540 - 3, 300 - 540 + 3);
            Assert.InRange(p.y, 1300 - 960 - 3, 1300 - 960 + 3);
        }

        [Fact]
        public void PartialLineIsDroppedAndAFrameWithoutTemperatureIsSolvedAtThirtyDegrees()
        {
            Cabinet.Boot("game01");
            Cabinet.Do("key Return");
            // An unterminated frame that must be dropped without placing a bullet.
            Cabinet.Do("sensor {\"C1\":1203,\"C2");
            // Sensor y runs the other way: screen y 1200 becomes 1920 - 1200 = 720 here. The times
            // are built at 30, the temperature the solve must assume when the frame carries none.
            int[] t = ShotSensor.ArrivalTimes(SingletonA<Warning>.Instance.m_json, 800, 1920 - 1200, 32, 0, 30);

            Cabinet.Do($"sensor {{\"C1\":{t[0]},\"C2\":{t[1]},\"C3\":{t[2]},\"C4\":{t[3]}}}");

            Vector3 p = NewestBullet();
            Assert.InRange(p.x, 800 - 540 - 3, 800 - 540 + 3);
            Assert.InRange(p.y, 1200 - 960 - 3, 1200 - 960 + 3);
        }

        [Fact]
        public void DeviceFrameHidesTheConnectPanelAndKeypadFramesActAsKeys()
        {
            Cabinet.Boot("game01");
            Assert.True(Cabinet.Shown("ConnectPanel"));

            // The connect panel stays up until a DEV frame arrives.
            Cabinet.Do("sensor {\"DEV\":\"SENSOR\"}");
            Assert.False(Cabinet.Shown("ConnectPanel"));

            // After R selects the Home button, L and S must end on the shooting page with both
            // serial links marked connected.
            Cabinet.Do("arcade {R}");
            Assert.True(Cabinet.Shown("ShooterPanel/TwoBtn/Home Button/Select Image"));
            Cabinet.Do("arcade {L}");
            Cabinet.Do("arcade {S}");
            Assert.True(Cabinet.Shown("PlayerUI/ShootPanel"));
            Assert.True(Singleton<MHSerialInterface>.Instance.bIsConnectSensor);
            Assert.True(Singleton<MHSerialInterface>.Instance.bIsConnectKeypad);
        }
    }
}
