/*
 * Plays whole game01 rounds through the cabinet: ten shots that end a round, a settings file where
 * only hits count, a timeout, replaying from the result page, and play metering against a
 * GPCalculate process and a Metering listener. The metering tests point GPCALCULATE_URL at a local
 * port before they boot.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Xunit;

namespace Tests
{
    public class Game01RoundTests
    {
        /// <summary>
        /// Shoots at x 400 up to 580 in steps of 20, all at y 1100.
        /// </summary>
        private static void PlayTenShots()
        {
            for (int i = 0; i < 10; i++) Cabinet.Do($"shot {400 + i * 20} 1100");
        }

        [Fact]
        public void TenCountedShotsEndTheRoundWithGoodShootThenTheResultPage()
        {
            Cabinet.Boot("game01");
            Cabinet.Do("key Return");
            PlayTenShots();

            Assert.True(Cabinet.Shown("NotifyPanel/GoodShoot"));
            Assert.False(Cabinet.Shown("NotifyPanel/TimeOut"));
            // An eleventh shot after GoodShoot must not add a bullet, so the list stays at ten.
            Cabinet.Do("shot 540 1100");
            Assert.Equal(10, Cabinet.Get("PlayerUI/ShootPanel/BulletList").transform.childCount);

            Cabinet.Do("wait 2");
            Assert.True(Cabinet.Shown("GameResult"));
            Assert.False(Cabinet.Shown("NotifyPanel"));
        }

        [Fact]
        public void WhenOnlyHitsCountMissesDoNotEndTheRound()
        {
            // The settings file written before boot sets nLimitBulletCount to [2]. The two misses
            // at (100, 1700) leave the round open until the second hit, at x 560.
            Cabinet.Boot("game01", data => File.WriteAllText(Path.Combine(data, "Config", "setting_game1.json"),
                "{\"nLimitTime\":60,\"nLimitBulletCount\":[2],\"bIsHitEffect\":false,\"bIsSoonBullet\":[false],\"fSoonBulletTime\":1,\"bIsToBulletUsed\":[false],\"nPanelty\":0}"));
            Cabinet.Do("key Return");

            Cabinet.Do("shot 100 1700");
            Cabinet.Do("shot 540 1100");
            Cabinet.Do("shot 100 1700");
            Assert.False(Cabinet.Shown("NotifyPanel"));
            Cabinet.Do("shot 560 1100");

            Assert.True(Cabinet.Shown("NotifyPanel/GoodShoot"));
        }

        [Fact]
        public void NoShotsForTheLimitTimeEndTheRoundWithTimeOutAtTheFullLimit()
        {
            Cabinet.Boot("game01");
            Cabinet.Do("key Return");

            // 59 s leave the round open and 2 more end it, so the limit falls between them. The
            // pushed value at index 6 must still read 60000, not a value taken from the 61 s
            // waited.
            Cabinet.Do("wait 59");
            Assert.False(Cabinet.Shown("NotifyPanel"));
            Cabinet.Do("wait 2");

            Assert.True(Cabinet.Shown("NotifyPanel/TimeOut"));
            Assert.Equal(60000f, Game01DataUtil.m_listPushData[0][6]);
        }

        [Fact]
        public void ResultAgreeStartsAnotherRoundFromThreeButtonsAndHomeQuits()
        {
            Cabinet.Boot("game01");
            Cabinet.Do("key Return");
            PlayTenShots();
            Cabinet.Do("wait 2");

            // Touching (340, 700) on the result page picks Agree and brings back the three-button
            // ready page, where Return starts the second round.
            Cabinet.Do("touch 340 700");
            Assert.True(Cabinet.Shown("ShooterPanel/ThreeBtn"));
            Cabinet.Do("key Return");
            Assert.True(Cabinet.Shown("PlayerUI/ShootPanel"));

            PlayTenShots();
            Cabinet.Do("wait 2");
            Cabinet.Do("key RightArrow");
            Cabinet.Do("key Return");
            Assert.True(UnityEngine.Engine.HasQuit);
        }

        [Fact]
        public void MeteringRefusesAnUnpaidPlayAndTheGameQuits()
        {
            using Process gp = StartGPCalculate(38191);
            // Here the URL points at the GPCalculate process itself, with no paid listener, and
            // Return after boot must end in a quit.
            Environment.SetEnvironmentVariable("GPCALCULATE_URL", "http://127.0.0.1:38191/");
            try
            {
                Cabinet.Boot("game01");
                Cabinet.Do("key Return");

                Assert.True(UnityEngine.Engine.HasQuit);
            }
            finally
            {
                gp.Kill();
            }
        }

        [Fact]
        public void MeteringCountsOnePaidPlayOnlyWhileGPCalculateRuns()
        {
            // Plays is static, so it is cleared before counting. The first boot, with no
            // GPCalculate process running, must record no play.
            Metering.Plays.Clear();
            HttpListener paid = Metering.Start(38192, paid: true);
            Environment.SetEnvironmentVariable("GPCALCULATE_URL", "http://127.0.0.1:38192/");
            try
            {
                Cabinet.Boot("game01");
                Cabinet.Do("key Return");
                Assert.Empty(Metering.Plays);

                using Process gp = StartGPCalculate(38193);
                try
                {
                    Cabinet.Boot("game01");
                    Cabinet.Do("key Return");
                }
                finally
                {
                    gp.Kill();
                }
                Assert.True(Cabinet.Shown("PlayerUI/ShootPanel"));
                Assert.Equal(1, Metering.Plays["1emag"]);
            }
            finally
            {
                paid.Close();
            }
        }

        /// <summary>
        /// Starts GPCalculate from the test output folder and blocks until it writes its first
        /// output line, so it is listening before the boot. Disposing a Process does not end it,
        /// which is why each caller kills it.
        /// </summary>
        private static Process StartGPCalculate(int port)
        {
            var gp = Process.Start(new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "GPCalculate"), $"--port {port}")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            gp.StandardOutput.ReadLine();
            return gp;
        }
    }
}
