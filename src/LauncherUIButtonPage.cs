/*
 * Shared input handling for launcher pages made of a row of buttons. Each subclass fills
 * m_goButtons and supplies Panel and ButtonAction. Touches and keys are ignored while Panel is
 * inactive in the hierarchy. A touched button is selected and pressed; U/L and D/R move the
 * selection with wraparound, and S presses the selected button.
 */
using System;
using UnityEngine;

/// <summary>
/// A launcher page of a row of buttons, each with a "Select Image" child: touches press a button,
/// the arrows move the selection and S presses the selected one.
/// </summary>
public abstract class LauncherUIButtonPage<T> : Singleton<T> where T : MonoBehaviour
{
    protected GameObject[] m_goButtons;
    protected int m_nSelect;

    protected abstract GameObject Panel { get; }

    protected abstract void ButtonAction(int nIndex);

    public bool UIOnClick(float x, float y)
    {
        if (!Panel.activeInHierarchy)
            return false;

        GameObject hit = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);

        SingletonA<InputDisplay>.Instance.Display(x, y);

        // A touch that hits no button, or nothing at all, gives index -1 and plays the miss sound.
        int nIndex = Array.IndexOf(m_goButtons, hit);
        if (nIndex < 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1");
            return false;
        }

        SelectButton(nIndex);
        ButtonAction(nIndex);
        return true;
    }

    public void OnKeypadBegan(string keys)
    {
        if (!Panel.activeInHierarchy)
            return;

        if (keys.CompareTo("U") == 0 || keys.CompareTo("L") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            // Adding Length keeps the index non-negative: with 3 buttons, U from 0 gives (0 + 3 -
            // 1) % 3 = 2.
            SelectButton((m_nSelect + m_goButtons.Length - 1) % m_goButtons.Length);
        }
        else if (keys.CompareTo("D") == 0 || keys.CompareTo("R") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            SelectButton((m_nSelect + 1) % m_goButtons.Length);
        }
        else if (keys.CompareTo("S") == 0)
        {
            ButtonAction(m_nSelect);
        }
    }

    protected void SelectButton(int nSelect)
    {
        m_nSelect = nSelect;
        for (int i = 0; i < m_goButtons.Length; i++)
            m_goButtons[i].transform.Find("Select Image").gameObject.SetActive(i == nSelect);
    }
}
