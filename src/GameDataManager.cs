/*
 * Holds static game data: a score-to-level table, the shooter's current and total counters, shared
 * textures and result rows, and color helpers.
 */
using System;
using UnityEngine;

public class Game01DataLevel {

    /// <summary>
    /// Returns a level from 1 to 30, using fixed bounds for the first five steps (below 8000, below
    /// 8500, below 9000, up to 9490, up to 9500) and then one step per 500 points from 10000. For
    /// example, 10000 stops at i 5 and gives 6, 10001 stops at i 6 and gives 7, and any score above
    /// 22000 never stops and gives 30.
    /// </summary>
    public static int LevelResult(float score) {

        int nRet = -1;

        for (int i = 0; i < 30; i++) {

            if (i == 0 && score < 8000) {
                nRet = i;
                break;
            }

            if (i == 1 && score < 8500) {
                nRet = i;
                break;
            }

            if (i == 2 && score < 9000) {
                nRet = i;
                break;
            }

            if (i == 3 && score <= 9490) {
                nRet = i;
                break;
            }

            if (i == 4 && score <= 9500) {
                nRet = i;
                break;
            }

            if (score <=  (-5 + i) * 500 + 10000) {
                nRet = i;
                break;
            }
        }

        if(nRet == -1) {
            nRet = 30;
        } else {
            nRet = nRet + 1;
        }

        return nRet;
    }
}

public class Game01DataPlayer {

    public static float fBulletCount = 0;
    public static float fHitBullet = 0;
    public static float fMissBullet = 0;
    public static bool bIsHit;
    public static bool bIsFail;
    public static float fTotalTime = 0;

    // totalbullet, level을 위해 추가하여
    // 현재 것과 total것을 분리 10/28
    public static float fLevel = 0;
    public static float fTotalBulletCount = 0;
    public static float fTotalHitBullet = 0;
    public static float fTotalMissBullet = 0;

    public static DateTime tTimeOfShoot;
    public static DateTime tLastShootTime;
    public static float fShootTimeInterval = 0f;
    public static float fBestTimeInterval = 0f;

    public static int nBestShootNum = 1;

    /// <summary>
    /// Clears only the current round's three counters; totals, level and time keep their values.
    /// </summary>
    public static void ResetNowData()
    {
        fBulletCount = 0;
        fHitBullet = 0;
        fMissBullet = 0;
    }

    /// <summary>
    /// Clears the totals together with the level and the total time.
    /// </summary>
    public static void ResetTotalData()
    {
        fTotalBulletCount = 0;
        fTotalHitBullet = 0;
        fTotalMissBullet = 0;
        fLevel = 0;
        fTotalTime = 0;
    }
}

public class Game01DataUtil {

    // 텍스쳐 -이미지
    public static Texture2D[] m_ttTexture2Ds = new Texture2D[4];
    /// <summary>
    /// Rows of floats that the result page reads by row index; element 6 of the chosen row is
    /// uploaded.
    /// </summary>
    public static BetterList<float[]> m_listPushData = new BetterList<float[]>();
    public static string[] _m_colors = {"5A5A5AFF", "B04D9AFF", "40FF00FF", "FF4500FF", "FFA500FF", "000000FF", "FF001FFF", "688EF0FF", "FFFFFFFF", "FFFFFF64", "E433E5FF", "00000000"};
    // 게임별 number text 색상 18.9.21
    public static string[] TextColor = { "FF001FFF", "FFFFFFFF", "464545FF", "D1D1D1FF", "00000000", "61B0FFFF", "FFA922FF", "79C12FFF" };
    public static string[] _sArrColor = { "FFFFFFFF", "3F8A4AFF", "3F8A4A46" }; // UI 게임팀 Shooter 900 900 사이즈 와꾸같은거

    /// <summary>
    /// Destroys the texture in each of the four slots, sets every slot to null and empties the
    /// result rows.
    /// </summary>
    public static void DataReset() {

        for (int i = 0; i < m_ttTexture2Ds.Length; i++) {
            UnityEngine.Object.Destroy(m_ttTexture2Ds[i]);
            m_ttTexture2Ds[i] = null;
        }

        m_listPushData.Clear();
    }

    /// <summary>
    /// Parses an RRGGBBAA hex string two digits per channel, so 175F04FF gives 23, 95, 4 and 255. A
    /// string shorter than eight characters makes Substring throw, and characters after the eighth
    /// are ignored.
    /// </summary>
    public static Color HexToColor(string hex) {

        byte r = byte.Parse(hex.Substring(0 * 2, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(1 * 2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(2 * 2, 2), System.Globalization.NumberStyles.HexNumber);
        byte a = byte.Parse(hex.Substring(3 * 2, 2), System.Globalization.NumberStyles.HexNumber);

        return new Color32(r, g, b, a);
    }
}
