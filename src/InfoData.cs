/*
 * Holds one set of shooting statistics: timers, shot count, shot positions and times, and two
 * points with a center and a measure; Clear resets it in place and Copy overwrites it from another
 * instance.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class InfoData
{
    public float timer;
    public float beforeShootTime;
    public float totalShootStandTime;
    public int bulletCount;
    public List<Vector2> bulletPosList;
    public List<float>   bulletTimeList;
    public Vector2 farP1, farP2, caliberCenter;
    public float caliberDetermeter;

    public InfoData()
    {
        bulletPosList = new List<Vector2>();
        bulletTimeList = new List<float>();
    }

    public void Clear()
    {
        timer = 0;
        // Clear sets -1 here, while the constructor leaves this at the default 0.
        beforeShootTime = -1;
        totalShootStandTime = 0f;
        bulletCount = 0;
        farP1 = Vector2.zero; farP2 = Vector2.zero; caliberCenter = Vector2.zero;
        caliberDetermeter = 0;
        bulletPosList.Clear();
        bulletTimeList.Clear();
    }

    public void Copy(InfoData _2copyData)
    {
        timer = _2copyData.timer;
        beforeShootTime = _2copyData.beforeShootTime;
        totalShootStandTime = _2copyData.totalShootStandTime;
        bulletCount = _2copyData.bulletCount;
        farP1 = _2copyData.farP1; farP2 = _2copyData.farP2; caliberCenter = _2copyData.caliberCenter;
        caliberDetermeter = _2copyData.caliberDetermeter;
        // ToList builds new lists, so later edits to either object's lists leave the other's
        // untouched.
        bulletPosList = _2copyData.bulletPosList.ToList();
        bulletTimeList = _2copyData.bulletTimeList.ToList();
    }
}
