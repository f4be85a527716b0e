/*
 * Runs the warning panel. StartA collects the children of "WarningPages". StartShow shows the
 * first one and then cycles through them every two seconds with InvokeRepeating, and Close cancels
 * that cycle and hides everything. An "Agree" click or the "S" key sets the value Proc returns to
 * 1, except while the boot package check image is shown. PackageCheck shows that image and spins
 * its loading icon on a coroutine until it is called with false.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LauncherUIWarningPage : Singleton<LauncherUIWarningPage>
{
    // Panel
    private GameObject m_goWarningPanel;

    private GameObject[] m_agoWarningObjects;

    private GameObject m_goWarningRootObject;

    // Value
    private int m_nLoadingPageIndex;

    private int m_nRet;

    private bool bIsCheckRun;

    //WaringPageUI
    private Coroutine coLoadingProgess;

    private Image m_imgLoading;
    private GameObject m_goBootPackageCheck;

    public void StartA()
    {
        m_goWarningPanel = GameObject.Find("WarningPanel");
        m_goWarningPanel.transform.localPosition = Vector3.zero;

        m_goWarningRootObject = m_goWarningPanel.transform.Find("WarningPages").gameObject;

        m_agoWarningObjects = new GameObject[m_goWarningRootObject.transform.childCount];


        for (int i = 0; i < m_goWarningRootObject.transform.childCount; i++)
        {
            // Looks up each child by name, so the children must be named Warning_0 up to one less
            // than the child count.
            m_agoWarningObjects[i] = m_goWarningRootObject.transform.Find(string.Format("Warning_{0}", i)).gameObject;
        }

        m_goBootPackageCheck = m_goWarningPanel.transform.Find("Boot Check Image").gameObject;
        m_imgLoading = m_goBootPackageCheck.transform.Find("Loading Image").GetComponent<Image>();
    }

    public void StartShow()
    {
        m_nRet = 0;
        m_goWarningPanel.SetActive(true);
        m_goWarningRootObject.SetActive(true);
        m_nLoadingPageIndex = 0;

        for (int i = 0; i < m_goWarningRootObject.transform.childCount; i++)
        {
            m_agoWarningObjects[i].SetActive(false);
        }

        m_agoWarningObjects[0].SetActive(true);

        // The first call runs at once, then every 2 seconds until CancelInvoke in Close.
        InvokeRepeating("RunWarningPage", 0, 2);
    }

    /// <summary>
    /// Hides the page shown last and shows the current one, wrapping both ways. With three pages,
    /// index 0 hides page 2 and shows page 0, then 0 is hidden and 1 shown, then 1 is hidden and 2
    /// shown, and the index returns to 0.
    /// </summary>
    private void RunWarningPage()
    {
        int nPrevIndex = m_nLoadingPageIndex - 1;

        if (nPrevIndex < 0)
            nPrevIndex = m_goWarningRootObject.transform.childCount - 1;

        m_agoWarningObjects[nPrevIndex].SetActive(false);
        m_agoWarningObjects[m_nLoadingPageIndex].SetActive(true);
        m_nLoadingPageIndex++;

        if (m_nLoadingPageIndex > m_goWarningRootObject.transform.childCount - 1)
            m_nLoadingPageIndex = 0;
    }

    public void Close()
    {
        InputDisplay.Instance.Clear();
        CancelInvoke();
        m_goWarningRootObject.SetActive(false);
        m_goWarningPanel.SetActive(false);
    }

    public bool UIOnClick(float x, float y)
    {
        var hit = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);

        if (!m_goWarningPanel.activeInHierarchy)
            return false;

        // 패키지 체크를 하고 있는 중이면 리턴.
        if (m_goBootPackageCheck.activeSelf)
            return false;

        InputDisplay.Instance.Display(x, y);

        if (hit == null)
        {
            // A click that hits nothing plays a miss sound and still returns false.
            AudioPlayer.Instance.Play("MissA", "MissA1");
            return false;
        }

        if (hit.name.Contains("Agree"))
        {
            m_nRet = 1;

            AudioPlayer.Instance.Play("Etc", "Button");

            return true;
        }

        return false;
    }

    public void OnKeypadBegan(string keys)
    {
        if (!m_goWarningPanel.activeInHierarchy)
            return;

        // 패키지 체크를 하고 있는 중이면 리턴.
        if (m_goBootPackageCheck.activeSelf)
            return;

        // Only the exact string "S" counts.
        if (keys.CompareTo("S") == 0)
        {
            m_nRet = 1;
            AudioPlayer.Instance.Play("Etc", "Button");
            return;
        }
    }

    public int Proc()
    {
        return m_nRet;
    }

    /// <summary>
    /// true restarts the spinner coroutine. false clears bIsCheckRun, so a running loop ends on its
    /// next frame and hides the image itself. The image is hidden here only if no coroutine was
    /// ever started, because the handle is not reset when the loop finishes.
    /// </summary>
    public void PackageCheck(bool start)
    {
        bIsCheckRun = start;

        if (bIsCheckRun)
        {
            if (coLoadingProgess != null)
                StopCoroutine(coLoadingProgess);

            coLoadingProgess = StartCoroutine(CoLoadingProgess());
        }
        else
        {
            if (coLoadingProgess == null)
                m_goBootPackageCheck.SetActive(false);
        }
    }

    private IEnumerator CoLoadingProgess()
    {
        m_goBootPackageCheck.SetActive(true);

        while (bIsCheckRun)
        {
            // Turns -300 degrees per second around z, scaled by frame time.
            m_imgLoading.transform.Rotate(0, 0, -300 * Time.deltaTime);
            yield return null;
        }

        m_goBootPackageCheck.SetActive(false);
    }
}
