using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The page of a (MASTER)/(SLAVE) network package: pick master or slave, or go back (Proc 2).
/// </summary>
public class LauncherUIMasterCommand : Singleton<LauncherUIMasterCommand>
{
    // Panel
    private GameObject m_goMasterCommandPanel;

    private Image m_imgTitle;
    private GameObject[] m_goButtons; // 0 = Master, 1 = Slave, 2 = Back

    // Value
    private int m_nRet;
    private int m_nSelect;
    private string m_strKey = "";

    public void StartA()
    {
        m_goMasterCommandPanel = GameObject.Find("MasterCommandPanel");
        m_goMasterCommandPanel.transform.localPosition = Vector3.zero;

        m_imgTitle = m_goMasterCommandPanel.transform.Find("Title Image").GetComponent<Image>();

        m_goButtons = new GameObject[3];
        m_goButtons[0] = m_goMasterCommandPanel.transform.Find("Master Button").gameObject;
        m_goButtons[1] = m_goMasterCommandPanel.transform.Find("Slave Button").gameObject;
        m_goButtons[2] = m_goMasterCommandPanel.transform.Find("Back Button").gameObject;
    }

    /// <summary>
    /// key: the package name without its (MASTER)/(SLAVE) mark.
    /// </summary>
    public void SetImages(string key)
    {
        m_strKey = key;
        m_imgTitle.sprite = Singleton<PackageManager>.Instance.GetNetworkThumnail(key, true);
    }

    public void StartShow()
    {
        m_nRet = 0;
        SelectButton(0);
        m_goMasterCommandPanel.SetActive(true);
    }

    public bool UIOnClick(float x, float y)
    {
        if (!m_goMasterCommandPanel.activeInHierarchy)
            return false;

        GameObject hit = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);

        SingletonA<InputDisplay>.Instance.Display(x, y);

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
        if (!m_goMasterCommandPanel.activeInHierarchy)
            return;

        if (keys.CompareTo("L") == 0 || keys.CompareTo("U") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            SelectButton((m_nSelect + m_goButtons.Length - 1) % m_goButtons.Length);
        }
        else if (keys.CompareTo("R") == 0 || keys.CompareTo("D") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            SelectButton((m_nSelect + 1) % m_goButtons.Length);
        }
        else if (keys.CompareTo("S") == 0)
        {
            ButtonAction(m_nSelect);
        }
    }

    public int Proc()
    {
        return m_nRet;
    }

    /// <summary>
    /// Also resets the command post's code, or it would hand 10 (this page) again.
    /// </summary>
    public void Close()
    {
        SingletonA<InputDisplay>.Instance.Clear();
        m_goMasterCommandPanel.SetActive(false);
        m_nRet = 0;

        Singleton<LauncherUICommandPost>.Instance.MasterSlaveShow(false);
    }

    private void ButtonAction(int nIndex)
    {
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");

        if (nIndex == 2)
            m_nRet = 2;
        else
            RunPackage(nIndex == 0);
    }

    /// <summary>
    /// Runs the master or slave package of m_strKey, with the same checks as a run from the command
    /// post.
    /// </summary>
    private void RunPackage(bool bIsMaster)
    {
        PackageInformation package = Singleton<PackageManager>.Instance.GetPackage(m_strKey, bIsMaster ? 0 : 1) as PackageInformation;
        if (package != null)
            Singleton<PackageManager>.Instance.RunItem(package.name, package.package);
    }

    private void SelectButton(int nSelect)
    {
        m_nSelect = nSelect;
        for (int i = 0; i < m_goButtons.Length; i++)
            m_goButtons[i].transform.Find("Select Image").gameObject.SetActive(i == nSelect);
    }
}
