using System;
using UnityEngine;

/// <summary>
/// One count on the engine clock: CountSet starts it with a limit, Count reports whether a running
/// count is still within its limit, and the stopwatch gives the milliseconds since CountSet.
/// </summary>
public class MHTime : Singleton<MHTime>
{
    public enum ECountType
    {
        Up,
        Down
    }

    private float m_fStartTime;
    private TimeSpan m_tsLimit;
    private bool m_bIsRun;

    public void StartA()
    {
        m_bIsRun = false;
        m_fStartTime = Time.time;
    }

    public void CountSet(int days, int hours, int minutes, int seconds)
    {
        m_tsLimit = new TimeSpan(days, hours, minutes, seconds);
        m_fStartTime = Time.time;
        m_bIsRun = true;
    }

    public void StopCount()
    {
        m_bIsRun = false;
    }

    public bool Count(ECountType eType)
    {
        TimeSpan tsSpan = default(TimeSpan);
        return Count(ref tsSpan, eType);
    }

    /// <summary>
    /// tsSpan receives the time counted up, or the time left when counting down. Returns false once a
    /// running count has reached its limit.
    /// </summary>
    public bool Count(ref TimeSpan tsSpan, ECountType eType)
    {
        TimeSpan tsElapsed = TimeSpan.FromSeconds(Time.time - m_fStartTime);
        if (tsElapsed > m_tsLimit)
            tsElapsed = m_tsLimit;

        tsSpan = eType == ECountType.Up ? tsElapsed : m_tsLimit - tsElapsed;

        return !(m_bIsRun && tsElapsed >= m_tsLimit);
    }

    public float GetStopWatchElapsed()
    {
        return (Time.time - m_fStartTime) * 1000f;
    }
}
