using UnityEngine;

/// <summary>
/// The panel that asks to connect the sensor; it hides once a device identifies itself or the
/// player gives any input. IsHide may be set from the serial read thread, so the panel follows it in
/// Update.
/// </summary>
public class ConnectPanel : Singleton<ConnectPanel>
{
    private GameObject m_goConnectPanel;

    public bool IsHide { get; set; }

    public void StartA()
    {
        m_goConnectPanel = GameObject.Find("ConnectPanel");
        IsHide = false;
    }

    public void ConnectSerialPort()
    {
        IsHide = true;
    }

    /// <summary>
    /// Hides the mouse cursor while locked, as during a round.
    /// </summary>
    public void LockCursor(bool bIsLock)
    {
        Cursor.visible = !bIsLock;
    }

    private void Update()
    {
        if (m_goConnectPanel != null && m_goConnectPanel.activeSelf == IsHide)
            m_goConnectPanel.SetActive(!IsHide);
    }
}
