/*
 * Shows one Image marker at a touched or shot point. The marker is created on the first Display
 * and kept across scene loads. Clear hides it, and HideObjcet hides it after the given wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Marks where the screen was touched or shot, until cleared.
/// </summary>
public class InputDisplay : SingletonA<InputDisplay>
{
    private GameObject m_goTouchPoint;

    private InputDisplay()
    {
    }

    public void Display(float x, float y)
    {
        if (m_goTouchPoint == null)
        {
            m_goTouchPoint = new GameObject("Touch Point", typeof(Image));
            Object.DontDestroyOnLoad(m_goTouchPoint);
        }

        // This shifts screen pixels to the centre, so on a 1080 x 1920 screen a touch at (540,
        // 960) lands at (0, 0).
        m_goTouchPoint.transform.localPosition = new Vector3(x - Screen.width / 2, y - Screen.height / 2, 0);
        m_goTouchPoint.SetActive(true);
    }

    public void Clear()
    {
        if (m_goTouchPoint != null)
            m_goTouchPoint.SetActive(false);
    }

    public IEnumerator HideObjcet(WaitForSeconds wait)
    {
        yield return wait;
        Clear();
    }
}
