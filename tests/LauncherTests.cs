using System;
using System.IO;
using System.Net;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LauncherMainScript;

namespace Tests
{
    /// <summary>A launcher start as Scenes.Boot joins it, with the server stand-in on 127.0.0.1:38172.</summary>
    public sealed class Launcher : IDisposable
    {
        /// <summary>
        /// Each instance gets a new folder, so no test reads another test's saved files.
        /// </summary>
        public readonly string Data = Path.Combine(Path.GetTempPath(), "launcher-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Stays null when offline, which is why Dispose closes it with ?.
        /// </summary>
        private readonly HttpListener server;

        /// <summary>registered: a registered machine's atsconfig.json (checkFile true) is written first; prepare then
        /// writes more into the data folder; content is the server stand-in's catalogue folder.</summary>
        public Launcher(bool registered, bool checkPass = false, bool online = true, int type = 0, Action<string> prepare = null, string content = null)
        {
            Directory.CreateDirectory(Path.Combine(Data, "Config"));
            // Only a registered machine gets atsconfig.json written here, with checkFile true.
            if (registered)
                System.IO.File.WriteAllText(Path.Combine(Data, "Config", "atsconfig.json"), new JObject { ["checkFile"] = true, ["checkPass"] = checkPass,
                    ["checkPcbSerial"] = "PCB-TEST-01", ["basepackage"] = new JArray(), ["checkpackage"] = new JArray() }.ToString());
            // config.json is always written, so type and effectvolume start from known values
            // (volume 80, raised to 90 in L9).
            System.IO.File.WriteAllText(Path.Combine(Data, "Config", "config.json"), new JObject { ["type"] = type, ["SB"] = false, ["effectvolume"] = 80,
                ["shotpointsize"] = 50, ["subtype"] = "B" }.ToString());
            Environment.SetEnvironmentVariable("UNITY_HOSTS", online ? "launcher-server.example=127.0.0.1,netcheck.example=127.0.0.1" : "");
            // prepare runs after the defaults are written and before the server and the boot, so
            // it can overwrite any of them.
            prepare?.Invoke(Data);
            if (online)
                server = LauncherServer.Start(38172, content);
            Scenes.Boot("launcher", Data);
        }

        /// <summary>
        /// Reads the file from disk on each call, so it shows what the launcher last saved, not
        /// what it holds in memory.
        /// </summary>
        public JObject File(string name) => JObject.Parse(System.IO.File.ReadAllText(Path.Combine(Data, "Config", name + ".json")));

        public static bool Shown(string path) => GameObject.Find(path) != null;

        public static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;

        public static void Wait(float seconds) => Engine.Run(seconds);

        public static void Touch(float x, float y) => Cabinet.Do($"touch {x} {y}");

        /// <summary>
        /// Joins keys as, for example, "LeftShift+LeftAlt+LeftControl", which the key command
        /// presses in the same frame.
        /// </summary>
        public static void Key(params KeyCode[] keys) => Cabinet.Do("key " + string.Join("+", keys));

        /// <summary>Boot, warning pages, Agree: the command post.</summary>
        public void ToCommandPost()
        {
            // Seven seconds pass the boot page, which L1 shows ends between 2 and 6.2 s, and land
            // on a warning page, where Return agrees.
            Wait(7f);
            Key(KeyCode.Return);
            Assert.Equal(GAME_STATE.COMMANDPOST, eGAME_STATE);
        }

        public void StopServer() => server.Stop();

        public void Dispose()
        {
            server?.Close();
            Directory.Delete(Data, true);
        }
    }

    public class LauncherTests
    {
        // Setting list rows, 110 apart from y 1650; value arrows at x 650 / 950.
        private static float Row(int i) => 1650 - i * 110;

        [Fact]
        public void L2_FreshStartAsksRegistrationWithPcbSerialAndIsRefused()
        {
            using var l = new Launcher(registered: false);
            Launcher.Wait(3.5f); // touches count from 3 s on

            // The serial comes from the atsconfig.json that the launcher wrote itself, since the
            // fixture wrote none for an unregistered machine.
            string serial = (string)l.File("atsconfig")["checkPcbSerial"];
            Assert.Equal(GAME_STATE.PRODUCT, eGAME_STATE);
            Assert.False(string.IsNullOrEmpty(serial));
            Assert.Equal("PCB SERIAL : " + serial, Launcher.Text("ProductPanel/Serial Text"));
            Assert.Equal("THIS PRODUCT IS NOT REGISTERED.", Launcher.Text("ProductPanel/Message Text"));

            Launcher.Touch(300, 500); // Setting
            Assert.True(Launcher.Shown("Setting Panel"));
            // Row(6), at y 990, is product registration. Quit at (780, 500) must also leave
            // checkFile false on disk.
            Launcher.Touch(540, Row(6)); // product registration
            Assert.True(Launcher.Shown("ProductPanel"));
            Launcher.Touch(780, 500); // Quit
            Assert.True(Engine.HasQuit);
            Assert.False((bool)l.File("atsconfig")["checkFile"]);
        }

        [Fact]
        public void L3_LoginCheckRepeatsAndItsRefusalClearsCheckPass()
        {
            using var l = new Launcher(registered: true, checkPass: true);
            // With checkPass true on disk, the login check within 3 s is refused and clears it.
            Launcher.Wait(3f);
            Assert.False((bool)l.File("atsconfig")["checkPass"]);

            // Setting checkPass in memory and saving it shows that the check runs again: within 61
            // s it is refused once more, both on disk and in memory.
            SingletonA<ATSConfig>.Instance.m_json["checkPass"] = true;
            SingletonA<ATSConfig>.Instance.Save();
            Launcher.Wait(61f);
            Assert.False((bool)l.File("atsconfig")["checkPass"]);
            Assert.False(SingletonA<ATSConfig>.Instance.GetValueBool("checkPass"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void L1_BootShowsVersionTitleLineAndNetwork(bool online)
        {
            using var l = new Launcher(registered: true, online: online, type: 2);
            // At 2 s the boot page is partway through: the line image is between 10 and 90 percent
            // filled, and type 2 picks the Opening_Title_20 sprite.
            Launcher.Wait(2f);

            Assert.Equal(GAME_STATE.BOOT, eGAME_STATE);
            Assert.Equal("VER : " + Application.version, Launcher.Text("BootPanel/Ver Text"));
            Assert.Equal("Opening_Title_20", GameObject.Find("BootPanel/Inch Image").GetComponent<Image>().sprite.name);
            float fill = GameObject.Find("BootPanel/Line Image").GetComponent<Image>().fillAmount;
            Assert.InRange(fill, 0.1f, 0.9f);
            Assert.Equal(online, Singleton<LauncherUIBootPage>.Instance.bIsInternet);

            // Another 4.2 s, 6.2 s in all, ends the boot page and shows the first warning page.
            Launcher.Wait(4.2f);
            Assert.False(Launcher.Shown("BootPanel"));
            Assert.True(Launcher.Shown("WarningPanel/WarningPages/Warning_0"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void L4_WarningPagesTurnEveryTwoSecondsAndAgreeOpensCommandPost(bool touch)
        {
            using var l = new Launcher(registered: true);
            // Warning_0 is shown at 6.5 s and replaced by Warning_1 at 8.5 s.
            Launcher.Wait(6.5f);
            Assert.True(Launcher.Shown("WarningPanel/WarningPages/Warning_0"));
            Launcher.Wait(2f);
            Assert.False(Launcher.Shown("WarningPanel/WarningPages/Warning_0"));
            Assert.True(Launcher.Shown("WarningPanel/WarningPages/Warning_1"));

            // A touch at (540, 300) and Return both agree to the warnings.
            if (touch)
                Launcher.Touch(540, 300);
            else
                Launcher.Key(KeyCode.Return);
            Assert.False(Launcher.Shown("WarningPanel"));
            Assert.True(Launcher.Shown("CommandPostUIPanel"));
        }

        [Fact]
        public void L9_SettingsChangeAndSaveConfigAndOpenProductRegistration()
        {
            using var l = new Launcher(registered: true);
            l.ToCommandPost();
            // UpArrow then Return on the command post opens the settings.
            Launcher.Key(KeyCode.UpArrow);
            Launcher.Key(KeyCode.Return);
            Assert.Equal(GAME_STATE.SETTING, eGAME_STATE);

            Launcher.Key(KeyCode.RightArrow); // type 0 -> 1
            // Row(2) is y 1430; the right arrow at x 950 raises the volume by 10.
            Launcher.Touch(950, Row(2)); // volume 80 -> 90
            Assert.Equal("TYPE : 50 INCH", Launcher.Text("Setting List/Type Item/Value Text"));
            // warning.json is edited on disk before Save, and Save must load its offset into
            // NewMath.
            JObject warning = l.File("warning");
            warning["offset"]["x"] = 7;
            System.IO.File.WriteAllText(Path.Combine(l.Data, "Config", "warning.json"), warning.ToString());
            Launcher.Touch(540, Row(10)); // Save
            Assert.Equal(1, (int)l.File("config")["type"]);
            Assert.Equal(90, (int)l.File("config")["effectvolume"]);
            Assert.Equal(7.0, Singleton<NewMath>.Instance.newMath.convert_offset.x);

            // Rows 6 and 7, at y 990 and 880, both open the product page, and (300, 500) returns
            // to the settings each time.
            foreach (int entry in new[] { 6, 7 })
            {
                Launcher.Touch(540, Row(entry));
                Assert.Equal(GAME_STATE.PRODUCT, eGAME_STATE);
                Assert.Contains("NOT REGISTERED", Launcher.Text("ProductPanel/Message Text"));
                Launcher.Touch(300, 500);
                Assert.Equal(GAME_STATE.SETTING, eGAME_STATE);
                Assert.True(Launcher.Shown("Setting Panel"));
            }

            // Row(11) is y 440; (100, 1820) is the settings image on the command post.
            Launcher.Touch(540, Row(11)); // Back
            Assert.Equal(GAME_STATE.COMMANDPOST, eGAME_STATE);
            Assert.True(Launcher.Shown("CommandPostUIPanel"));
            Launcher.Touch(100, 1820); // Setting image
            Assert.True(Launcher.Shown("Setting Panel"));
        }

        [Fact]
        public void L15_FocusReconnectsSerialAndRechecksPackages_ComboQuits()
        {
            using var l = new Launcher(registered: true);
            l.ToCommandPost();
            // Clearing the private _comList of every ComPort through reflection gives the focus
            // regain something to reconnect, and each one must be non-null afterwards.
            FieldInfo comList = typeof(ComPort).GetField("_comList", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var port in UnityEngine.Object.FindObjectsOfType(typeof(ComPort)))
                comList.SetValue(port, null);
            Singleton<LauncherUICommandPost>.Instance.PackageCheck(true, "CHECKING");
            Launcher.Wait(0.2f);
            Assert.True(Launcher.Shown("Package Run Check Image"));

            Engine.Focus(false);
            Engine.Focus(true);
            foreach (var port in UnityEngine.Object.FindObjectsOfType(typeof(ComPort)))
                Assert.NotNull(comList.GetValue(port));
            // Within 3.5 s of regaining focus, the package check must finish and hide its image.
            Launcher.Wait(3.5f);
            Assert.False(Launcher.Shown("Package Run Check Image"));

            // Shift, Alt and Control pressed in one frame quit the launcher.
            Launcher.Key(KeyCode.LeftShift, KeyCode.LeftAlt, KeyCode.LeftControl);
            Assert.True(Engine.HasQuit);
        }

        [Fact]
        public void Notice_OkReturnsToThePageAndStateItCameFrom()
        {
            using var l = new Launcher(registered: true);
            l.ToCommandPost();
            Launcher.Touch(100, 1820);
            // Row(8), at y 770, is the update check; with no updates, the notice replaces the
            // settings page.
            Launcher.Touch(540, Row(8)); // update check: no updates
            Assert.Equal(GAME_STATE.NOTICE, eGAME_STATE);
            Assert.False(Launcher.Shown("Setting Panel"));
            Assert.Equal("THERE IS NO LIST OF UPDATES.", Launcher.Text("NoticePanel/Notice Text").Trim());

            // Return on the notice goes back to SETTING, the state the notice came from.
            Launcher.Key(KeyCode.Return);
            Assert.Equal(GAME_STATE.SETTING, eGAME_STATE);
            Assert.True(Launcher.Shown("Setting Panel"));
            Assert.False(Launcher.Shown("NoticePanel"));
        }

        [Fact]
        public void Notice_ASecondNoticeKeepsTheStateToReturnTo()
        {
            using var l = new Launcher(registered: true);
            l.ToCommandPost();
            // A first notice opens, SetLastState gets whatever state is current after it, and then
            // a second notice follows. OK at (540, 700) must still lead back to COMMANDPOST.
            Singleton<LauncherUICommandPost>.Instance.SetRunErrorNotice();
            Singleton<LauncherUINoticePage>.Instance.SetLastState(eGAME_STATE);
            Singleton<LauncherUINoticePage>.Instance.NetworkError();
            Launcher.Wait(0.2f);
            Assert.False(Launcher.Shown("CommandPostUIPanel"));

            Launcher.Touch(540, 700); // OK
            Assert.Equal(GAME_STATE.COMMANDPOST, eGAME_STATE);
            Assert.True(Launcher.Shown("CommandPostUIPanel"));
        }

        [Fact]
        public void MasterCommandBackStaysOnTheCommandPost()
        {
            using var l = new Launcher(registered: true);
            l.ToCommandPost();
            // StartShow and MasterSlaveShow(true) together put the launcher in MASTERCOMMAND.
            Singleton<LauncherUIMasterCommand>.Instance.StartShow();
            Singleton<LauncherUICommandPost>.Instance.MasterSlaveShow(true);
            Launcher.Wait(0.2f);
            Assert.Equal(GAME_STATE.MASTERCOMMAND, eGAME_STATE);

            // Back at (540, 400) must take effect within 0.5 s.
            Launcher.Touch(540, 400); // Back
            Launcher.Wait(0.5f);
            Assert.Equal(GAME_STATE.COMMANDPOST, eGAME_STATE);
            Assert.False(Launcher.Shown("MasterCommandPanel"));
            Assert.True(Launcher.Shown("CommandPostUIPanel"));
        }
    }
}
