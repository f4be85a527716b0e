using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 게임 1 사격 페이지 UI
/// </summary>
public class Game01UIShootPage : Singleton<Game01UIShootPage>
{
    private GameObject m_goShootPanel;
    private GameObject m_goBulletList;           //생성한 총알의 부모 오브젝트
    private GameObject m_goTarget;
    private GameObject m_goBulletPrefab;
    private int m_nGameType = 1;                        //게임의 종류(0:알수없음, 1:젖소, 2:훈련, 3:판정회)

    private RectTransform m_tfCanvas;

    private MovedHitEFF movedText;

    private string m_sNotifyMessage = "";
    // 선택 이미지 오브젝트.
    private GameObject[] m_goSelectImages;

    public bool m_bIsRound;              //사격조 라운드 중인가
    private bool m_bTimeOut;             //제한시간 초과

    private int m_nNumberOfBulletFar;   //몇번째 과녁인지 체크
    private int m_nIndex;                //순서 체크
    private int m_nRoundMaxIndex;        //최대 순서
    private int m_nRet;                  //버튼 디비전에서 순회.

    private bool isMenuOn;
    private Animator animMenuButton;
    private Transform transformMenuButton;

    private int m_nSelectIndex;
    
    public List<object> userHistoryList;
    public List<UserShootHistory> userShootHistory;
    
    private int m_nHistoryIndex;
    private int nSelectIndex;

    public void StartA()
    {
        userHistoryList = new List<object>();
        userShootHistory = new List<UserShootHistory>();

        m_goShootPanel = GameObject.Find("PlayerUI").transform.Find("ShootPanel").gameObject;
        Transform tfShootPanel = m_goShootPanel.transform;
        m_goBulletList = GameObject.Find("BulletList").gameObject;
        m_goTarget = tfShootPanel.Find("Target").gameObject;
        m_goBulletPrefab = Resources.Load<GameObject>("Prefab/Bullet");
        m_tfCanvas = GameObject.Find("Canvas").GetComponent<RectTransform>();

        animMenuButton = m_goShootPanel.transform.Find("Buttons").GetComponent<Animator>();
        transformMenuButton = m_goShootPanel.transform.Find("Buttons/Menu Button");

        movedText = tfShootPanel.Find("HIT").GetComponent<MovedHitEFF>();

        // 선택 이미지 3개.
        m_goSelectImages = new GameObject[3];
        m_goSelectImages[0] = transformMenuButton.Find("Back Button/Back Select Image").gameObject;
        m_goSelectImages[1] = transformMenuButton.Find("Clear Button/Clear Select Image").gameObject;
        m_goSelectImages[2] = transformMenuButton.Find("CP Button/CP Select Image").gameObject;

        movedText.StartA();

        ReSize();

        StartCoroutine(LimitOverCheck());
    }
    /// <summary>
    /// 오브젝트 크기 설정(타겟 종류에 크기에 달려 있다.)
    /// </summary>
    private void ReSize()
    {
        int nScreenDiv = AppManager.ScreenTypeConv(SingletonA<Config>.Instance.GetValueInt("type"));

        // Divides 32 by the screen-type divisor, so a divisor of 16 doubles the scale and one of
        // 64 halves it.
        float fSizeDiv = 32f / nScreenDiv;
        // The shotpointsize setting is scaled by 0.02, so a setting of 50 with a divisor of 32
        // gives a scale of 1.0.
        float fScale = (SingletonA<Config>.Instance.GetValueInt("shotpointsize") * 0.02f) * fSizeDiv;

        // Scales the shared prefab itself, so every bullet created after this call takes the new
        // size.
        m_goBulletPrefab.transform.localScale = new Vector3(fScale, fScale, fScale);
    }

    /// <summary>
    /// 총알 애니메션 비활성화(총알 프리팹에서 사용)
    /// </summary>
    private void BulletAnimHide()
    {
        Transform trsBulletList = m_goBulletList.transform;
        for (int i = trsBulletList.childCount - 1; i >= 0; i--)
        {
            // Every child, index 0 included, has its animation hidden.
            if (trsBulletList.childCount > 0)
            {
                if (trsBulletList.GetChild(i).GetComponentInChildren<PrefabBulletAnim>())
                {
                    trsBulletList.GetChild(i).GetComponentInChildren<PrefabBulletAnim>().Hide();
                }
            }
            else
                break;
        }
    }

    /// <summary>
    /// 라운드 종료 시 총알 오브젝트 자동 소멸
    /// </summary>
    IEnumerator BulletDestroy()
    {
        if (m_goBulletList.transform.childCount > 0)
            MHGameObjectManager.AllChildDestroy(m_goBulletList);
        yield return null;
    }

    /// <summary>
    /// 빠른 연달아 사격 시 특정 시간이 지나면 비활성화 시킴(연속으로 사격 시 총알 겹침 현상 방지),
    /// </summary>
    /// <param name="time">총알 타입에다가 설정된 특정 시간을 받아옴</param>
    /// <param name="fNowBulletNumber">현재 쏘고 있는 총알 번호</param>
    /// <returns></returns>
    public IEnumerator DisableBulletByTime(float time, float fNowBulletNumber)
    {
        // Converts the 1-based bullet number to a child index, so bullet 3 is child 2. The bullet
        // is taken before the wait: a Clear, Back or round end during it leaves the other bullets
        // alone, and a bullet destroyed meanwhile is skipped.
        GameObject goBullet = m_goBulletList.transform.GetChild((int)fNowBulletNumber - 1).gameObject;

        yield return new WaitForSeconds(time);

        if (goBullet != null)
            goBullet.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// 사운드 재생(타겟의 명중 여부에 따른 사운드 출력)
    /// </summary>
    /// <param name="sType">HitA or MissA</param>
    private void ShootSound(string sType)
    {
        if(sType.Equals("HitA"))
            SingletonA<AudioPlayer>.Instance.Play("HitA", "HitA" + ((Game01DataPlayer.fHitBullet - 1) % 2 + 1), false);
        else
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
    }

    /// <summary>
    /// 오브젝트 활성화 여부
    /// </summary>
    /// <returns></returns>
    public bool GetActive()
    {
        return m_goShootPanel.activeSelf;
    }

    /// <summary>
    /// 오브젝트 비활성화
    /// </summary>
    /// <param name="bIsActive">Active</param>
    public void SetActive(bool bIsActive)
    {
        m_goShootPanel.SetActive(bIsActive);
    }

    /// <summary>
    /// 변수 리셋
    /// </summary>
    public void DataReset()
    {
        m_bTimeOut = false;
        Game01DataPlayer.ResetNowData();
    }

    /// <summary>
    /// 종료
    /// </summary>
    public void Close()
    {
        m_nRet = 0;
        // Puts the menu button back at its fixed resting position, so the next opening starts from
        // the same layout.
        transformMenuButton.localPosition = new Vector3(-480.4f, -824f, 0f);
        SingletonA<Game01UINotifyPage>.Instance.SetActive(false);
        SetActive(false);
    }

    /// <summary>
    /// 시작1.
    /// </summary>
    public void CoStartA()
    {
        // 총알 list 아래의 object들을 지움.
        StartCoroutine(BulletDestroy());

        // display Cursor lock.
        Singleton<ConnectPanel>.Instance.LockCursor(true);

        // 시작2.
        StartCoroutine(StartGame());
    }

    /// <summary>
    /// 시작2.
    /// </summary>
    IEnumerator StartGame()
    {
        // ret.
        m_nRet = 0;
        m_nNumberOfBulletFar = 0;
        // 현재 과녁 count.
        m_nIndex = 0;
        // 제한시간 초과.
        m_bTimeOut = false;
        // 0 인덱스 표시.
        m_nIndex = 0;
        m_nHistoryIndex = 0;

        // 히스토리 리스트 초기화.
        userHistoryList.Clear();
        userShootHistory.Clear();

        // Data Clear
        Game01DataPlayer.ResetTotalData();
        Game01DataUtil.DataReset();

        // 0 인덱스의 과녁을 활성화시킨다.
        GameObject goTarget = m_goTarget.transform.GetChild(m_nIndex).gameObject;
        MHGameObjectManager.ChildDisable(m_goTarget, goTarget.name);

        // 이 win 을 활성화.
        SetActive(true);

        // Waits one frame after showing the panel, and only then hides the notify page, plays the
        // beep and opens the round.
        yield return null;

        // notify page 비활성화.
        SingletonA<Game01UINotifyPage>.Instance.SetActive(false);

        // beep 사운드.
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Beep", false);

        // 타이머 시간 설정.
        Singleton<MHTime>.Instance.CountSet(0, 0, 0, SingletonA<Setting>.Instance.GetValueInt("nLimitTime"));

        // 라운드 시작.
        m_bIsRound = true;
    }

    /// <summary>
    /// 게임 객체 사격
    /// </summary>
    /// <param name="fPointX">사격한 X좌표</param>
    /// <param name="fPointY">사격한 Y좌표</param>
    /// <returns>현재 사격결과(히트, 미스)</returns>
    public string Shooting(float fPointX, float fPointY, bool show)
    {
        // 현재 객체가 비활성화되어있다면 반환.
        if (false == m_goShootPanel.activeInHierarchy)
            return null;

        // Shots are only counted while a round is running; outside a round the method returns an
        // empty string, not null.
        if (m_bIsRound)
        {
            // 박스타이머가 상단에 있을경우 하단 이동
            if (Singleton<BoxTimer>.Instance.IsUpView())
                Singleton<BoxTimer>.Instance.SetUpView(false);
        }
        else
        {
            // 현재 라운드 중이 아니면 반환
            return "";
        }

        // 클릭한 오브젝트 가져오기
        GameObject goObject = MHGameObjectManager.GetClickedObject2D(new Vector2(fPointX, fPointY), Camera.main);

        // Ratio of canvas width to screen width, used to turn screen pixels into canvas units
        // measured from the screen centre.
        float fMag = m_tfCanvas.rect.width / Screen.width;

        // 홀드 시간 설정에 따라 총알을 계속 display할 것인지 해제할 것인지
        if (show)
        {
            MHGameObjectManager.CreateGameObject(m_goBulletList, m_goBulletPrefab, new Vector2((fPointX - Screen.width / 2) * fMag, (fPointY - Screen.height / 2) * fMag));
            // The counter is only raised when a bullet object is created, so fBulletCount - 1
            // indexes the newest child of m_goBulletList.
            Game01DataPlayer.fBulletCount++;
        }

        bool isHit = false;

        // The per-target setting decides whether each shown bullet is hidden again after
        // fSoonBulletTime seconds.
        if (SingletonA<Setting>.Instance.GetValueBool("bIsSoonBullet", m_nIndex))
        {
            if(show)
                StartCoroutine(DisableBulletByTime(SingletonA<Setting>.Instance.GetValueFloat("fSoonBulletTime"), Game01DataPlayer.fBulletCount));
        }

        Text text = null;

        // text stays null when show is false, so every later write to it sits behind a show check.
        if (show)
            text = m_goBulletList.transform.GetChild((int)Game01DataPlayer.fBulletCount - 1).transform.Find("Count Text").GetComponent<Text>();

        string sResult = "";

        if (goObject == null)
        {
            if (show)
            {
                Game01DataPlayer.fMissBullet++;
                text.color = Game01DataUtil.HexToColor(Game01DataUtil.TextColor[7]);
                text.text = Game01DataPlayer.fBulletCount.ToString();
            }
            sResult = "MissA";
            isHit = false;
        }
        else
        {
            // The menu buttons are tested before TargetPlate, so a shot on a button returns an
            // empty string and is not counted as a hit or miss.
            if (goObject.name.Contains("Menu Button"))
            {
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                if(isMenuOn == false)
                {
                    // The spread animation only plays when opening; closing just flips the flag
                    // here.
                    animMenuButton.Play("MenuButton_Spread", -1, 0);
                }
                isMenuOn = !isMenuOn;

                AllUnSelectImage();
                // Opening the menu always preselects the Clear button (index 1).
                nSelectIndex = 1;
                m_goSelectImages[nSelectIndex].SetActive(true);
                
                return "";
            }
            if(goObject.name.Contains("Clear"))
            {
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                
                AllUnSelectImage();
                nSelectIndex = 1;
                m_goSelectImages[nSelectIndex].SetActive(true);

                ClearButtonAction();
                
                return "";
            }
            if (goObject.name.Contains("Back"))
            {
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);

                AllUnSelectImage();
                nSelectIndex = 0;
                m_goSelectImages[nSelectIndex].SetActive(true);

                StartCoroutine(BackButtonAction());
                
                return "";
            }
            if (goObject.name.Contains("CP"))
            {
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                
                AllUnSelectImage();
                nSelectIndex = 2;
                m_goSelectImages[nSelectIndex].SetActive(true);

                // Sets result 4 for the caller that polls Proc.
                m_nRet = 4;
                return "";
            }

            if (goObject.name.Contains("TargetPlate"))
            {
                // Back 메뉴가 나와있는 상태에서 명중하면 원위치
                if(isMenuOn)
                {
                    // A hit on the plate while the menu is open closes the menu first.
                    animMenuButton.Play("MenuButton_Back", -1, 0);
                    isMenuOn = !isMenuOn;
                }
                
                if (show)
                {
                    Game01DataPlayer.fHitBullet++;
                    text.text = Game01DataPlayer.fBulletCount.ToString();
                }
                sResult = "HitA";
                isHit = true;
            }
            else
            {
                if (show)
                {
                    Game01DataPlayer.fMissBullet++;
                    text.color = Game01DataUtil.HexToColor(Game01DataUtil.TextColor[7]);
                    text.text = Game01DataPlayer.fBulletCount.ToString();
                }
                sResult = "MissA";
                isHit = false;
            }
        }     
        if(show)
        {
            //사운드 플레이
            ShootSound(sResult);
            //명중 결과 출력
            if (SingletonA<Setting>.Instance.GetValueBool("bIsHitEffect"))
                movedText.StartMovingText(fPointX, fPointY, isHit, m_bIsRound);

            // Only shown shots go into the history used by Clear and Back.
            if (sResult.Equals("HitA"))
                userShootHistory.Add(new UserShootHistory(fPointX, fPointY, true));
            else if(sResult.Equals("MissA"))
                userShootHistory.Add(new UserShootHistory(fPointX, fPointY, false));

            CheckUsedUpAllBullet();
        }

        return sResult;
    }

    /// <summary>
    /// 총알 다 떨어짐 확인(모두 명중, 고득점)
    /// </summary>
    /// <returns></returns>
    bool CheckUsedUpAllBullet()
    {
        int nBulletCount;
        // The per-target setting decides whether the limit counts all bullets fired or only hits.
        if (SingletonA<Setting>.Instance.GetValueBool("bIsToBulletUsed", m_nIndex))
            nBulletCount = (int)Game01DataPlayer.fBulletCount;
        else
            nBulletCount = (int)Game01DataPlayer.fHitBullet;

        // 지정된 총을 다 쐈으면서, timeout이 아닐때
        if (SingletonA<Setting>.Instance.GetValueInt("nLimitBulletCount", m_nIndex)
            <= nBulletCount && !m_bTimeOut)
        {
            // notify page를 보여준다.
            m_sNotifyMessage = "GoodShoot";

            // 다음 라운드로 간다.
            StartCoroutine(RoundEnd());
            return true;
        }
        return false;
    }
    /// <summary>
    /// TimeOut 확인
    /// </summary>
    /// <returns></returns>
    IEnumerator LimitOverCheck()
    {
        // Runs for the life of the coroutine; the check only acts while m_bIsRound is true.
        do
        {
            yield return null;
            if (m_bIsRound)
            {
                System.TimeSpan stSpan = default(System.TimeSpan);
                // When the countdown reports it has run out, the round is marked as timed out and
                // ended.
                if (!Singleton<MHTime>.Instance.Count(ref stSpan, MHTime.ECountType.Up))
                {
                    m_bTimeOut = true;
                    m_sNotifyMessage = "TimeOut";
                    StartCoroutine(RoundEnd());
                }
            }
        } while (true);
    }

    /// <summary>
    /// 1 Target 종료(라운드 종료)
    /// </summary>
    /// <returns></returns>
    IEnumerator RoundEnd()
    {
        // Clears the round flag first, so shots and the timeout check stop before the capture.
        m_bIsRound = false;
        BulletAnimHide();
        // ReadPixels needs the frame to be fully rendered, so the capture waits for end of frame.
        yield return new WaitForEndOfFrame();

        // Texture map.
        int width = (int)(Screen.height / 1.7777778f);
        int height = Screen.height;
        Game01DataUtil.m_ttTexture2Ds[m_nIndex] = new Texture2D(width, height, TextureFormat.RGB24, false);

        // Screen textrue 화면 추출
        Game01DataUtil.m_ttTexture2Ds[m_nIndex].ReadPixels(new Rect((Screen.width / 2) - (Screen.height / 1.7777778f / 2),
            0, 
            Screen.height / 1.7777778f, 
            Screen.height), 0, 0);

        // Apply uploads the read pixels so the stored texture can be displayed.
        Game01DataUtil.m_ttTexture2Ds[m_nIndex].Apply();

        // 소요 시간
        float fTime = Singleton<MHTime>.Instance.GetStopWatchElapsed();
        if (m_bTimeOut)
        {
            // On timeout the recorded time is the full limit in milliseconds, so 30 gives 30000.
            fTime = SingletonA<Setting>.Instance.GetValueInt("nLimitTime") * 1000f;
            Game01DataPlayer.fTotalTime = fTime;
        }
        else
        {
            Game01DataPlayer.fTotalTime = fTime;
        }
        
        // The per-target counts are added to the totals before DataReset clears them.
        Game01DataPlayer.fTotalHitBullet += Game01DataPlayer.fHitBullet;
        Game01DataPlayer.fTotalMissBullet += Game01DataPlayer.fMissBullet;
        Game01DataPlayer.fTotalBulletCount += Game01DataPlayer.fBulletCount;

        // 데이터 리셋
        DataReset();

        // 다음 순서
        m_nIndex++;

        // 지점이 아직 남았으면.

        if (m_nRoundMaxIndex >= m_nIndex)
        {
            // next round target.
            NextRoundTargetShow();
        }
        else    // 라운드 끝났을 때
        {
            // 순서 초기화.
            m_nIndex = m_nRoundMaxIndex;

            // notify page.
            SingletonA<Game01UINotifyPage>.Instance.SetNotifyText(m_sNotifyMessage);
            SingletonA<Game01UINotifyPage>.Instance.SetActive(true);

            // 게임결과 data push.
            float fPlayTime = Game01DataPlayer.fTotalTime;

            int pushA = -99;
            float[] pushB =
            {
                pushA,
                m_nGameType - 1,
                SingletonA<Setting>.Instance.GetValueInt("nPanelty"),
                Game01DataPlayer.fTotalHitBullet,
                Game01DataPlayer.fTotalMissBullet,
                Game01DataPlayer.fTotalBulletCount,
                Game01DataPlayer.fTotalTime,
                fPlayTime,
                SingletonA<Setting>.Instance.GetValueInt("nPanelty"),
            };

            // The newest result is inserted at the front, so index 0 always holds the latest
            // round.
            Game01DataUtil.m_listPushData.Insert(0, pushB);

            // Timer 아래로 내림.
            Singleton<BoxTimer>.Instance.SetUpView(false);

            // 기록 저장
            m_nRet = 2;
        }
    }

    /// <summary>
    /// 다음 라운드 타겟 출력
    /// </summary>
    void NextRoundTargetShow()
    {
        // 라운드 재시작.
        m_bIsRound = true;

        // Needs m_nIndex of at least 1; the previous target is hidden and the current one shown.
        GameObject goTarget_01 = m_goTarget.transform.GetChild(m_nIndex - 1).gameObject;    // 이전 타겟.
        GameObject goTarget_02 = m_goTarget.transform.GetChild(m_nIndex).gameObject;           // 다음 타겟.

        goTarget_01.SetActive(false);
        goTarget_02.SetActive(true);

        // 파프리카 히트빈인 경우에는 BulletCount로 표시.
        if (SingletonA<Setting>.Instance.GetValueBool("bIsToBulletUsed", m_nIndex))
            m_nNumberOfBulletFar += (int)Game01DataPlayer.fBulletCount;
        else
            m_nNumberOfBulletFar += (int)Game01DataPlayer.fHitBullet;

        // 타이머 시간 설정.
        Singleton<MHTime>.Instance.CountSet(0, 0, 0, SingletonA<Setting>.Instance.GetValueInt("nLimitTime"));

        // notify page 비활성화.
        SingletonA<Game01UINotifyPage>.Instance.SetActive(false);
    }

    /// <summary>
    /// 최하단의 총알 사격결과 박수 제거(다시치기)
    /// </summary>
    void ClearDisaply()
    {
        Game01DataPlayer.fBulletCount = 0;
        Game01DataPlayer.fHitBullet = 0;
        Game01DataPlayer.fMissBullet = 0;
        // Clears only the current attempt's counters; totals already added by RoundEnd are kept.
        StartCoroutine(BulletDestroy());
    }

    public void OnKeypadBegan(string keys)
    {
        if (false == m_goShootPanel.activeInHierarchy)
            return;

        if (keys.CompareTo("S") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);

            if (isMenuOn)
            {
                // The S key runs the selected button: 0 for Back, 1 for Clear, 2 for CP.
                if (nSelectIndex == 0)
                {
                    StartCoroutine(BackButtonAction());
                }
                else if (nSelectIndex == 1)
                {
                    ClearButtonAction();
                }
                else if (nSelectIndex == 2)
                {
                    m_nRet = 4;
                }
            }
            else
            {
                animMenuButton.Play("MenuButton_Spread", -1, 0);
                isMenuOn = !isMenuOn;
                nSelectIndex = 1;

                AllUnSelectImage();
                m_goSelectImages[nSelectIndex].SetActive(true);
            }
        }
        if (keys.CompareTo("M") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            if (isMenuOn)
            {
                animMenuButton.Play("MenuButton_Back", -1, 0);
                isMenuOn = !isMenuOn;
            }
            return;
        }
        if (keys.CompareTo("SM") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            m_nRet = 4;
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
    /// Moves the selection left or right through the three menu buttons, wrapping at both ends;
    /// does nothing while the menu is closed.
    /// </summary>
    void SelectButton(bool up)
    {
        if (!isMenuOn)
            return;

        AllUnSelectImage();

        if (up)
        {
            nSelectIndex++;
            if (nSelectIndex > 2)
                nSelectIndex = 0;
        }
        else
        {
            nSelectIndex--;
            if (nSelectIndex < 0)
                nSelectIndex = 2;
        }

        m_goSelectImages[nSelectIndex].SetActive(true);
    }

    IEnumerator ShowHistoryData()
    {
        yield return null;
        // Reads the snapshot at m_nHistoryIndex; since Clear inserts at the front, each Back press
        // steps one attempt further into the past.
        List<UserShootHistory> shootHistory = userHistoryList[m_nHistoryIndex] as List<UserShootHistory>;
        
        float fMag = m_tfCanvas.rect.width / Screen.width;

        yield return null;

        for (int i = 0; i < shootHistory.Count; i++)
        {
            MHGameObjectManager.CreateGameObject(m_goBulletList, m_goBulletPrefab, new Vector2((shootHistory[i].x - Screen.width / 2) * fMag, (shootHistory[i].y - Screen.height / 2) * fMag));
            
            // Child i matches bullet i, because ClearDisaply removed the old bullets before this
            // runs. The counters follow the redrawn bullets, so the next shot is numbered after them.
            Game01DataPlayer.fBulletCount++;
            Text text = m_goBulletList.transform.GetChild(i).transform.Find("Count Text").GetComponent<Text>();
            text.text = (i + 1).ToString();

            // 미스결과 메시지 표시
            if (shootHistory[i].hit == false)
            {
                Game01DataPlayer.fMissBullet++;
                text.color = Game01DataUtil.HexToColor(Game01DataUtil.TextColor[7]);
            }
            else
                Game01DataPlayer.fHitBullet++;
        }

        m_nHistoryIndex++;
    }

    private void AllUnSelectImage()
    {
        for (int i = 0; i < m_goSelectImages.Length; ++i)
        {
            m_goSelectImages[i].SetActive(false);
        }
    }

    /// <summary>
    /// 다시치기 Onclick 액션
    /// </summary>
    private void ClearButtonAction()
    {
        ClearDisaply();

        // Only a non-empty attempt is saved, so clearing twice does not store an empty snapshot.
        if (userShootHistory.Count > 0)
        {
            // Undo를 위한 히스토리 리스트 데이터 추가.
            List<UserShootHistory> newList = new List<UserShootHistory>(userShootHistory);
            userHistoryList.Insert(0, newList);
        }

        // 히스토리리스트 인덱스 초기화
        m_nHistoryIndex = 0;
        // 유저가 쏜 히스토리 초기화
        userShootHistory.Clear();
    }
    /// <summary>
    /// 뒤로가기 Onclick 액션
    /// </summary>
    /// <returns></returns>
    private IEnumerator BackButtonAction()
    {
        // 히스토리가 하나이상 존재할 경우
        if (userHistoryList.Count > 0)
        {
            // 히스토리에 저장된 갯수 이상으로 뒤로가기 시도시 메뉴로 이동
            // 다시쏘기로 쏜 데이터도 히스토리 하나 추가됨.. ㅠㅠ
            if (m_nHistoryIndex < userHistoryList.Count )
            {
                // 기존 쐈던 방식으로 정리...
                ClearDisaply();

                // Redraws the chosen attempt; ClearDisaply runs first, and the redraw counts its
                // bullets again.
                StartCoroutine(ShowHistoryData());
            }
            else
            {
                // 메뉴 애니 원위치
                animMenuButton.Play("MenuButton_Default");
                isMenuOn = false;
                m_nHistoryIndex = 0;
                m_nRet = 3;
            }
        }
        else
        {
            // 메뉴 애니 원위치
            animMenuButton.Play("MenuButton_Default");
            isMenuOn = false;
            m_nRet = 3;
        }

        yield return null;
    }

    /// <summary>
    /// 버튼 디비전에서 호출됨. 값을 반환.
    /// </summary>
    /// <returns></returns>
    public int Proc()
    {
        return m_nRet;
    }

    public class UserShootHistory
    {
        public float x;
        public float y;
        public bool hit;

        public UserShootHistory(float x, float y, bool hit)
        {
            this.x = x;
            this.y = y;
            this.hit = hit;
        }
    }
}
