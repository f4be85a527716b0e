using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The page of a (MASTER)/(SLAVE) network package: pick master or slave, or go back (Proc 2).
/// </summary>
public class LauncherUIMasterCommand : LauncherUIButtonPage<LauncherUIMasterCommand>
{
    // Panel
    private GameObject m_goMasterCommandPanel;

    private Image m_imgTitle;

    // Value
    private int m_nRet;
    private string m_strKey = "";

    public void StartA()
    {
        m_goMasterCommandPanel = GameObject.Find("MasterCommandPanel");
        m_goMasterCommandPanel.transform.localPosition = Vector3.zero;

        m_imgTitle = m_goMasterCommandPanel.transform.Find("Title Image").GetComponent<Image>();

        m_goButtons = new GameObject[3]; // 0 = Master, 1 = Slave, 2 = Back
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

    protected override GameObject Panel => m_goMasterCommandPanel;

    protected override void ButtonAction(int nIndex)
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
}
