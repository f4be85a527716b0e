/*
 * Checks game01 page by page: the ready page's version, selection wrap and idle quit; shot
 * marking; the menu's Clear and Back; timed hiding of bullets; the quit paths; and the MHTime
 * count. Touches are points on the 1080 by 1920 stub screen, with the menu buttons along y 136.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class Game01Tests
    {
        /// <summary>
        /// Each prefix ends in a slash so that a button name and its child can follow.
        /// </summary>
        private const string Two = "ShooterPanel/TwoBtn/", Three = "ShooterPanel/ThreeBtn/";
        private const string Bullets = "PlayerUI/ShootPanel/BulletList";

        [Fact]
        public void ReadyPageShowsVersionAndAgreeStartsARound()
        {
            Cabinet.Boot("game01");

            // Relies on UNITY_VERSION being unset, since Application.Reset otherwise takes the
            // version from it in place of 1.0.0.
            Assert.Equal("VER : 1.0.0", Cabinet.Text("ShooterPanel/Ver Text"));
            Assert.True(Cabinet.Shown(Two + "Agree Button/Select Image"));

            Cabinet.Do("touch 740 700");

            Assert.False(Cabinet.Shown("ShooterPanel"));
            Assert.True(Cabinet.Shown("PlayerUI/ShootPanel"));
            Assert.Contains("sound Beep", Cabinet.TakeEvents());
        }

        [Fact]
        public void FiveIdleMinutesOnTheReadyPageQuit()
        {
            Cabinet.Boot("game01");

            // 299 s leave the program running and 2 more quit it, which brackets a five-minute
            // idle limit.
            Cabinet.Do("wait 299");
            Assert.False(Engine.HasQuit);
            Cabinet.Do("wait 2");

            Assert.True(Engine.HasQuit);
        }

        [Fact]
        public void ReadySelectionWrapsOverTwoThenThreeButtons()
        {
            Cabinet.Boot("game01");
            Cabinet.Do("key RightArrow");
            Assert.True(Cabinet.Shown(Two + "Home Button/Select Image"));
            Cabinet.Do("key RightArrow");
            Assert.True(Cabinet.Shown(Two + "Agree Button/Select Image"));

            // Return starts a round, (60, 136) opens the menu and (180, 136) is Back, which leaves
            // the round for the three-button ready page with Agree selected.
            Cabinet.Do("key Return");
            Cabinet.Do("touch 60 136");
            Cabinet.Do("touch 180 136");
            Assert.True(Cabinet.Shown(Three + "Agree Button/Select Image"));
            // With three buttons, two LeftArrow steps from Agree equal one wrapping RightArrow
            // step. The check on Back shows the selection moved past it.
            Cabinet.Do("key LeftArrow");
            Cabinet.Do("key LeftArrow");

            Assert.True(Cabinet.Shown(Three + "Home Button/Select Image"));
            Assert.False(Cabinet.Shown(Three + "Back Button/Select Image"));
        }

        [Fact]
        public void ShotsMarkNumberedHitsAndColouredMisses()
        {
            Cabinet.Boot("game01");
            Cabinet.Do("key Return");
            // Events from the round start are drained so that the later check sees only the two
            // shot sounds, in order.
            Cabinet.TakeEvents();

            Cabinet.Do("shot 540 1100");
            Cabinet.Do("shot 100 1700");

            Transform list = Cabinet.Get(Bullets).transform;
            UnityEngine.UI.Text first = list.GetChild(0).Find("Count Text").GetComponent<UnityEngine.UI.Text>();
            UnityEngine.UI.Text second = list.GetChild(1).Find("Count Text").GetComponent<UnityEngine.UI.Text>();
            Assert.Equal(("1", "2"), (first.text, second.text));
            Assert.Equal(Color.white, first.color);
            Assert.Equal(Game01DataUtil.HexToColor(Game01DataUtil.TextColor[7]), second.color);
            Assert.Equal(new[] { "sound HitA1", "sound MissA1" }, Cabinet.TakeEvents());
            Assert.Equal("MISS", Cabinet.Text("PlayerUI/ShootPanel/HIT"));
            // Screen y 1700 maps to world y 740 because the stub camera subtracts half of 1920, so
            // the MISS label must sit above the missed shot.
            Assert.True(Cabinet.Get("PlayerUI/ShootPanel/HIT").transform.position.y > 1700 - 960);
        }

        [Fact]
        public void ClearKeepsAnAttemptThatBackRedrawsThenBackLeavesTheRound()
        {
            Cabinet.Boot("game01");
            Cabinet.Do("key Return");
            Cabinet.Do("shot 540 1100");
            Cabinet.Do("shot 600 1100");
            // (60, 136) opens the menu, (300, 136) is Clear and (180, 136) is Back.
            Cabinet.Do("touch 60 136");
            Assert.Contains("anim Buttons MenuButton_Spread", Cabinet.TakeEvents());

            Cabinet.Do("touch 300 136");
            Assert.Equal(0, Cabinet.Get(Bullets).transform.childCount);
            Cabinet.Do("shot 540 1100");
            Assert.Equal("1", Cabinet.Get(Bullets).transform.GetChild(0).Find("Count Text").GetComponent<UnityEngine.UI.Text>().text);

            // Back redraws the two shots kept from before the Clear and drops the one taken after
            // it, so the next shot is numbered 3.
            Cabinet.Do("touch 180 136");
            Assert.Equal(2, Cabinet.Get(Bullets).transform.childCount);
            Cabinet.Do("shot 560 1100");
            Assert.Equal(new[] { "1", "2", "3" }, Cabinet.Get(Bullets).transform.Cast<Transform>()
                .Select(b => b.Find("Count Text").GetComponent<UnityEngine.UI.Text>().text));

            // With no cleared attempt left to redraw, Back now leaves the round.
            Cabinet.Do("touch 180 136");
            Assert.True(Cabinet.Shown("ShooterPanel/ThreeBtn"));
            Assert.False(Cabinet.Shown("PlayerUI/ShootPanel"));
        }

        [Fact]
        public void TimedHideTakesOnlyItsOwnBulletAfterAClear()
        {
            Cabinet.Boot("game01", data => System.IO.File.WriteAllText(data + "/Config/setting_game1.json",
                "{\"nLimitTime\":60,\"nLimitBulletCount\":[10],\"bIsHitEffect\":true,\"bIsSoonBullet\":[true],\"fSoonBulletTime\":1,\"bIsToBulletUsed\":[true],\"nPanelty\":0}"));
            Cabinet.Do("key Return");
            Cabinet.Do("shot 540 1100");
            Cabinet.Do("touch 60 136");
            Cabinet.Do("touch 300 136");
            Cabinet.Do("shot 560 1100");

            // Child 0 is the shot taken after the Clear. It is still shown at 0.4 s, so the
            // earlier shot's timer left it alone, and it is hidden by 0.9 s once its own timer has
            // run.
            Cabinet.Do("wait 0.4");
            Assert.True(Cabinet.Get(Bullets).transform.GetChild(0).gameObject.activeSelf);
            Cabinet.Do("wait 0.5");
            Assert.False(Cabinet.Get(Bullets).transform.GetChild(0).gameObject.activeSelf);
        }

        [Theory]
        [InlineData("touch 420 136")]
        [InlineData("key LeftAlt+LeftControl")]
        public void CpAndTheMenuKeyQuit(string command)
        {
            Cabinet.Boot("game01");
            Cabinet.Do("key Return");

            // A key command joins keys with + and presses them in one frame; (420, 136) is the
            // touch for CP.
            Cabinet.Do(command);

            Assert.True(Engine.HasQuit);
        }

        [Fact]
        public void TimeCountRunsOutAtItsLimitUnlessStopped()
        {
            Cabinet.Boot("game01");
            MHTime time = Singleton<MHTime>.Instance;
            // Engine.Run advances the clock directly. 1.9 s and then 0.2 s more bracket the 2
            // given as the last argument, and after StopCount, Count(Down) is true.
            time.CountSet(0, 0, 0, 2);

            Engine.Run(1.9f);
            Assert.True(time.Count(MHTime.ECountType.Up));
            Engine.Run(0.2f);
            Assert.False(time.Count(MHTime.ECountType.Up));

            time.StopCount();
            Assert.True(time.Count(MHTime.ECountType.Down));
        }
    }
}
