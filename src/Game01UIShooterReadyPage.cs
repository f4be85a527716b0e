/*
 * Runs the ready screen shown before shooting, reporting the player's choice as a code through
 * Proc for a caller that polls it. The player picks from a two-button or three-button row, by a
 * click or by the L, R and S keys. The first StartShow uses the two-button row. Close after any
 * show sets bIsThree, so every later show uses the three-button row.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Game01UIShooterReadyPage : Singleton<Game01UIShooterReadyPage>
{
    private GameObject m_goShooterReadyPanel;
    private GameObject m_goTwoBtn;
    private GameObject m_goThreeBtn;
    private Text verText;

    /// <summary>
    /// Starts at 0 and becomes 1, 2 or 3 when UIOnClick or OnKeypadBegan records a choice. Reading
    /// it through Proc does not clear it.
    /// </summary>
    private int m_nRet;
    /// <summary>
    /// Becomes true at the first Close after the select images are built, and then stays true.
    /// </summary>
    private bool bIsThree;

    /// <summary>
    /// Ranges over 0 to 1 in the two-button row and 0 to 2 in the three-button row.
    /// </summary>
    private int nSelectIndex = 0;
    private GameObject[] m_goSelectImages;

    public void StartA()
    {
        m_goShooterReadyPanel = GameObject.Find("ShooterPanel");
        m_goTwoBtn = m_goShooterReadyPanel.transform.Find("TwoBtn").gameObject;
        m_goThreeBtn = m_goShooterReadyPanel.transform.Find("ThreeBtn").gameObject;
        verText = GameObject.Find("Ver Text").GetComponent<Text>();
        verText.text = string.Format("VER : {0}", Application.version);

        m_nRet = 0;
        bIsThree = false;
    }

    public void SetActive(bool bIsActive)
    {
        // Showing the panel starts an MHTime count and hiding it stops the count, so every show
        // and Close also drives the timer.
        if (bIsActive)
            Singleton<MHTime>.Instance.CountSet(0,0, 5, 0);
        else
            Singleton<MHTime>.Instance.StopCount();

        m_goShooterReadyPanel.SetActive(bIsActive);
    }

    public void StartShow()
    {
        m_nRet = 0;

        // Index 1 is highlighted on each show, so pressing S at once returns code 1 in either row.
        nSelectIndex = 1;

        SetActive(true);

        if (bIsThree == false)
        {
            m_goTwoBtn.SetActive(true);
            m_goThreeBtn.SetActive(false);

            SetGameObjectSelectImage(2);
        }
        else
        {
            m_goThreeBtn.SetActive(true);
            m_goTwoBtn.SetActive(false);

            // bIsThree only becomes true after Close has seen a built array, so the array here is
            // not null. The two-image array from earlier shows is replaced once by a three-image
            // one.
            if(m_goSelectImages.Length <= 2)
            {
                m_goSelectImages = null;
                SetGameObjectSelectImage(3);
            }
        }

        AllUnSelectImage();
        m_goSelectImages[nSelectIndex].SetActive(true);
    }

    private void AllUnSelectImage()
    {
        for (int i = 0; i < m_goSelectImages.Length; ++i)
        {
            m_goSelectImages[i].SetActive(false);
        }
    }

    private void SetGameObjectSelectImage(int count)
    {
        if(count == 2)
        {
            // Each button's first child is taken as its select image, so the order of buttons
            // under TwoBtn or ThreeBtn decides which index highlights which button.
            m_goSelectImages = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                m_goSelectImages[i] = m_goTwoBtn.transform.GetChild(i).GetChild(0).gameObject;
            }
        }
        else if(count == 3)
        {
            m_goSelectImages = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                m_goSelectImages[i] = m_goThreeBtn.transform.GetChild(i).GetChild(0).gameObject;
            }
        }
    }

    public void Close()
    {
        SingletonA<InputDisplay>.Instance.Clear();

        // A Close before any show leaves bIsThree false, so the next show still uses the
        // two-button row.
        if(m_goSelectImages != null)
        {
            AllUnSelectImage();

            if(bIsThree == false)
            {
                bIsThree = true;
            }
        }

        SetActive(false);
    }

    public bool GetActive()
    {
        return m_goShooterReadyPanel.activeSelf;
    }

    public bool UIOnClick(float x, float y, bool show)
    {
        GameObject goObject = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);

        if (false == m_goShooterReadyPanel.activeInHierarchy)
            return false;

        if (show)
            SingletonA<InputDisplay>.Instance.Display(x, y);

        if (goObject == null)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
            return false;
        }
        else
        {
            if (goObject.name.Contains("Back"))
            {
                // Back gives 3 in the three-button row and 2, the same code as Home, in the
                // two-button row.
                if (bIsThree)
                    m_nRet = 3;
                else
                    m_nRet = 2;

                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                return true;
            }
            if(goObject.name.Contains("Agree"))
            {
                m_nRet = 1;
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                
                return true;
            }
            if(goObject.name.Contains("Home"))
            {
                m_nRet = 2;

                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                return true;
            }

            // A hit on an object that is not a button plays no sound and returns false.
            return false;
        }
    }

    public void OnKeypadBegan(string keys)
    {
        if (false == m_goShooterReadyPanel.activeInHierarchy)
            return;

        if (keys.CompareTo("S") == 0)
        {
            // Maps the highlight to a code: three-button index 0, 1, 2 gives 3, 1, 2, and
            // two-button index 0, 1 gives 2, 1.
            if(bIsThree)
            {
                if(nSelectIndex == 0)
                {
                    m_nRet = 3;
                }
                else if(nSelectIndex == 1)
                {
                    m_nRet = 1;
                }
                else if(nSelectIndex == 2)
                {
                    m_nRet = 2;
                }
            }
            else
            {
                if (nSelectIndex == 0)
                {
                    m_nRet = 2;
                }
                else if (nSelectIndex == 1)
                {
                    m_nRet = 1;
                }
            }

            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            return;
        }

        if (keys.CompareTo("L") == 0)
        {
            SelectButton(false);
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            return;
        }

        if (keys.CompareTo("R") == 0)
        {
            SelectButton(true);

            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            return;
        }
    }

    /// <summary>
    /// Moves the highlight and wraps at the ends. In the three-button row, R from 2 goes to 0; in
    /// the two-button row, L from 0 goes to 1.
    /// </summary>
    void SelectButton(bool up)
    {
        AllUnSelectImage();

        if (up)
        {
            nSelectIndex++;
            if(bIsThree)
            {
                if (nSelectIndex > 2)
                    nSelectIndex = 0;
            }
            else
            {
                if (nSelectIndex > 1)
                    nSelectIndex = 0;
            }
        }        
        else
        {
            nSelectIndex--;
            if(bIsThree)
            {
                if (nSelectIndex < 0)
                    nSelectIndex = 2;
            }
            else
            {
                if (nSelectIndex < 0)
                    nSelectIndex = 1;
            }
        }

        m_goSelectImages[nSelectIndex].SetActive(true);
    }

    public int Proc()
    {
        return m_nRet;
    }
}
