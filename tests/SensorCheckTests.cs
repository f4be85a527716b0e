/*
 * Checks how the launcher handles serial input through the cabinet command hook. It covers sensor
 * key replies written to warning.json during boot, shots and keypad frames acting as button
 * presses and keys, and the sensor-check page's lamps, result text and connection labels. Each
 * test boots a registered Launcher and drives it with Cabinet.Do commands and waits.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LauncherMainScript;

namespace Tests
{
    public class SensorCheckTests
    {
        [Fact]
        public void SensorKeyReplyReachesWarningOnlyWhileTheBootPageShows()
        {
            using var l = new Launcher(registered: true);
            // After 1.5 s the boot page is up, so a key reply sent now must be stored.
            Launcher.Wait(1.5f);
            Assert.True(Launcher.Shown("BootPanel"));

            Cabinet.Do("sensor {\"KEY\":\"K32A\"}");
            Assert.Equal("K32A", (string)l.File("warning")["key"]);

            // Six more seconds take the launcher past the boot page, so a new key must leave the
            // stored one unchanged.
            Launcher.Wait(6f);
            Cabinet.Do("sensor {\"KEY\":\"K50B\"}");
            Assert.Equal("K32A", (string)l.File("warning")["key"]);
        }

        [Fact]
        public void ShotOnAButtonPressesItAndKeypadFramesActAsKeys()
        {
            using var l = new Launcher(registered: true);
            // Seven seconds is past boot; the shot at (540, 300) must press the button that opens
            // the command post.
            Launcher.Wait(7f);

            Cabinet.Do("shot 540 300");
            Assert.Equal(GAME_STATE.COMMANDPOST, eGAME_STATE);

            Cabinet.Do("arcade {U}");
            Cabinet.Do("arcade {S}");
            Assert.Equal(GAME_STATE.SETTING, eGAME_STATE);
        }

        [Fact]
        public void SensorCheckLightsSensorsAndButtonsAndFollowsTheConnections()
        {
            using var l = new Launcher(registered: true);
            l.ToCommandPost();
            // These two touches must reach the sensor-check page from the command post.
            Launcher.Touch(100, 1820);
            Launcher.Touch(540, 1100);
            Assert.Equal(GAME_STATE.SENSORCHECK, eGAME_STATE);
            Assert.Equal("Sensor : Disconnect", Launcher.Text("SensorCheck Panel/Sensor/Disconnect Text"));

            // One E1 frame must both fill the result text, listing sensors from 4 down to 1, and
            // mark the sensor connected.
            Cabinet.Do("sensor {\"E1\":13}");
            Assert.Equal("SENSOR CHECK RESULT\n\n<color=green>SENSOR 4 OK</color>\n<color=green>SENSOR 3 OK</color>\n" +
                "<color=red>SENSOR 2 ERROR</color>\n<color=green>SENSOR 1 OK</color>\n",
                Launcher.Text("SensorCheck Panel/Sensor Overlay Image/Sensor Result Text").Replace("\r", ""));
            Assert.Equal(new Color32(255, 0, 31, 255), (Color32)GameObject.Find("SensorCheck Panel/Sensor/sensor 3").GetComponent<Image>().color);
            Assert.Equal("Sensor : Connect", Launcher.Text("SensorCheck Panel/Sensor/Disconnect Text"));

            // One keypad frame must light arcade 3 and mark the keypad connected.
            Cabinet.Do("arcade {L}");
            Assert.Equal(new Color32(121, 193, 47, 255), (Color32)GameObject.Find("SensorCheck Panel/Arcade/arcade 3").GetComponent<Image>().color);
            Assert.Equal("Arcade : Connect", Launcher.Text("SensorCheck Panel/Arcade/Disconnect Text"));

            Launcher.Touch(540, 300);
            Assert.Equal(GAME_STATE.SETTING, eGAME_STATE);
            Assert.True(Launcher.Shown("Setting Panel"));
        }
    }
}
