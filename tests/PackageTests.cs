/*
 * Drives the launcher's command post, settings and update pages end to end. Each test builds a
 * Launcher whose prepare callback writes the ATSConfig lists and package.bin into its data folder
 * before boot. It then presses keys, touches screen points and steps frames, and checks the shown
 * items, game state, notice texts and files. Packages turns each package executable into a shell
 * script whose run leaves ran-(name), which Ran looks for in the data folder. Items and Selected
 * read the visible list from the thumbnail root, and Saved reads package.bin back through
 * LibAES256.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LauncherMainScript;

namespace Tests
{
    /// <summary>The command post's packages: package.bin and ATSConfig's lists written before boot, as on a registered machine.</summary>
    public class PackageTests
    {
        /// <summary>
        /// Combined with the data folder like the other backslash paths, this names one file there,
        /// written by Packages and read back by Saved.
        /// </summary>
        private const string Bin = @"C:\FentaDor\FentaDor\Launcher\Output\package.bin";
        /// <summary>
        /// Touch y of the list item at position i: Row(0)=1665, Row(1)=1492, Row(2)=1319.
        /// </summary>
        private static float Row(int i) => 1665 - i * 173; // command post items, from the top
        /// <summary>
        /// Touch y of settings entry i: SettingRow(8)=770 is Update Check and SettingRow(9)=660
        /// Factory Reset, as the tests label them.
        /// </summary>
        private static float SettingRow(int i) => 1650 - i * 110;

        /// <summary>
        /// SetUnixFileMode only works on Unix, where backslashes are not separators, so
        /// Path.Combine(data, Exe(n)) names a single file directly inside data. Plain strips
        /// parentheses, so Duel(MASTER) becomes DuelMASTER in every path.
        /// </summary>
        private static string Exe(string name) => $@"C:\FentaDor\FentaDor\Games\{Plain(name)}\{Plain(name)}\{Plain(name)}.exe";
        private static string Plain(string name) => name.Replace("(", "").Replace(")", "");

        /// <summary>ATSConfig's lists and a package.bin of the launcher's own format; each package a script that leaves ran-(name).</summary>
        private static Action<string> Packages(string[] basepackage, string[] checkpackage, string[] names, string book = "") => data =>
        {
            // Edits the atsconfig.json already in the data folder, so only the two lists change
            // and its other keys stay as they were.
            JObject ats = JObject.Parse(File.ReadAllText(Path.Combine(data, "Config", "atsconfig.json")));
            // Per the tests, basepackage holds the packages allowed to run and checkpackage the
            // ones kept at boot: L7's Bravo is kept but refused, and L12's Bravo, in neither list,
            // is removed.
            ats["basepackage"] = new JArray(basepackage.Select(n => new JObject { ["name"] = n }));
            ats["checkpackage"] = new JArray(checkpackage.Select(n => new JObject { ["name"] = n }));
            File.WriteAllText(Path.Combine(data, "Config", "atsconfig.json"), ats.ToString());
            var list = new JArray();
            foreach (string n in names)
            {
                // The script touches its marker in its working directory, so Ran finding it under
                // the data folder relies on the launcher starting packages there.
                File.WriteAllText(Path.Combine(data, Exe(n)), $"#!/bin/sh\ntouch ran-{Plain(n)}\n");
                // Owner read, write and execute; without the execute bit the script could not be
                // started.
                File.SetUnixFileMode(Path.Combine(data, Exe(n)), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
                // book is true only for the named package, so with unique names at most one starts
                // bookmarked; new is always false.
                list.Add(new JObject { ["name"] = n, ["package"] = Exe(n), ["ver"] = "1.0.0", ["book"] = n == book, ["new"] = false });
            }
            // The list goes under the jtbc key, the same key Saved reads back.
            MHFileManager.Write(Path.Combine(data, Bin), new JObject { ["jtbc"] = list }.ToString());
        };

        /// <summary>
        /// Re-reads the file on each call, so assertions see what the launcher last saved to disk
        /// rather than its in-memory list.
        /// </summary>
        private static JArray Saved(Launcher l) => (JArray)JObject.Parse(Singleton<LibAES256>.Instance.Read(Path.Combine(l.Data, Bin)))["jtbc"];

        /// <summary>
        /// Inactive children are skipped and the rest are ordered by their index field, so the
        /// result is the shown order whatever the children's order in the hierarchy.
        /// </summary>
        private static List<PrefabPackageItem> Items() => GameObject.Find("CommandPostUIPanel/Tab Background Image/Item View/Viewport/Thumbnail Root")
            .transform.Cast<Transform>().Select(t => t.GetComponent<PrefabPackageItem>()).Where(p => p.gameObject.activeSelf).OrderBy(p => p.index).ToList();

        /// <summary>
        /// Single throws unless exactly one visible item shows its action image, so every use also
        /// asserts a single highlight.
        /// </summary>
        private static string Selected() => Items().Single(p => p.ActionImage.activeSelf).strName;

        private static bool Ran(Launcher l, string name)
        {
            // Polls up to 50 times at 100 ms, giving the separately started script about five
            // seconds to leave its marker.
            for (int i = 0; i < 50 && !File.Exists(Path.Combine(l.Data, "ran-" + Plain(name))); i++)
                Thread.Sleep(100);
            return File.Exists(Path.Combine(l.Data, "ran-" + Plain(name)));
        }

        /// <summary>A tab's list is sorted and handed to the command post some frames later.</summary>
        private static void Tab(KeyCode key)
        {
            Launcher.Key(key);
            Launcher.Wait(0.3f);
        }

        /// <summary>A package's run takes the focus; coming back clears the run check.</summary>
        private static void Return()
        {
            Engine.Focus(false);
            Engine.Focus(true);
            // The 3.5 s wait gives the run check time to clear before the next touch or key.
            Launcher.Wait(3.5f);
        }

        /// <summary>Steps frame by frame, collecting each text the update page shows.</summary>
        private static List<string> UpdateTexts(float seconds)
        {
            var texts = new List<string>();
            // Advances in 1/30 s frames, so 8 seconds is about 240 steps.
            for (float t = 0; t < seconds; t += 1f / 30f)
            {
                Engine.Step();
                GameObject info = GameObject.Find("UpdateUIPanel/Info Text");
                // The page may be missing on some frames, and those frames are skipped. A text is
                // kept only when it differs from the last one kept, so a message shown over many
                // frames appears once.
                if (info != null && (texts.Count == 0 || texts[^1] != info.GetComponent<Text>().text))
                    texts.Add(info.GetComponent<Text>().text);
            }
            return texts;
        }

        /// <summary>
        /// Width and height are each cast to byte, so only values up to 255 survive. L8 tells its
        /// two icons apart by these widths.
        /// </summary>
        private static byte[] Png(int w, int h) => new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, (byte)w, 0, 0, 0, (byte)h, 8, 2, 0, 0, 0 };

        /// <summary>A server on the stand-in's port whose launcher check answers and whose other answers are a busy page, not JSON.</summary>
        private static HttpListener BusyServer()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:38172/");
            listener.Start();
            Task.Run(async () =>
            {
                // Loops until the listener stops, which happens when the caller disposes it at the
                // end of its using block.
                while (listener.IsListening)
                {
                    HttpListenerContext ctx = await listener.GetContextAsync();
                    // Only the launcher-check request gets JSON, with version 0.0.0 and an empty
                    // uri. Every other path gets HTML.
                    bool launcher = ctx.Request.Url.AbsolutePath.EndsWith("SMT.LauncherCheck.php");
                    byte[] body = Encoding.UTF8.GetBytes(launcher ? "{\"ver\":\"0.0.0\",\"uri\":\"\"}" : "<html>busy</html>");
                    ctx.Response.OutputStream.Write(body);
                    ctx.Response.Close();
                }
            });
            return listener;
        }

        /// <summary>
        /// Alphabetical. L5 writes them to package.bin in reverse, so the ordered list on screen
        /// comes from the launcher's own sort.
        /// </summary>
        private static readonly string[] Twelve = { "Alpha", "Bravo", "Charlie", "Delta", "Echo", "Foxtrot", "Golf", "Hotel", "India", "Juliet", "Kilo", "Lima" };

        [Fact]
        public void L5_CommandPostListsSortsMovesScrollsChangesTabAndTouchSelects()
        {
            // Kilo is the only bookmarked package and the base list is empty, so nothing may run
            // here.
            using var l = new Launcher(registered: true, prepare: Packages(new string[0], Twelve, Twelve.Reverse().ToArray(), book: "Kilo"));
            l.ToCommandPost();
            Assert.Equal(Twelve, Items().Select(p => p.strName));
            Assert.Equal("Alpha", Selected());

            // Nine presses move from Alpha at index 0 to Juliet at index 9, by which point the
            // list has scrolled by 165.
            for (int i = 0; i < 9; i++)
                Launcher.Key(KeyCode.DownArrow);
            Transform root = GameObject.Find("CommandPostUIPanel/Tab Background Image/Item View/Viewport/Thumbnail Root").transform;
            Assert.Equal("Juliet", Selected());
            Assert.Equal(165, root.localPosition.y);
            Launcher.Key(KeyCode.UpArrow);
            Assert.Equal("India", Selected());
            for (int i = 0; i < 4; i++)
                Launcher.Key(KeyCode.DownArrow); // past Lima to Setting
            // One more press wraps from Setting back to the first item, and the list scrolls back
            // to 0.
            Launcher.Key(KeyCode.DownArrow);
            Assert.Equal(("Alpha", 0f), (Selected(), root.localPosition.y));
            // Up from the first item wraps the other way, onto Setting.
            Launcher.Key(KeyCode.UpArrow);
            Launcher.Key(KeyCode.UpArrow); // from Setting to the last
            // Lima at index 11 sits at 495, three times Juliet's 165.
            Assert.Equal(("Lima", 495f), (Selected(), root.localPosition.y));

            Tab(KeyCode.RightArrow); // Favorites
            Assert.True(Launcher.Shown("CommandPostUIPanel/Tab Background Image/Favorites Tab Image/On"));
            // Favorites puts bookmarked Kilo first, with Alpha after it, and resets the scroll to
            // 0.
            Assert.Equal(new[] { "Kilo", "Alpha" }, Items().Take(2).Select(p => p.strName));
            Assert.Equal(0, root.localPosition.y);
            // Right from Favorites reaches A-Z; two Lefts pass back through Favorites to Recent.
            Tab(KeyCode.RightArrow); // A-Z
            Tab(KeyCode.LeftArrow);
            Tab(KeyCode.LeftArrow); // Recent
            Assert.True(Launcher.Shown("CommandPostUIPanel/Tab Background Image/Recent Tab Image/On"));
            Assert.Equal(Twelve, Items().Select(p => p.strName));

            // Row(2)=1319 is the third item, Charlie, and the touch both selects it and tries to
            // run it.
            Launcher.Touch(540, Row(2));
            Assert.Equal(2, Singleton<LauncherUICommandPost>.Instance.nSelectItemIndex); // Charlie, and runs it: not a base package
            Assert.Contains("NOT REGISTERED", Launcher.Text("NoticePanel/Notice Text"));
        }

        [Fact]
        public void L5_EmptyListTakesNoRunOrBookmark()
        {
            // All three lists are empty, so every key below acts on a command post with no items.
            using var l = new Launcher(registered: true, prepare: Packages(new string[0], new string[0], new string[0]));
            l.ToCommandPost();
            Launcher.Key(KeyCode.Return);
            Launcher.Key(KeyCode.UpArrow);
            Launcher.Key(KeyCode.UpArrow); // from Setting into the list
            Launcher.Key(KeyCode.Return);
            Launcher.Key(KeyCode.LeftControl);

            // TakeEvents drains the cabinet's recorded events; none may start with exception, and
            // the state must still be the command post.
            Assert.DoesNotContain(Cabinet.TakeEvents(), e => e.StartsWith("exception"));
            Assert.Equal(GAME_STATE.COMMANDPOST, eGAME_STATE);
        }

        [Fact]
        public void L6_BookmarkTogglesAndStaysAfterRestart()
        {
            string[] names = { "Alpha", "Bravo", "Charlie" };
            using var l = new Launcher(registered: true, prepare: Packages(names, names, names));
            l.ToCommandPost();
            // Down selects Bravo at index 1, and the bookmark toggle below must reach package.bin
            // at once.
            Launcher.Key(KeyCode.DownArrow);
            Launcher.Key(KeyCode.LeftControl); // M
            Assert.True(Items()[1].bookmark);
            Assert.True((bool)Saved(l).Single(p => (string)p["name"] == "Bravo")["book"]);

            // Boots the launcher scene again over the same data folder, so the bookmark can only
            // come back from package.bin.
            Scenes.Boot("launcher", l.Data);
            l.ToCommandPost();
            Tab(KeyCode.RightArrow); // Favorites
            Assert.Equal("Bravo", Items()[0].strName);
            Assert.True(Items()[0].bookmark);
            // Pressing the key again on Bravo, now first under Favorites, clears the flag in the
            // saved file.
            Launcher.Key(KeyCode.LeftControl);
            Assert.False((bool)Saved(l).Single(p => (string)p["name"] == "Bravo")["book"]);
        }

        [Fact]
        public void L7_AllowedPackageRunsAndFreesSerial_OtherShowsRefusal()
        {
            // Alpha is a base package and Bravo only a kept one, so only Alpha may run.
            using var l = new Launcher(registered: true, prepare: Packages(new[] { "Alpha" }, new[] { "Alpha", "Bravo" }, new[] { "Alpha", "Bravo" }));
            l.ToCommandPost();
            // The {ARCADE} frame marks the keypad connected, so the run below can be seen
            // releasing it.
            SwitchData.GetData.OnNext("{ARCADE}");
            Launcher.Wait(0.2f);
            Assert.True(Singleton<MHSerialInterface>.Instance.bIsConnectKeypad);

            Launcher.Key(KeyCode.Return); // S on Alpha
            Assert.True(Ran(l, "Alpha"));
            // The run must release the keypad serial, hence the false flag once Alpha's marker
            // exists.
            Assert.False(Singleton<MHSerialInterface>.Instance.bIsConnectKeypad);
            Assert.True(Launcher.Shown("Package Run Check Image"));
            Return();

            // Row(1)=1492 is the second item.
            Launcher.Touch(540, Row(1)); // Bravo: kept, but not a base package
            Assert.Equal(GAME_STATE.NOTICE, eGAME_STATE);
            Assert.Equal("CONTENT CANNOT BE RUN.\n(THIS CONTENT IS NOT REGISTERED.)", Launcher.Text("NoticePanel/Notice Text"));
            // A refused run leaves no marker.
            Assert.False(File.Exists(Path.Combine(l.Data, "ran-Bravo")));
            Launcher.Key(KeyCode.Return); // OK
            Assert.Equal(GAME_STATE.COMMANDPOST, eGAME_STATE);
            Assert.True(Launcher.Shown("CommandPostUIPanel"));
        }

        [Fact]
        public void L8_MasterSlavePairShowsOnceAndRunsMasterOrSlave()
        {
            // The icons live in a separate content folder handed to the Launcher and deleted at
            // the end.
            string content = Directory.CreateTempSubdirectory("launcher-content").FullName;
            Directory.CreateDirectory(Path.Combine(content, "icons"));
            // The title icon is 30 wide and the network icon 40, so the widths asserted below show
            // which file each image loaded.
            File.WriteAllBytes(Path.Combine(content, "icons", "Duel_Title.png"), Png(30, 20));
            File.WriteAllBytes(Path.Combine(content, "icons", "Duel_Network.png"), Png(40, 20));
            string[] names = { "Alpha", "Duel(MASTER)", "Duel(SLAVE)" };
            using var l = new Launcher(registered: true, prepare: Packages(names, names, names), content: content);
            l.ToCommandPost();
            // MASTER and SLAVE collapse into one entry, named after the master.
            Assert.Equal(new[] { "Alpha", "Duel(MASTER)" }, Items().Select(p => p.strName));
            Assert.Equal(40, Items()[1].transform.Find("Thumbnail Image").GetComponent<Image>().sprite.texture.width);

            Launcher.Key(KeyCode.DownArrow);
            // Return on the pair opens the master/slave choice page instead of running anything.
            Launcher.Key(KeyCode.Return);
            Assert.Equal(GAME_STATE.MASTERCOMMAND, eGAME_STATE);
            Assert.False(Launcher.Shown("CommandPostUIPanel"));
            Assert.Equal(30, GameObject.Find("MasterCommandPanel/Title Image").GetComponent<Image>().sprite.texture.width);

            // The touches at x 300 and x 780 run the master and slave scripts in turn, each
            // followed by Return to clear the run check.
            Launcher.Touch(300, 900); // Master
            Assert.True(Ran(l, "Duel(MASTER)"));
            Return();
            Launcher.Touch(780, 900); // Slave
            Assert.True(Ran(l, "Duel(SLAVE)"));
            Return();
            Launcher.Touch(540, 400); // Back
            Launcher.Wait(1f);
            Assert.Equal(GAME_STATE.COMMANDPOST, eGAME_STATE);
            Assert.True(Launcher.Shown("CommandPostUIPanel"));
            Assert.False(Launcher.Shown("MasterCommandPanel"));
            Directory.Delete(content, true);
        }

        [Fact]
        public void L11_UpdateListsNewerBasePackage_YesInstalls_NoReturns_OfflineNetworkError()
        {
            string content = Directory.CreateTempSubdirectory("launcher-content").FullName;
            Directory.CreateDirectory(Path.Combine(content, "files"));
            // The catalogue lists Alpha at 1.0.1, newer than the 1.0.0 in package.bin, under the
            // full name the notices show.
            File.WriteAllText(Path.Combine(content, "catalogue.json"), "{\"base\":[{\"name\":\"Alpha\",\"fullname\":\"Alpha Range\",\"ver\":\"1.0.1\"}]}");
            // The update zip holds one Alpha.txt containing its version, so the install is checked
            // by reading that file back.
            using (ZipArchive zip = ZipFile.Open(Path.Combine(content, "files", "Alpha_1.0.1.zip"), ZipArchiveMode.Create))
                using (var w = new StreamWriter(zip.CreateEntry("Alpha.txt").Open()))
                    w.Write("1.0.1");
            string[] names = { "Alpha" };
            using var l = new Launcher(registered: true, prepare: Packages(names, names, names), content: content);
            l.ToCommandPost();
            // Up from the first item goes to Setting, and Return opens the settings page.
            Launcher.Key(KeyCode.UpArrow);
            Launcher.Key(KeyCode.Return); // settings

            Launcher.Touch(540, SettingRow(8)); // Update Check
            Launcher.Wait(1f);
            // The notice must end with the full name and the new version of the base package.
            Assert.EndsWith("Alpha Range VER_1.0.1", Launcher.Text("NoticePanel/Notice Text").Trim());
            Launcher.Touch(780, 700); // No
            Assert.Equal(GAME_STATE.SETTING, eGAME_STATE);
            Assert.True(Launcher.Shown("Setting Panel"));

            Launcher.Touch(540, SettingRow(8));
            Launcher.Wait(1f);
            Input.Click(300, 700); // Yes
            // Each stage of download and install must appear, in this order, within 8 seconds of
            // frames.
            Assert.Equal(new[] { "DOWNLOAD Alpha Range UPDATE PACKAGE", "Alpha Range DOWNLOAD COMPLETE", "Alpha Range INSTALLING",
                "Alpha Range INSTALL COMPLETE.", "DOWNLOAD AND UPDATE\nIS COMPLETE." }, UpdateTexts(8f));
            Assert.Equal("DOWNLOAD AND UPDATE\nIS COMPLETE.", Launcher.Text("NoticePanel/Notice Text"));
            // The zip's Alpha.txt must land in Alpha's game folder, which under the data folder is
            // one backslash-named directory.
            Assert.Equal("1.0.1", File.ReadAllText(Path.Combine(l.Data, @"C:\Fentador\Fentador\Games\Alpha\Alpha", "Alpha.txt")));
            Launcher.Key(KeyCode.Return); // OK

            // With the content server stopped, the check cannot connect at all.
            l.StopServer();
            Launcher.Touch(540, SettingRow(8));
            Launcher.Wait(1f);
            Assert.Equal("NETWORK ERROR.\nPLEASE CHECK THE NETWORK CONNECTION.", Launcher.Text("NoticePanel/Notice Text"));

            Launcher.Key(KeyCode.Return); // OK
            // The busy server answers, but with HTML, and the check must still end in the
            // network-error notice.
            using (HttpListener busy = BusyServer())
            {
                Launcher.Touch(540, SettingRow(8));
                Launcher.Wait(1f);
            }
            Assert.True(Launcher.Shown("NoticePanel"));
            Assert.Equal("NETWORK ERROR.\nPLEASE CHECK THE NETWORK CONNECTION.", Launcher.Text("NoticePanel/Notice Text"));
            Directory.Delete(content, true);
        }

        [Fact]
        public void L12_PackageNoLongerInTheListsIsRemovedAtBoot()
        {
            // Bravo's icon is planted beside its package; both packages are in package.bin, but
            // Bravo is in neither ATSConfig list.
            string icon = @"C:\FentaDor\FentaDor\Launcher\Icon\Bravo.png";
            using var l = new Launcher(registered: true, prepare: d =>
            {
                Packages(new[] { "Alpha" }, new[] { "Alpha" }, new[] { "Alpha", "Bravo" })(d);
                File.WriteAllBytes(Path.Combine(d, icon), Png(2, 2));
            });
            l.ToCommandPost();
            // At boot Bravo must be dropped from package.bin, its icon deleted, and its entry left
            // out of the list.
            Assert.Equal(new[] { "Alpha" }, Saved(l).Select(p => (string)p["name"]));
            Assert.False(File.Exists(Path.Combine(l.Data, icon)));
            Assert.Equal(new[] { "Alpha" }, Items().Select(p => p.strName));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void L13_FactoryResetShowsItsTextsAndResetsTheListsToTheBasePackages(bool oldVersions)
        {
            using var l = new Launcher(registered: true, prepare: d =>
            {
                Packages(new[] { "Alpha" }, new[] { "Alpha", "Bravo" }, new[] { "Alpha", "Bravo" })(d);
                // Forward slashes make this a real nested folder, created whether or not backups
                // exist.
                Directory.CreateDirectory(Path.Combine(d, "C:/Fentador/Fentador/Launcher/Icon"));
                if (!oldVersions)
                    return;
                // What RemoveAllPackage copies back: the old icons (a nested folder) and games (one folder of that name).
                Directory.CreateDirectory(Path.Combine(d, "C:/Fentador/Fentador/OldVersion/Icon"));
                File.WriteAllBytes(Path.Combine(d, "C:/Fentador/Fentador/OldVersion/Icon/Alpha.png"), Png(2, 2));
                // Backslashes make OldVersion\Games a single folder name, with an Alpha folder
                // inside it.
                Directory.CreateDirectory(Path.Combine(d, @"C:\Fentador\Fentador\OldVersion\Games", "Alpha"));
            });
            l.ToCommandPost();
            Launcher.Key(KeyCode.UpArrow);
            Launcher.Key(KeyCode.Return); // settings

            Input.Click(540, SettingRow(9)); // Factory Reset
            Assert.Equal(new[] { "FACTORY RESET PROGRESSING.", "INSTALL BASIC CONTENT.\nDO NOT TURN OFF THE POWER.", "FACTORY RESET COMPLETE." }, UpdateTexts(5f));
            Assert.Equal("FACTORY RESET COMPLETE.", Launcher.Text("NoticePanel/Notice Text"));
            // checkpackage shrinks to the base list, which is just Alpha.
            Assert.Equal(new[] { "Alpha" }, l.File("atsconfig")["checkpackage"].Select(p => (string)p["name"]));
            // Alpha's icon and game folder exist after reset only when there were backups to copy
            // back.
            Assert.Equal(oldVersions, File.Exists(Path.Combine(l.Data, "C:/Fentador/Fentador/Launcher/Icon/Alpha.png")));
            Assert.Equal(oldVersions, Directory.Exists(Path.Combine(l.Data, @"C:\Fentador\Fentador\Games", "Alpha")));
        }
    }
}
