/*
 * Wraps the scene object named NotifyPanel, which is found once when the singleton is built; the
 * main script drops all page input while that panel is active.
 */
using UnityEngine;

public class Game01UINotifyPage : SingletonA<Game01UINotifyPage> {

    private GameObject m_goNotifyObject = null;

    private Game01UINotifyPage() {
        StartA();
    }

    public void StartA() {
        m_goNotifyObject = GameObject.Find("NotifyPanel").gameObject;
    }

    public void SetActive(bool bIsActive) {
        m_goNotifyObject.SetActive(bIsActive);
    }

    public bool GetActive() {

        return m_goNotifyObject.activeSelf;
    }

    /// <summary>
    /// Activates the first child that MHGameObjectManager matches against the text and passes that
    /// child's name to ChildDisable; with no match nothing changes.
    /// </summary>
    public void SetNotifyText(string sNotifyText) {

        GameObject go = MHGameObjectManager.GetFirstChildToHaveString(m_goNotifyObject, sNotifyText);
        if (go == null) {
            return;
        }

        go.SetActive(true);
        MHGameObjectManager.ChildDisable(m_goNotifyObject, go.name);
    }

    internal void Close() {

        SetActive(false);
    }
}
