/*
 * Shows a warning panel that cycles through its pages every two seconds and waits for the player
 * to agree or go home, by a click or by the S and M keys. StartShow resets the result code and
 * starts the cycle with InvokeRepeating, Close cancels it, and Proc hands the code to a polling
 * caller.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 게임 1 경고문 페이지 UI
/// </summary>
public class Game01UIWarningPage : Singleton<Game01UIWarningPage>
{
    private GameObject m_goWarningPanel;             // 경고판넬
    private GameObject[] m_agoWarningObjects;        // 경고문 오브젝트
    private GameObject m_goWarningRootObject;        // 경고문의 부모 오브젝트

    /// <summary>
    /// Holds the page that the next RunWarningPage call will show; it wraps from the last page back
    /// to 0.
    /// </summary>
    private int m_nLoadingPageIndex;                //현재 페이지를 체크(Warning_x 에쓰임)
    private int m_nRet;                              //버튼 디비전 리턴용.

    public void StartA()
    {
        m_goWarningPanel = GameObject.Find("WarningPanel");
        m_goWarningRootObject = m_goWarningPanel.transform.Find("WarningPages").gameObject;

        m_agoWarningObjects = new GameObject[m_goWarningRootObject.transform.childCount];
        for (int i = 0; i < m_goWarningRootObject.transform.childCount; i++)
        {
            // Pages are found by name, so the children must be named Warning_0 up to one less than
            // the child count.
            m_agoWarningObjects[i] = m_goWarningRootObject.transform.Find("Warning_" + i).gameObject;
        }
    }

    /// <summary>
    /// 경고문 오브젝트 2초간 출력 후 다른 경고문 집접 오브젝트 출력(순환)
    /// </summary>
    private void RunWarningPage()
    {
        // Hides the page before the current one, wrapping to the last page when the index is 0.
        // With three pages, the cycle shows 0, 1, 2, 0 and so on.
        int prevIndex = m_nLoadingPageIndex - 1;
        if (prevIndex < 0)
            prevIndex = m_goWarningRootObject.transform.childCount - 1;

        m_agoWarningObjects[prevIndex].SetActive(false);
        m_agoWarningObjects[m_nLoadingPageIndex].SetActive(true);

        m_nLoadingPageIndex++;

        if (m_nLoadingPageIndex > m_goWarningRootObject.transform.childCount - 1)
            m_nLoadingPageIndex = 0;
    }

    public void StartShow()
    {
        m_nRet = 0;

        m_goWarningPanel.SetActive(true);
        m_goWarningRootObject.SetActive(true);
        m_nLoadingPageIndex = 0;

        for (int i = 0; i < m_goWarningRootObject.transform.childCount; ++i)
        {
            m_agoWarningObjects[i].SetActive(false);
        }
        m_agoWarningObjects[0].SetActive(true);

        // With no delay, the first call runs at once: it hides the last page, shows page 0 again
        // and sets the index to 1, so page 1 appears two seconds later.
        InvokeRepeating("RunWarningPage", 0f, 2f);
    }

    public void Close()
    {
        SingletonA<InputDisplay>.Instance.Clear();

        // Stops the repeating page cycle that StartShow started.
        CancelInvoke();

        m_goWarningRootObject.SetActive(false);
        m_goWarningPanel.SetActive(false);
    }

    public bool UIOnClick(float x, float y)
    {
        GameObject goObject = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);

        // 만약 WarningPanel이 비활성화 되어져 있다면.
        if (false == m_goWarningPanel.activeInHierarchy)
            return false;

        // Every click on the active panel is shown on InputDisplay, whether or not it hits a
        // button.
        SingletonA<InputDisplay>.Instance.Display(x, y);

        // 오브젝트가 없으면.
        if (goObject == null)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
            return false;
        }
        else
        {
            // HomeButton.
            if (goObject.name.Contains("Home"))
            {
                m_nRet = 2;
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                return true;
            }
            // AgreeButton
            if( goObject.name.Contains("Agree"))
            {
                m_nRet = 1;

                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                return true;
            }

            return false;
        }
    }

    public void OnKeypadBegan(string keys)
    {
        if (false == m_goWarningPanel.activeInHierarchy)
            return;

        // S gives code 1 and M gives code 2, the same codes as the Agree and Home buttons.
        if (keys.CompareTo("S") == 0)
        {
            m_nRet = 1;
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            return;
        }
        if (keys.CompareTo("M") == 0)
        {
            m_nRet = 2;
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            return;
        }
    }

    /// <summary>
    /// Returns 0 until a choice is made; only StartShow resets it.
    /// </summary>
    public int Proc()
    {
        return m_nRet;
    }
}
