/*
 * Shows the end-of-round result panel with two buttons, Agree and Home, chosen by touch or by
 * left, right and select keys. The choice is stored in m_nRet, which the main loop polls through
 * Proc: 0 while nothing is chosen, 1 for Agree, 2 for Home. StartA resets that value, opens the
 * panel and moves the highlight back to the first button. On Windows with the process check true,
 * StartA also uploads the result data.
 */
using UnityEngine;

public class Game01UIResultPage : SingletonA<Game01UIResultPage> {

    private Sprite m_spriteTemp = null;

    private GameObject m_goResultObject = null;
    private GameObject m_goTwoBtn = null;
    private GameObject[] m_goSelectImages = null;

    private int m_nRet = 0;

    int nSelectIndex = 0;

    /// <summary>
    /// The GameResult object must exist when the singleton is first built; the highlight images are
    /// the first child of each of TwoBtn's first two children.
    /// </summary>
    private Game01UIResultPage() {
        m_goResultObject = GameObject.Find("GameResult");

        m_goTwoBtn = m_goResultObject.transform.Find("TwoBtn").gameObject;

        SetGameObjectSelectImage(2);
    }

    public bool GetActive() {
        return m_goResultObject.activeSelf;
    }

    public void SetActive(bool bActive) {
        m_goResultObject.SetActive(bActive);
    }

    public void Close() {

        Singleton<MHTime>.Instance.StopCount();
        SingletonA<InputDisplay>.Instance.Clear();//터치포인트 닫기
        SetActive(false);
    }

    public void StartA(int nTyep = 0) {
        m_nRet = 0;
        SetActive(true);

        ResultShow(nTyep);

        Singleton<MHTime>.Instance.CountSet(0, 0, 5, 0);
        Singleton<ConnectPanel>.Instance.LockCursor(false);
    }

    // 결과화면 표시 용도
    public void ResultShow(int nTyep) {

        nSelectIndex = 0;
        AllUnSelectImage();
        m_goSelectImages[nSelectIndex].SetActive(true);

        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {

            if (MHFileManager.ProcessCheck(Game01MainScript.strProcess)) {
                // Sends element 6 of the selected push-data row together with the whole list.
                Singleton<HttpHandler>.Instance.SendDataServer("game1", 0, (int)Game01DataUtil.m_listPushData[nTyep][6], 1, Game01DataUtil.m_listPushData);
            }
        }
    }

    // 게임 결과 화면 -> 확인 클릭 이벤트
    public bool UIOnClick(float x, float y) {
        // Returns true only for hits whose names contain Agree or Home. A touch is marked only
        // while the panel is active, and a touch that hits nothing plays the miss sound and
        // returns false.
        GameObject go = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);
        if (m_goResultObject.activeInHierarchy == false) {
            return false;
        }

        SingletonA<InputDisplay>.Instance.Display(x, y);
        
        if (go == null) {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
            return false;
        }

        if (go.name.Contains("Agree")) {
            
            m_nRet = 1;
                   
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            return true;
        }
        else if (go.name.Contains("Home")) {

            m_nRet = 2;

            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            return true;
        }
        return false;
    }

    public void OnKeypadBegan(string keys) {

        if (m_goResultObject.activeInHierarchy == false)
            return;

        // Select
        if (keys.CompareTo("S") == 0) {

            // Select turns the highlighted index into the result: index 0 gives 1 (Agree) and
            // index 1 gives 2 (Home).
            if (nSelectIndex == 0) {
                m_nRet = 1;
            }
            else if (nSelectIndex == 1) {
                m_nRet = 2;
            }

            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);

        }
        // 좌측 버튼 Left
        else if (keys.CompareTo("L") == 0) {
            // 이전 버튼 선택
            SelectButton(false);

            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        }
        // 우측 버튼 right
        else if (keys.CompareTo("R") == 0) {
            SelectButton(true);

            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        }
    }

    /// <summary>
    /// Moves the highlight between the two buttons with wrap-around: right from index 1 goes to 0,
    /// and left from 0 goes to 1.
    /// </summary>
    private void SelectButton(bool up) {

        AllUnSelectImage();

        if (up) {
            nSelectIndex += 1;
            if (nSelectIndex > 1) {
                nSelectIndex = 0;
            }
        }
        else {
            nSelectIndex -= 1;
            if (nSelectIndex < 0) {
                nSelectIndex = 1;
            }
        }

        m_goSelectImages[nSelectIndex].SetActive(true);
    }

    private void AllUnSelectImage() {
        for (int i = 0; i < m_goSelectImages.Length; i++) {
            m_goSelectImages[i].SetActive(false);
        }
    }

    /// <summary>
    /// Only a count of 2 builds the array; any other count leaves it unassigned.
    /// </summary>
    private void SetGameObjectSelectImage(int count) {

        if (count == 2) {
            m_goSelectImages = new GameObject[count];
            for (int i = 0; i < count; i++) {
                m_goSelectImages[i] = m_goTwoBtn.transform.GetChild(i).GetChild(0).gameObject;
            }
        }
    }

    public int Proc() {
        return m_nRet;
    }
}
