/*
 * Drives the update wait panel. StartA caches the info text, three circle images and a table of
 * fixed messages. StartShow shows the panel and restarts a coroutine that spins two of the circles
 * until updateCompleted is set; Close sets it before stopping the coroutine. The SetText overloads
 * write a raw string, a table entry by index, or a package progress line built from a type code,
 * and some reopen a hidden panel with the last progress text. DelayClose shows a completion
 * message for two seconds, closes, and passes the same message to the notice page.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LauncherUIUpdatePage : Singleton<LauncherUIUpdatePage>
{
    // Panel
    private GameObject m_goWaitpage;

    // Image
    private Text infoText;

    private float max;

    public float fspeed1 = -300f;
    public float fspeed2 = 150f;

    string nulls = "";

    private string[] strTexts;

    private bool downloadCompleted;
    private bool updateCompleted;
    private string tempStr = "";
    private string tempPackageStr = "";

    private Image[] circleImages;

    public Coroutine coUpdateProgress { get; private set; }

    public void StartA()
    {
        m_goWaitpage = GameObject.Find("UpdateUIPanel");
        m_goWaitpage.transform.localPosition = Vector3.zero;

        infoText = m_goWaitpage.transform.Find("Info Text").GetComponent<Text>();

        circleImages = new Image[3];

        for (int i = 0; i < circleImages.Length; i++)
        {
            circleImages[i] = m_goWaitpage.transform.Find(string.Format("Circle{0} Image", i + 1)).GetComponent<Image>();
        }

        // Entries are read by index throughout this class, so their order matters. Entries 3 and 4
        // wrap a package name, 6 to 8 follow it, and 9 and 11 end DelayClose.
        strTexts = new string[] {
            "LAUNCHER UPDATE DOWNLOAD",                                      // 0
            "DOWNLOAD COMPLETE.\nTHE UPDATE WILL PROCEED ON THE NEXT BOOT.", // 1
            "START CONTENT UPDATE.",                                         // 2
            "DOWNLOAD",                                                      // 3
            "UPDATE PACKAGE",                                                // 4
            "CHECKING CONTENT",                                              // 5
            "INSTALL COMPLETE.",                                             // 6
            "INSTALLING",                                                    // 7
            "DOWNLOAD COMPLETE",                                             // 8
            "DOWNLOAD AND UPDATE\nIS COMPLETE.",                             // 9
            "FACTORY RESET PROGRESSING.",                                    // 10
            "FACTORY RESET COMPLETE.",                                       // 11
            "INSTALL BASIC CONTENT.\nDO NOT TURN OFF THE POWER.",            // 12
            "INITIALIZATION IS COMPLETE."                                    // 13
        };

        downloadCompleted = updateCompleted = true;
    }

    public void SetActive(bool isActive)
    {
        m_goWaitpage.SetActive(isActive);

        InputDisplay.Instance.Clear();
    }

    public void StartShow()
    {
        SetActive(true);

        // Reset before the coroutine starts. CoUpdateProgress sets updateCompleted back to false
        // on its first step.
        downloadCompleted = updateCompleted = true;

        // Stops a spinner left from an earlier show, so only one runs at a time.
        if (coUpdateProgress != null)
            StopCoroutine(coUpdateProgress);

        coUpdateProgress = StartCoroutine(CoUpdateProgress());
    }

    public void Close()
    {
        SetActive(false);

        // Ends the spin loop even when StopCoroutine below is skipped because no coroutine was
        // ever started.
        updateCompleted = true;

        if (coUpdateProgress != null)
            StopCoroutine(coUpdateProgress);

        downloadCompleted = true;
    }
    
    public void SetText(string text)
    {
        infoText.text = text;
    }

    public void SetText(string text, int type)
    {
        // When the panel is hidden, StartShow reopens it and tempStr restores the last progress
        // line before the type branch below may replace it.
        if(!m_goWaitpage.activeSelf)
        {
            StartShow();

            infoText.text = tempStr;
        }

        // Type 0 starts a package. With text "pkg", this shows "DOWNLOAD pkg UPDATE PACKAGE" and
        // saves "pkg" for types 1 to 3, which show "pkg INSTALLING", "pkg INSTALL COMPLETE." and
        // "pkg DOWNLOAD COMPLETE". Each branch saves its result in tempStr; any other type changes
        // nothing.
        if (type == 0)
        {
            infoText.text = string.Format("{0} {1} {2}", strTexts[3], text, strTexts[4]);
            tempPackageStr = text;

        tempStr = infoText.text;
        }
        else if(type == 1)
        {
            infoText.text = string.Format("{0} {1}", tempPackageStr, strTexts[7]);
        tempStr = infoText.text;
    }
        else if(type == 2)
        {
            infoText.text = string.Format("{0} {1}", tempPackageStr, strTexts[6]);
        tempStr = infoText.text;
    }
        else if(type == 3)
        {
            infoText.text = string.Format("{0} {1}", tempPackageStr, strTexts[8]);
            tempStr = infoText.text;
            downloadCompleted = true;
        }
    }

    public void CheckMessage()
    {

    }

    #region Text 적용 Functions

    public void LauncherUpdateDownloadText()
    {
        infoText.text = strTexts[0];
    }

    public void LauncherDownloadCompleteText()
    {
        infoText.text = strTexts[1];
    }

    /// <summary>
    /// index must be in the range 0 to 13.
    /// </summary>
    public void SetText(int index)
    {
        infoText.text = strTexts[index];
    }



    // UnPakcage
    public void SetUpdatePackage(float progress)
    {
    }


    /// <summary>
    /// Only reopens a hidden panel with the last saved progress line. The progress argument is not
    /// displayed.
    /// </summary>
    public void SetDownload(float progress)
    {
        if (!m_goWaitpage.activeSelf)
        {
            StartShow();

            infoText.text = tempStr;
        }
    }

    #endregion

    public void DelayClose(bool reset = false)
    {
        StartCoroutine(Complete(reset));
    }

    /// <summary>
    /// reset picks the factory reset message (entry 11) over the update message (entry 9). The same
    /// choice is made again for the notice text after the two-second wait.
    /// </summary>
    public IEnumerator Complete(bool reset)
    {
        if (!reset)
        {
            infoText.text = strTexts[9];
        }
        else
        {
            infoText.text = strTexts[11];
        }
        yield return new WaitForSeconds(2f);

        // Close stops the spinner before the notice page opens with button 0.
        Close();

        Singleton<LauncherUINoticePage>.Instance.StartShow(false);
        Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);

        if(!reset)
            Singleton<LauncherUINoticePage>.Instance.SetNoticeText(strTexts[9]);
        else
            Singleton<LauncherUINoticePage>.Instance.SetNoticeText(strTexts[11]);
    }

    public void SetFactoryResetText()
    {
        infoText.text = strTexts[10];
    }

    public bool GetActive()
    {
        return m_goWaitpage.activeSelf;
    }

    public void SetFactoryInstallText()
    {
        infoText.text = strTexts[12];
    }

    /// <summary>
    /// Rotates circles 0 and 2 in opposite directions, at 300 and 150 degrees per second scaled by
    /// frame time. Circle 1 does not move.
    /// </summary>
    IEnumerator CoUpdateProgress()
    {
        updateCompleted = false;
        while (!updateCompleted)
        {
            circleImages[0].transform.Rotate(0, 0, fspeed1 * Time.deltaTime);
            circleImages[2].transform.Rotate(0, 0, fspeed2 * Time.deltaTime);
            yield return null;
        }
    }
}
