/*
 * Runs a timed target-shooting game on a UI panel. StartA looks up the panel's children and loads
 * prefabs and sprites, and CoStartA then runs StartGame, which resets counters, refills the life
 * and chance icons, builds the board and starts StartGameRoutine. That routine runs one Round
 * coroutine per stage. Each Round shows a countdown panel, picks the commanded plates, then waits
 * each frame for Shooting to set shootedTarget or for the stage timer to run out. Misses use up
 * chances, and running out of chances costs a life. When no lives remain, RoundEnd stores one
 * result record in Game01DataUtil.m_listPushData and sets the value Proc returns to 2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

/// <summary>
/// The shoot-stage UI. It builds the board, runs timed stages, and turns shots into hits, misses,
/// lost chances and lives. Results are stored in Game01DataPlayer and Game01DataUtil.
/// </summary>
public class GameUIShootPage : Singleton<GameUIShootPage>
{
    private string m_sNotifyMessage = "";
    /// <summary>
    /// Stage time limits in seconds, indexed by stage number minus one. Round clamps the index to
    /// the last entry, so stage 17 and every later stage get 2.0 seconds.
    /// </summary>
    private float[] roundInfoLimitTime = { 10.0f, 9.5f, 9.0f, 8.5f, 8.0f, 7.5f, 7.0f, 6.5f, 6.0f, 5.5f, 5.0f, 4.5f, 4.0f, 3.5f, 3.0f, 2.5f, 2.0f};
    /// <summary>
    /// Correct hits needed to clear each stage, indexed the same way. It has 18 entries, so stages
    /// 1 to 17 need 3 hits and stage 18 onward needs 4.
    /// </summary>
    private int[] roundInfoTargetNumber = { 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 4 };

    private GameObject goTargets;
    private Transform m_tfTargets;
    /// <summary>
    /// Slots under m_tfTargets in child order. Each slot's plate is read as its child 0, which
    /// SwapTargets replaces and CreateCommand picks from.
    /// </summary>
    List<GameObject> listGoTargets;
    /// <summary>
    /// Marker written to shootedTarget for a shot that lands on no plate. Round compares names with
    /// it to tell a shot that hit nothing from a shot on the wrong plate.
    /// </summary>
    private GameObject wrongTarget;
    private Transform tfCommand;
    private GameObject goCommandTargets;
    private Text textTimer;
    private Text textStage;
    private Animator animCommand;
    private Animator animHitCommandEffect;
    private Transform tfInfoLifeList;
    private Transform tfInfoChanceList;
    private Transform tfHitSign;
    private GameObject goPressButtonPanel;
    private Text textPressNextStage;
    private Text textPressNextTime;
    private GameObject goPressClear;
    private RectTransform rctPressTimeGage;
    private Text textPressRestStages;
    private GameObject goFailUI;

    public GameObject m_goShootPanel;
    private GameObject m_goBulletList;
    private GameObject m_goBulletPrefab; // 실제 탄착 점
    private RectTransform m_tfCanvas;
    MovedHitEFF movedText;
    /// <summary>
    /// Set only through SetLimitTime once a stage's shooting phase opens. While it is false,
    /// Shooting records nothing.
    /// </summary>
    public bool m_bIsRound;
    /// <summary>
    /// Remaining lives. It starts at the child count of tfInfoLifeList, and when it drops to n,
    /// icon n is hidden.
    /// </summary>
    int intLife;
    /// <summary>
    /// Remaining chances within the current life, tracked against tfInfoChanceList the same way
    /// lives are.
    /// </summary>
    int intChance;
    /// <summary>
    /// Value Proc returns: 0 during play and 2 once RoundEnd has stored the record. The Timer loop
    /// also ends when it reaches 2.
    /// </summary>
    int m_nRet;
    private bool isPenaltyPopUpPlaying = false;
    /// <summary>
    /// When true, RoundEnd reports nLimitTime from the settings times 1000 instead of the stopwatch
    /// reading. DataReset clears it.
    /// </summary>
    private bool m_bTimeOut;
    /// <summary>
    /// Slot of Game01DataUtil.m_ttTexture2Ds that ScreenShot writes to; StartGame resets it to 0.
    /// </summary>
    private int m_nRoundIndex;
    /// <summary>
    /// Correct hits on commanded plates over the whole game.
    /// </summary>
    private int totalRoundHitBulletCount;
    /// <summary>
    /// Failed attempts that were shots rather than timeouts.
    /// </summary>
    private int totalRoundMissBulletCount;
    /// <summary>
    /// Shots that hit no plate at all, counted in Shooting.
    /// </summary>
    private int totalMissTargetCount;

    private float timer;

    /// <summary>
    /// These three come from Setting in SetSetting: whether hit signs are shown, whether bullets
    /// hide after a delay, and that delay in seconds.
    /// </summary>
    private bool bIsHitSign;
    private bool bIsHideBullet;
    private float fHideBulletTime;
    /// <summary>
    /// Each array holds four variants. Index 0 is used for command icons and indexes 1 to 3 are
    /// picked at random for board plates.
    /// </summary>
    public Sprite[] SPRITES_CIRCLE_R, SPRITES_CIRCLE_G, SPRITES_CIRCLE_B;
    public Sprite[] SPRITES_SQUARE_R, SPRITES_SQUARE_G, SPRITES_SQUARE_B;
    public Sprite[] SPRITES_TRIANGLE_R, SPRITES_TRIANGLE_G, SPRITES_TRIANGLE_B;
    #region Targets
    const string MIS_LET_REST = "CommandAnimation_letRest";
    const string MIS_LET_SHOOT = "CommandAnimation_letShoot";
    private GameObject PREFAB_CIRCLE;
    private GameObject PREFAB_SQUARE;
    private GameObject PREFAB_TRIANGLE;
    private Color COLOR_ACTIVE;
    private Color COLOR_UNACTIVE;
    /// <summary>
    /// Full width of the countdown gage, captured in StartA so each stage can restore it and shrink
    /// it proportionally.
    /// </summary>
    private float PRESS_GAGE_WIDTH_ORIGIN;
    #endregion

    /// <summary>
    /// Stage number, starting at 1. It is also the stage count stored in the result record.
    /// </summary>
    private int curRound;
    #region 미션
    /// <summary>
    /// Plates the player must hit in the current stage. Each correct hit removes its plate, and
    /// CreateCommand refills the list.
    /// </summary>
    List<GameObject> commandedTargetList;
    #endregion
    /// <summary>
    /// Seconds left in the current stage. It is not reset between hits, so one limit covers every
    /// hit of a stage, and it is reset only when a stage starts or a life is lost.
    /// </summary>
    private float limitTimer;

    /// <summary>
    /// Hand-off from Shooting to Round. Shooting writes the plate or wrongTarget, and Round polls
    /// it each frame and sets it back to null before waiting for the next shot.
    /// </summary>
    private GameObject shootedTarget;

    /// <summary>
    /// Canvas position of the latest shot, used to place the HIT or MISS sign.
    /// </summary>
    private Vector2 lastBulletRectPosition;

    private Coroutine corTimer;
    private Coroutine corRound;
    private Coroutine corHitSign;

    /// <summary>
    /// True while a Round coroutine is running. StartGameRoutine waits on it, and StopCorRound
    /// checks it before stopping corRound. It is separate from m_bIsRound, which gates Shooting.
    /// </summary>
    private bool isRound = false;
    private bool isCorHitSign = false;

    void Update()
    {
        // Pressing Q reshuffles every plate on the board at any time.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            SwapTargets();
        }
    }
    /// <summary>
    /// Resolves every UI reference by fixed child paths under PlayerUI/ShootPanel and loads prefabs
    /// and sprites from Resources. It must run before CoStartA, because StartGame and Round use
    /// these fields directly.
    /// </summary>
    public void StartA()
    {
        Debug.Log("GameUIShootPage StartA");

        m_goShootPanel = GameObject.Find("PlayerUI").transform.Find("ShootPanel").gameObject;
        Transform tf_goShootPanel = m_goShootPanel.transform;

        m_goBulletList = tf_goShootPanel.Find("BulletList").gameObject;

        goTargets = tf_goShootPanel.Find("Target").Find("Targets").gameObject;
        m_tfTargets = tf_goShootPanel.Find("Target").Find("Targets");
        wrongTarget = tf_goShootPanel.Find("Target").Find("WrongAnswer").gameObject;


        movedText = tf_goShootPanel.Find("HIT").GetComponent<MovedHitEFF>();

        Transform infoUI = tf_goShootPanel.Find("InfoUI");
        tfCommand = infoUI.Find("Command");
        goCommandTargets = tfCommand.Find("Targets").gameObject;
        animCommand = tfCommand.GetComponent<Animator>();
        textTimer = infoUI.Find("Time").GetComponent<Text>();
        tfInfoLifeList = infoUI.Find("Life");
        tfInfoChanceList = infoUI.Find("Chance");
        textStage = tfCommand.Find("Stage").GetComponent<Text>();

        tfHitSign = infoUI.Find("HitSign");
        animHitCommandEffect = infoUI.Find("HitCommandEffect").GetComponent<Animator>();


        Transform ti_pressButtonPanel = infoUI.Find("PressButtonPanel");
        goPressButtonPanel = ti_pressButtonPanel.gameObject;
        goFailUI = tf_goShootPanel.Find("FailUI").gameObject;
        textPressNextStage = ti_pressButtonPanel.Find("NextStage").GetComponent<Text>();
        textPressNextTime = ti_pressButtonPanel.Find("NextTime").GetComponent<Text>();
        goPressClear = ti_pressButtonPanel.Find("ClearImg").gameObject;
        rctPressTimeGage = ti_pressButtonPanel.Find("ClearGage").GetComponent<RectTransform>();
        textPressRestStages = ti_pressButtonPanel.Find("RestStages").GetComponent<Text>();

        // Read from the layout once, before any stage shrinks the gage.
        PRESS_GAGE_WIDTH_ORIGIN = rctPressTimeGage.rect.width;


        PREFAB_CIRCLE = Resources.Load<GameObject>("Prefab/Game/PrefabCircle");
        PREFAB_SQUARE = Resources.Load<GameObject>("Prefab/Game/PrefabSquare");
        PREFAB_TRIANGLE = Resources.Load<GameObject>("Prefab/Game/PrefabTriangle");
        m_goBulletPrefab = Resources.Load<GameObject>("Prefab/Bullet");
        m_tfCanvas = GameObject.Find("Canvas").GetComponent<RectTransform>();

        GetSpritesFromResources();
        Debug.Log("GameUIShootPage /StartA");
    }

    /// <summary>
    /// Reads the hit-sign and bullet-hiding options; StartGame calls it so each new game picks up
    /// current settings.
    /// </summary>
    void SetSetting()
    {
        bIsHitSign = SingletonA<Setting>.Instance.GetValueBool("bIsHitEffect");
        bIsHideBullet = SingletonA<Setting>.Instance.GetValueBool("bIsSoonBullet", 0);
        fHideBulletTime = SingletonA<Setting>.Instance.GetValueFloat("fSoonBulletTime");
    }

    /// <summary>
    /// Resets all per-game state and then hands off to StartGameRoutine. It yields nothing itself,
    /// so it runs to completion in the frame it is started.
    /// </summary>
    IEnumerator StartGame()
    {
        Debug.Log("StartGame");
        SetSetting();

        m_nRet = 0;
        m_nRoundIndex = 0;
        m_bIsRound = false;
        totalRoundHitBulletCount = 0;
        totalRoundMissBulletCount = 0;
        totalMissTargetCount = 0;

        timer = 0;
        m_bTimeOut = false;

        // The layout decides how many lives and chances a game has: one per icon.
        intLife = tfInfoLifeList.childCount;
        intChance = tfInfoChanceList.childCount;

        Game01DataPlayer.bIsFail = false;

        listGoTargets = new List<GameObject>();
        #region Mission
        commandedTargetList = new List<GameObject>();
        #endregion
        goFailUI.SetActive(false);

        textPressNextStage.text = "STAGE 0";
        textPressNextTime.text = "00.00";
        goPressClear.SetActive(false);
        rctPressTimeGage.sizeDelta = new Vector2(PRESS_GAGE_WIDTH_ORIGIN, rctPressTimeGage.sizeDelta.y);
        textPressRestStages.text = "(0/0)";


        FullLife();
        FullChance();

        // Slots are collected before SwapTargets runs, since SwapTargets returns early on an empty
        // list.
        for (int i = 0; i < m_tfTargets.childCount; ++i)
        {
            listGoTargets.Add(m_tfTargets.GetChild(i).gameObject);
        }
        SwapTargets();

        // Set after the board is built. Plates receive COLOR_ACTIVE when Round calls CreateCommand
        // and ActiveAllUnactiveTarget.
        COLOR_ACTIVE = Color.white;
        COLOR_UNACTIVE = new Color(0.2f, 0.2f, 0.2f);

        movedText.StartA();
        Game01DataPlayer.ResetTotalData();
        Game01DataUtil.DataReset();
        // Clears bullet marks left from a previous game.
        StartCoroutine(BulletDestroy());
        SetActive(true);

        Singleton<MHTime>.Instance.CountSet(1, 0, 0, 0);

        StartCoroutine(StartGameRoutine());
        yield break;
    }

    // show는 애니메이션과 사운드 실행 여부
    public string Shooting(float fPointX, float fPointY, bool show)
    {
        // Either branch leaves shootedTarget non-null, which is what ends Round's countdown loop
        // early. Before the first shooting phase of a game, m_bIsRound is still false, so a shot
        // there only ends the countdown and returns an empty string, with no bullet, counter or
        // sound.
        if (m_bIsRound)
        {
            if (Singleton<BoxTimer>.Instance.IsUpView()) Singleton<BoxTimer>.Instance.SetUpView(false);
        }
        else // 타겟이 숨겨져있는 동안
        {
            shootedTarget = wrongTarget;
            return "";
        }

        Vector2 v2ClickPoint = new Vector2(fPointX, fPointY);
        // Only an object whose name contains TargetPlate counts as a hit, so any other object
        // under the point is a miss.
        GameObject clickedGO = MHGameObjectManager.GetClickedObject2D(new Vector2(fPointX, fPointY), Camera.main);

        // Maps pixels to canvas units using the width ratio, with the origin at the screen centre.
        // For example, a 1920x1080 screen and a 960-wide canvas give a ratio of 0.5, so pixel
        // (1920, 540) becomes (480, 0).
        float ratio = m_tfCanvas.rect.width / Screen.width;
        Vector2 v2RectPoint = new Vector2((fPointX - Screen.width / 2) * ratio, (fPointY - Screen.height / 2) * ratio);

        // Counted before the bullet is created, so the count doubles as the 1-based bullet number
        // passed to DisableBulletByTime.
        Game01DataPlayer.fBulletCount++;
        lastBulletRectPosition = v2RectPoint;

        if (show)
        {
            MHGameObjectManager.CreateGameObject(m_goBulletList, m_goBulletPrefab, v2RectPoint);
            if (bIsHideBullet)
                StartCoroutine(DisableBulletByTime(fHideBulletTime, Game01DataPlayer.fBulletCount));
        }

        // Shooting itself only ever returns HitH or MissB, or an empty string when shots are
        // ignored.
        string sShootType = ""; // HitH, MissB

        bool isPlateHit = false;

        if (clickedGO != null && clickedGO.name.Contains("TargetPlate"))
        {
            isPlateHit = true;
        }

        if (isPlateHit)
        {
            shootedTarget = clickedGO;
            sShootType = "HitH";
        }
        else
        {
            // A miss here is also recorded as wrongTarget, so Round treats it as a shot on no
            // plate.
            shootedTarget = wrongTarget;
            Game01DataPlayer.fMissBullet++;
            totalMissTargetCount++;

            sShootType = "MissB";
        }

        if (show)
        {
            ShootSound(sShootType);
        }

        return sShootType;
    }

    /// <summary>
    /// Stopping corRound skips the rest of Round, including its own reset of isRound, so the flag
    /// is cleared here instead.
    /// </summary>
    public void StopCorRound()
    {
        if (isRound)
        {
            StopCoroutine(corRound);
            isRound = false;
        }

        SingletonA<Game01UINotifyPage>.Instance.SetActive(false);
    }

    /// <summary>
    /// Adds each frame's duration to timer until m_nRet becomes 2.
    /// </summary>
    IEnumerator Timer()
    {
        while (m_nRet != 2)
        {
            yield return null;

            timer += Time.deltaTime;
        }
    }

    void RoundCheck()
    {

    }

    IEnumerator StartGameRoutine()
    {
        // Round turns this 1-based number into table indexes by subtracting one.
        curRound = 1;

        // Runs stages back to back while lives remain and the game is not aborted. Round clears
        // isRound when it ends, which lets this loop move on to the next stage.
        while (intLife > 0 && !Game01DataPlayer.bIsFail)
        {
            // A Round still marked as running is stopped, so only one Round at a time drives the
            // shared fields.
            if (isRound)
            {
                StopCoroutine(corRound);
            }
            // The loop ends when intLife reaches 0, when Round handles the last life, or when
            // bIsFail is set, which OnKeypadBegan does for the SM key.
            corRound = StartCoroutine(Round());
            yield return null;
            // StartCoroutine runs Round up to its first yield straight away, so isRound is already
            // true when this wait begins.
            while (isRound)
            {
                yield return null;
            }
            // 1회 진행 후 다음 정보들 끌어오기

            curRound++;
            yield return null;
        }
    }

    IEnumerator Round()
    {
        // Runs one stage in three phases: a countdown of up to 5 seconds, a shooting phase that
        // lasts until roundCount commanded plates have been hit, and a 1-second hide animation.
        // Losing the last life ends the game from inside the shooting phase.
        isRound = true;

        WaitForSeconds waitTime01 = new WaitForSeconds(0.1f);
        WaitForSeconds waitTime1 = new WaitForSeconds(1f);

        // Both indexes are clamped separately. For example, curRound 20 gives index 19, which
        // becomes 16 for the time table and 17 for the target table, so the stage has 2.0 seconds
        // and needs 4 hits.
        int limitTimeIndex = curRound - 1;
        if (limitTimeIndex >= roundInfoLimitTime.Length)
        {
            limitTimeIndex = roundInfoLimitTime.Length - 1;
        }
        int curRoundTargetNumberIndex = curRound - 1;
        if (curRoundTargetNumberIndex >= roundInfoTargetNumber.Length)
        {
            curRoundTargetNumberIndex = roundInfoTargetNumber.Length - 1;
        }
        // How many correct hits clear the stage; as many commands are created.
        int roundCount = roundInfoTargetNumber[curRoundTargetNumberIndex];

        textStage.text = "STAGE " + curRound.ToString();
        textTimer.color = Color.gray;
        animCommand.Play(MIS_LET_REST, -1, 0f);
        // Cleared so that only a shot fired after this point can end the countdown.
        shootedTarget = null;

        goPressButtonPanel.SetActive(true);
        textPressNextStage.text = string.Format("STAGE {0}", curRound);
        textPressNextTime.text = string.Format("{0:00.00}", roundInfoLimitTime[limitTimeIndex]);
        rctPressTimeGage.sizeDelta = new Vector2(PRESS_GAGE_WIDTH_ORIGIN, rctPressTimeGage.sizeDelta.y);
        // The displayed total is a fixed 25; it is not derived from the tables.
        textPressRestStages.text = string.Format("({0}/{1})", curRound, 25);

        // Counts 5 seconds down frame by frame and sets the gage width to pressTimer / 5 of the
        // full width, so 2 seconds left shows 40 percent. Any shot ends the countdown early.
        float maxPressTimer = 5f;
        float pressTimer = maxPressTimer;
        while (pressTimer > 0)
        {
            if (shootedTarget != null)
            {
                break;;
            }
            rctPressTimeGage.sizeDelta = new Vector2((pressTimer / maxPressTimer) * PRESS_GAGE_WIDTH_ORIGIN, rctPressTimeGage.sizeDelta.y);
            pressTimer -= Time.deltaTime;
            yield return null;
        }
        goPressClear.SetActive(true);

        goPressButtonPanel.SetActive(false);

        animCommand.Play(MIS_LET_SHOOT, -1, 0f);
        textTimer.color = Color.white;
        int shapeIndex = UnityEngine.Random.Range(0, 2); //3되면 사각형 허용안함
        bool[] allowShape = new bool[3];
        allowShape[shapeIndex] = true;
        // Plates are reshuffled before commands are chosen. The one-frame yield lets Unity carry
        // out the deferred Destroy calls in SwapTargets, so GetChild(0) in CreateCommand returns
        // the new plates.
        SwapTargets();
        yield return null;

        // This is always 0 here, so every commanded plate is shown at once and the type-1 branches
        // below do not run.
        int _commandType = 0; //0: 뭐든 터치해라, 1: 찾는 거 찍어라

        CreateCommand(roundCount);
        DisplayCommand(_commandType);
        ActiveAllUnactiveTarget();
        // Opens the shooting window: Shooting starts counting shots and limitTimer gets the full
        // stage limit.
        SetLimitTime(true, roundInfoLimitTime[limitTimeIndex]);

        #region 라운드별 동작

        while (roundCount > 0)
        {
            // Each pass waits for one new shot or for the timer to expire.
            shootedTarget = null;
            #region 시간이 다되거나 클릭
            while (limitTimer > 0)
            {
                if (shootedTarget != null)
                {
                    break;
                }

                limitTimer -= Time.deltaTime;

                textTimer.text = string.Format("{0:0.00}", limitTimer);
                // The timer can overshoot below zero by one frame's time, so 0.00 is shown
                // instead.
                if (limitTimer < 0)
                {
                    textTimer.text = string.Format("{0:0.00}", 0);
                }
                yield return null;
            }
            #endregion

            #region 반복문 참 거짓
            // A shot is a success only if its plate is still in commandedTargetList. A plate that
            // was already hit has been removed, so hitting it again counts as a wrong plate.
            bool isTry = false;
            bool isTimeOver = false;
            if (shootedTarget != null)
            {
                #region Hit Target
                for (int i = 0; i < commandedTargetList.Count; i++)
                {
                    if (commandedTargetList[i] == shootedTarget)
                    {
                        ChangeTargetPlateColor(shootedTarget, COLOR_UNACTIVE);
                        commandedTargetList.RemoveAt(i);
                        isTry = true;
                        break;
                    }
                }
                #endregion
            }
            else
            {
                isTry = false;
                if (limitTimer <= 0)
                {
                    isTimeOver = true;
                }
            }
            #endregion

            if (isTry)
            {

                #region 클리어 처리
                totalRoundHitBulletCount++;
                CallHitSign(true, "HIT", lastBulletRectPosition);
                HitCommandEffect(true);
                ChangeTargetPlateColor(shootedTarget, COLOR_UNACTIVE);
                // The stage clears once this reaches 0.
                roundCount--;
                shootedTarget = null;

                if (_commandType == 1)
                {
                    DisplayCommand(_commandType);
                }
                #endregion
            }
            else
            {
                #region 실패처리
                // isGameEnd means a life is lost. A timeout loses one outright, and so does a shot
                // on a plate that is not commanded. A shot on no plate costs only a chance, unless
                // it uses up the last one.
                bool isGameEnd = false;

                if (isTimeOver)
                {
                    isGameEnd = true;
                }
                else
                {
                    totalRoundMissBulletCount++;
                    CallHitSign(true, "MISS", lastBulletRectPosition);
                    // Compared by name against the no-plate marker: only wrongTarget carries that
                    // name.
                    if (!shootedTarget.name.Equals(wrongTarget.name))
                    {
                        isGameEnd = true;
                    }
                }

                HitCommandEffect(false);

                intChance--;

                // With 3 chance icons, intChance going from 3 to 2 hides icon 2, and 2 to 1 hides
                // icon 1. Going from 1 to 0 hides icon 0, resets the counter to 3 and costs a
                // life.
                if (intChance <= 0)
                {
                    if (intChance == 0)
                    {
                        tfInfoChanceList.GetChild(0).gameObject.SetActive(false);
                    }

                    intChance = tfInfoChanceList.childCount;
                    isGameEnd = true;
                }
                else
                {
                    tfInfoChanceList.GetChild(intChance).gameObject.SetActive(false);
                }

                if (isGameEnd)
                {
                    intLife--;
                    // The stage timer restarts at its full limit after every lost life, so an
                    // expired timer does not trigger another loss on the next frame.
                    SetLimitTime(true, roundInfoLimitTime[limitTimeIndex]);

                    #region 채력떨어짐 멘트 3초
                    goFailUI.SetActive(true);
                    if (intLife <= 0)
                    {
                        yield return new WaitForSeconds(3f);
                        goPressButtonPanel.SetActive(false);

                        // isRound is cleared first so the StopCorRound call inside RoundEnd does
                        // not stop this coroutine; it ends through the yield break instead.
                        isRound = false;
                        StartCoroutine(RoundEnd());
                        yield break;
                    }
                    else
                    {
                        FullChance();

                        #region 라이프 아이콘 끄기
                        // With 3 life icons, dropping to intLife 2 hides icon 2.
                        tfInfoLifeList.GetChild(intLife).gameObject.SetActive(false);
                        #endregion
                        yield return new WaitForSeconds(3f);
                        goFailUI.SetActive(false);
                    }
                    #endregion

                    // After a lost life the stage starts over: CreateCommand restores every
                    // plate's colour, picks a new full set of commands, and resets roundCount to
                    // the stage's target number.
                    CreateCommand(roundInfoTargetNumber[curRoundTargetNumberIndex]);
                    DisplayCommand(_commandType);
                    roundCount = roundInfoTargetNumber[curRoundTargetNumberIndex];
                }
                #endregion
            }
        }
        #endregion

        animCommand.Play("CommandAnimation_letHidTargett", -1, 0f);
        yield return new WaitForSeconds(1f);

        //자연스러운 화면 전환
        isRound = false;
        RoundCheck();
    }

    /// <summary>
    /// Copies a strip of the current render target into slot m_nRoundIndex. The strip is full
    /// screen height and Screen.height / 1.7777778 wide, centred horizontally. On a 1920x1080
    /// screen the texture is 607 pixels wide and the strip starts at x 656.25.
    /// </summary>
    void ScreenShot()
    {
        Game01DataUtil.m_ttTexture2Ds[m_nRoundIndex] = new Texture2D((int)(Screen.height / 1.7777778f), Screen.height, TextureFormat.RGB24, false);
        Game01DataUtil.m_ttTexture2Ds[m_nRoundIndex].ReadPixels(new Rect(Screen.width / 2 - Screen.height / 1.7777778f / 2, 0, Screen.height / 1.7777778f, Screen.height), 0, 0);
        Game01DataUtil.m_ttTexture2Ds[m_nRoundIndex].Apply();
    }

    /// <summary>
    /// Ends the game. It stops any running Round, hides the bullet animations, waits for the end of
    /// the frame, adds this game's shot counts to the totals, stores one record and finally sets
    /// m_nRet to 2.
    /// </summary>
    IEnumerator RoundEnd()
    {
        StopCorRound();
        m_bIsRound = false;
        BulletAnimHide();

        yield return new WaitForEndOfFrame();

        float time = Singleton<MHTime>.Instance.GetStopWatchElapsed();

        if (m_bTimeOut)
        {
            time = SingletonA<Setting>.Instance.GetValueInt("nLimitTime") * 1000f;
        }

        Game01DataPlayer.fTotalTime = time;
        // The current-game values are added to the totals before DataReset calls ResetNowData.
        Game01DataPlayer.fTotalHitBullet += Game01DataPlayer.fHitBullet;
        Game01DataPlayer.fTotalMissBullet += Game01DataPlayer.fMissBullet;
        Game01DataPlayer.fTotalBulletCount += Game01DataPlayer.fBulletCount;

        float totalTimer = Game01DataPlayer.fTotalTime;
        int missionType = 0;
        int sceneType = (int)MHSceneManager.SCENE_TYPE.SHOOT;
        int hitBulletCount = totalRoundHitBulletCount;
        int missBulletCount = totalRoundMissBulletCount;
        int missTargetCount = totalMissTargetCount;
        float totalBulletCount = Game01DataPlayer.fTotalBulletCount;
        float totalGameTime = Game01DataPlayer.fTotalTime;

        // Record layout, eight floats in this order: mission type, scene type, correct hits,
        // failed shots, shots on no plate, total shots, stage reached, and total time.
        float[] pushData = { missionType, sceneType, hitBulletCount, missBulletCount, missTargetCount, totalBulletCount, curRound, totalGameTime };
        DataReset();

        // Inserted at index 0, so the newest record comes first.
        Game01DataUtil.m_listPushData.Insert(0, pushData);

        // Set last, so a caller polling Proc sees 2 only after the record is stored.
        m_nRet = 2;
    }

    IEnumerator AdminEndGame()
    {
        yield return new WaitForEndOfFrame();

        SingletonA<Game01UINotifyPage>.Instance.SetNotifyText("End");
        SingletonA<Game01UINotifyPage>.Instance.SetActive(true);
    }

    public void OnKeypadBegan(string keys)
    {
        // Keys are ignored while the panel is not active in the hierarchy.
        if (!m_goShootPanel.activeInHierarchy) return;

        // SM aborts the game: it stops the stage, sets bIsFail so StartGameRoutine's loop ends,
        // stops the MHTime count and runs RoundEnd. Single-letter keys only play a button sound.
        if (keys.CompareTo("SM") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            StopCorRound();

            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            Game01DataPlayer.bIsFail = true;

            Singleton<MHTime>.Instance.StopCount();
            StartCoroutine(RoundEnd());
        }
        else if (keys.CompareTo("S") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        }
        else if (keys.CompareTo("M") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        }
        else if (keys.CompareTo("U") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        }
        else if (keys.CompareTo("D") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        }
        else if (keys.CompareTo("L") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        }
        else if (keys.CompareTo("R") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        }
        else
        {
            SingletonA<Game01UINotifyPage>.Instance.GetActive();
        }
    }

    public int Proc()
    {
        return m_nRet;
    }

    /// <summary>
    /// Walks the bullet list from its last child to its first, and calls Hide on each
    /// PrefabBulletAnim found in that child or its descendants.
    /// </summary>
    void BulletAnimHide()
    {
        Transform tfBulletList = m_goBulletList.transform;

        for (int i = tfBulletList.childCount - 1; i >= 0; --i)
        {
            // Every child, index 0 included, has its animation hidden.
            if (tfBulletList.childCount > 0)
            {
                if (tfBulletList.GetChild(i).GetComponentInChildren<PrefabBulletAnim>())
                {
                    tfBulletList.GetChild(i).GetComponentInChildren<PrefabBulletAnim>().Hide();
                }
            }
            else
            {
                return;
            }
        }
    }

    /// <summary>
    /// Removes every bullet mark; it yields one frame after doing so.
    /// </summary>
    IEnumerator BulletDestroy()
    {
        if (m_goBulletList.transform.childCount > 0)
        {
            MHGameObjectManager.AllChildDestroy(m_goBulletList);
        }
        yield return null;
    }

    /// <summary>
    /// After the given number of seconds, hides the bullet whose 1-based number is fNowBulletNumber
    /// by using it as a child index minus one, so the third shot hides child 2. This relies on each
    /// counted shot having added one child to m_goBulletList, in order.
    /// </summary>
    IEnumerator DisableBulletByTime(float time, float fNowBulletNumber)
    {
        yield return new WaitForSeconds(time);

        if (fNowBulletNumber <= Game01DataPlayer.fBulletCount && m_goBulletList.transform.childCount > 0)
        {
            m_goBulletList.transform.GetChild((int)fNowBulletNumber - 1).gameObject.SetActive(false);
        }
        yield return null;
    }

    /// <summary>
    /// Clears the timeout flag, resets the current-game data in Game01DataPlayer and removes the
    /// bullet marks.
    /// </summary>
    void DataReset()
    {
        Debug.Log("DataReset");
        m_bTimeOut = false;

        Game01DataPlayer.ResetNowData();   // 그냥 기록위해 호출하는 것

        StartCoroutine(BulletDestroy());
    }

    void ShootSound(string sType)
    {
        // HitA, HitD, HitE, HitF, HitH, MissB
        if (sType.Equals("HitA"))
        {
            SingletonA<AudioPlayer>.Instance.Play("HitA", "HitA1", false);
        }
        else if (sType.Equals("HitD"))
        {
            SingletonA<AudioPlayer>.Instance.Play("HitD", "HitD1", false);
        }
        else if (sType.Equals("HitE"))
        {
            SingletonA<AudioPlayer>.Instance.Play("HitE", "HitE1", false);
        }
        else if (sType.Equals("HitF"))
        {
            SingletonA<AudioPlayer>.Instance.Play("HitF", "HitF1", false);
        }
        else if (sType.Equals("HitH"))
        {
            SingletonA<AudioPlayer>.Instance.Play("HitH", "HitH1", false);
        }
        else if (sType.Equals("MissB"))
        {
            SingletonA<AudioPlayer>.Instance.Play("MissB", "MissB1", false);
        }
    }

    public bool GetActive()
    {
        return m_goShootPanel.activeSelf;
    }
    public void SetActive(bool bIsActive)
    {
        Debug.Log("SetActive");
        m_goShootPanel.SetActive(bIsActive);
    }
    public void Close()
    {
        SingletonA<Game01UINotifyPage>.Instance.SetActive(false);

        m_bIsRound = false;

        SetActive(false);
    }
    /// <summary>
    /// Entry point for a new game; StartA must already have run.
    /// </summary>
    public void CoStartA()
    {
        StartCoroutine(StartGame());
    }
    /// <summary>
    /// Instantiates the prefab for the given shape under the slot at _index. The name set here is a
    /// placeholder that SwapTargets overwrites. An unknown shape logs an error and returns null.
    /// </summary>
    GameObject CreateTargetPlate(int _index, string colliderType)
    {
        GameObject targetPlate = null;

        if (colliderType == "circle")
        {
            targetPlate = Instantiate(PREFAB_CIRCLE, listGoTargets[_index].transform);
            targetPlate.transform.name = "TargetPlate_" + "Green_Circle" + "_";
        }
        else if (colliderType == "square")
        {
            targetPlate = Instantiate(PREFAB_SQUARE, listGoTargets[_index].transform);
            targetPlate.transform.name = "TargetPlate_" + "Red_Square" + "_";
        }
        else if (colliderType == "triangle")
        {
            targetPlate = Instantiate(PREFAB_TRIANGLE, listGoTargets[_index].transform);
            targetPlate.transform.name = "TargetPlate_" + "Blue_Triangle" + "_";
        }
        else
        {
            Debug.LogError("colliderType is wrong");
        }

        return targetPlate;
    }

    /// <summary>
    /// Builds nine keys, one per colour r, g, b and shape circle, triangle, square, such as
    /// g_triangle, and the numbers 0 to 9, then shuffles both. Slot i gets key i mod 9 and number i
    /// mod 10, so more than nine slots repeat keys and more than ten repeat numbers. Each slot's
    /// old plate is replaced by a new one named TargetPlate_colour_shape_number, for example
    /// TargetPlate_g_triangle_7.
    /// </summary>
    void SwapTargets()
    {
        if(listGoTargets == null || listGoTargets.Count <=0)
        {
            return;
        }

        List<string> strList = new List<string>();
        for(int i =0;i< 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                string spriteName = "";
                
                if (j == 0)
                {
                    spriteName += "r";
                }
                else if (j == 1)
                {
                    spriteName += "g";
                }
                else
                {
                    spriteName += "b";
                }

                if (i == 0)
                {
                    spriteName += "_circle";
                }
                else if (i == 1)
                {
                    spriteName += "_triangle";
                }
                else
                {
                    spriteName += "_square";
                }

                strList.Add(spriteName);
            }
        }

        List<int> intList = new List<int>();
        for(int i =0;i< 10; i++)
        {
            intList.Add(i);
        }

        strList = RandomStrList(strList);
        intList = RandomIntList(intList);

        for (int i =0;i< listGoTargets.Count; i ++)
        {
            string[] selectStr = new string[3];
            // Splitting a key such as b_square gives the colour b and the shape square.
            selectStr[0] = strList[i % strList.Count].Split('_')[0];
            selectStr[1] = strList[i % strList.Count].Split('_')[1];
            selectStr[2] = intList[i % intList.Count].ToString();

            if (listGoTargets[i].transform.childCount > 0)
            {
                // Destroy takes effect only at the end of the frame, so until then the old plate
                // is still child 0 and the new plate sits after it.
                Destroy(listGoTargets[i].transform.GetChild(0).gameObject);
            }
            GameObject targetPlate = CreateTargetPlate(i, selectStr[1]);

            targetPlate.GetComponent<Image>();

            // Passing false picks a random board variant, 1 to 3.
            targetPlate.GetComponent<Image>().sprite = GetFigureSprite(selectStr[1], selectStr[0], false);
            targetPlate.GetComponent<Image>().SetNativeSize();

            targetPlate.GetComponentInChildren<Text>().text = selectStr[2];

            // This name is what DisplayCommand later splits on '_' to rebuild the command icons.
            string objName = "TargetPlate_" + selectStr[0] + "_" + selectStr[1] + "_" + selectStr[2];
            targetPlate.transform.name = objName;
        }
    }

    /// <summary>
    /// Restores every plate to COLOR_ACTIVE, then picks _number distinct slots at random and stores
    /// child 0 of each. Each pick is removed from a copied list so none repeats. Asking for more
    /// picks than there are slots empties the copy, and the index lookup then fails.
    /// </summary>
    void CreateCommand(int _number)
    {
        ActiveAllUnactiveTarget();
        commandedTargetList.Clear();
        List<GameObject> targetList = new List<GameObject>();
        // A copy is used so that removing picks leaves listGoTargets intact.
        targetList = listGoTargets.ToList<GameObject>();

        while (_number > 0)
        {
            int pickIndex = UnityEngine.Random.Range(0, targetList.Count);
            commandedTargetList.Add(targetList[pickIndex].transform.GetChild(0).gameObject);
            targetList.RemoveAt(pickIndex);
            _number--;
        }
    }

    void DisplayCommand(int type)
    {
        // With no commands the earlier display is left as it is.
        if (commandedTargetList.Count <= 0)
        {
            return;
        }

        GameObject commandedText = goCommandTargets.transform.Find("Text").gameObject;
        #region 임무표시: 사라질 모든 과녁
        // Type 0 fills command icon i from commanded plate i and shows it, so goCommandTargets
        // needs at least as many children as there are commands.
        if (type == 0)
        {
            for (int i = 0; i < commandedTargetList.Count; i++)
            {
                string[] splitedName;

                splitedName = commandedTargetList[i].name.Split('_');
                // A plate named TargetPlate_r_circle_4 splits into parts where [1] is r, [2] is
                // circle and [3] is 4.
                SetMissionCommandDisplay(goCommandTargets.transform.GetChild(i).gameObject, splitedName[1], splitedName[2], splitedName[3]);

                goCommandTargets.transform.GetChild(i).gameObject.SetActive(true);
            }
            commandedText.SetActive(false);
        }
        #endregion
        #region 임무표시: 사라질  하나의 과녁
        else if (type == 1)
        {
            for (int i = 0; i < goCommandTargets.transform.childCount-1; i++)
            {
                goCommandTargets.transform.GetChild(i).gameObject.SetActive(false);
            }

            string[] splitedName;
            splitedName = commandedTargetList[0].name.Split('_');
            commandedText.GetComponent<Text>().text = splitedName[2] + " " + splitedName[3];

            commandedText.SetActive(true);
        }
        #endregion
    }

    /// <summary>
    /// Opens or closes Shooting's window and sets the stage countdown in seconds; the default of 0
    /// leaves no time.
    /// </summary>
    void SetLimitTime(bool _isRound, float _time = 0)
    {
        m_bIsRound = _isRound;
        limitTimer = _time;
    }

    #region Hit Result
    /// <summary>
    /// Places the HIT or MISS child of tfHitSign at the shot position, measured relative to
    /// tfHitSign itself. It then drifts the sign up 25 units per second for one second and returns
    /// it to zero. A shot at (100, 50) with tfHitSign at (0, -200) starts the sign at (100, 250)
    /// and ends near (100, 275).
    /// </summary>
    IEnumerator CorHitSign(string _hitType, Vector2 _position)
    {
        isCorHitSign = true;
        Transform tfHitSignSprite = tfHitSign.Find(_hitType);
        RectTransform hitSignRect = tfHitSignSprite.GetComponent<RectTransform>();
        hitSignRect.anchoredPosition = _position - tfHitSign.GetComponent<RectTransform>().anchoredPosition;

        float distance = 25.0f;
        float deltaTimer = 1f;
        while (deltaTimer > 0)
        {
            hitSignRect.anchoredPosition += Time.deltaTime * distance * Vector2.up;

            deltaTimer -= Time.deltaTime;
            yield return null;
        }

        hitSignRect.anchoredPosition = Vector2.zero;



        isCorHitSign = false;
    }

    /// <summary>
    /// A true call starts a new drift coroutine and keeps its handle in corHitSign. A false call
    /// stops that coroutine and puts every sign back at the origin.
    /// </summary>
    void CallHitSign(bool _active, string _hitType, Vector2 _position)
    {
        if (!_active)
        {
            isCorHitSign = false;
            StopCoroutine(corHitSign);
            #region init
            foreach (Transform tfSign in tfHitSign)
            {
                tfSign.GetComponent<RectTransform>().localPosition = Vector2.zero;
            }
            #endregion
            return;
        }

        corHitSign = StartCoroutine(CorHitSign(_hitType, _position));
    }

    /// <summary>
    /// Plays the success or miss animation on the command effect from its first frame.
    /// </summary>
    void HitCommandEffect(bool _isHit)
    {
        if (_isHit)
        {
            animHitCommandEffect.Play("HitCommandEffect_goodShot", -1, 0);
        }
        else
        {
            animHitCommandEffect.Play("HitCommandEffect_miss", -1, 0);
        }
    }

    /// <summary>
    /// Sets chances to the number of chance icons and shows them all; Round calls it after each
    /// lost life that is not the last.
    /// </summary>
    void FullChance()
    {
        intChance = tfInfoChanceList.childCount;
        foreach (Transform tfChance in tfInfoChanceList)
        {
            tfChance.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Sets lives to the number of life icons and shows them all, once per game.
    /// </summary>
    void FullLife()
    {
        intLife = tfInfoLifeList.childCount;
        foreach (Transform tfLife in tfInfoLifeList)
        {
            tfLife.gameObject.SetActive(true);
        }
    }
    #endregion

    /// <summary>
    /// Tints the plate's Image and its child Text, skipping either if it is absent. COLOR_UNACTIVE,
    /// a dark grey, marks plates already hit.
    /// </summary>
    void ChangeTargetPlateColor(GameObject _target, Color _color)
    {
        var plate = _target.GetComponent<Image>();
        if (plate)
        {
            plate.color = _color;
        }
        var txt = _target.GetComponentInChildren<Text>();
        if (txt)
        {
            txt.color = _color;
        }
    }

    /// <summary>
    /// Brings every slot's plate back to COLOR_ACTIVE, undoing the grey of earlier hits.
    /// </summary>
    void ActiveAllUnactiveTarget()
    {
        for (int i = 0; i < listGoTargets.Count; i ++)
        {
            if (listGoTargets[i].transform.GetChild(0))
            {
                ChangeTargetPlateColor(listGoTargets[i].transform.GetChild(0).gameObject, COLOR_ACTIVE);
            }
        }
    }

    /// <summary>
    /// Variant 0 is reserved for command icons. Board plates get a random variant from 1 to 3,
    /// because the integer maximum of Random.Range is exclusive. The shape is lowercased but the
    /// colour is not, and an unknown shape or colour gives null.
    /// </summary>
    Sprite GetFigureSprite(string _form, string color, bool isMissionSpr)
    {
        Sprite sprite = null;

        // 미션 표시에 쓰이는 것들은 r0, g0, b0
        int randomNumber = UnityEngine.Random.Range(1,4); //1~3
        if (isMissionSpr)
        {
            randomNumber = 0;
        }

        _form = _form.ToLower();
        if (_form == "circle")
        {
            if (color == "r")
            {
                sprite = SPRITES_CIRCLE_R[randomNumber];
            }
            else if (color == "g")
            {
                sprite = SPRITES_CIRCLE_G[randomNumber];
            }
            else if (color == "b")
            {
                sprite = SPRITES_CIRCLE_B[randomNumber];
            }
        }
        else if (_form == "square")
        {
            if (color == "r")
            {
                sprite = SPRITES_SQUARE_R[randomNumber];
            }
            else if (color == "g")
            {
                sprite = SPRITES_SQUARE_G[randomNumber];
            }
            else if (color == "b")
            {
                sprite = SPRITES_SQUARE_B[randomNumber];
            }
        }
        else if (_form == "triangle")
        {
            if (color == "r")
            {
                sprite = SPRITES_TRIANGLE_R[randomNumber];
            }
            else if (color == "g")
            {
                sprite = SPRITES_TRIANGLE_G[randomNumber];
            }
            else if (color == "b")
            {
                sprite = SPRITES_TRIANGLE_B[randomNumber];
            }
        }

        return sprite;
    }

    /// <summary>
    /// Sets a command icon's sprite, native size and number. Only a triangle icon's first child is
    /// offset, by 20 units downward; circle and square put it back at zero. An unknown shape leaves
    /// the sprite null.
    /// </summary>
    void SetMissionCommandDisplay(GameObject target, string _color, string _form, string _strNumber)
    {
        Sprite spr = null;
        _form = _form.ToLower();

        if (_form == "circle")
        {
            spr = GetFigureSprite(_form, _color, true);
            target.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
        else if (_form == "square")
        {
            spr = GetFigureSprite(_form, _color, true);
            target.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
        else if (_form == "triangle")
        {
            spr = GetFigureSprite(_form, _color, true);
            target.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -20);
        }

        target.GetComponent<Image>().sprite = spr;
        target.GetComponent<Image>().SetNativeSize();
        target.GetComponentInChildren<Text>().text = _strNumber;
    }


    /// <summary>
    /// Loads four variants for each shape and colour from Resources/Image/Game, with file names
    /// built from the shape prefix, the colour letter and the variant number. Index 0 feeds command
    /// icons and 1 to 3 feed board plates.
    /// </summary>
    void GetSpritesFromResources()
    {
        SPRITES_CIRCLE_R = new Sprite[4];
        SPRITES_CIRCLE_R[0] = Resources.Load<Sprite>("Image/Game/" + "circle_r0");
        SPRITES_CIRCLE_R[1] = Resources.Load<Sprite>("Image/Game/" + "circle_r1");
        SPRITES_CIRCLE_R[2] = Resources.Load<Sprite>("Image/Game/" + "circle_r2");
        SPRITES_CIRCLE_R[3] = Resources.Load<Sprite>("Image/Game/" + "circle_r3");

        SPRITES_CIRCLE_G = new Sprite[4];
        SPRITES_CIRCLE_G[0] = Resources.Load<Sprite>("Image/Game/" + "circle_g0");
        SPRITES_CIRCLE_G[1] = Resources.Load<Sprite>("Image/Game/" + "circle_g1");
        SPRITES_CIRCLE_G[2] = Resources.Load<Sprite>("Image/Game/" + "circle_g2");
        SPRITES_CIRCLE_G[3] = Resources.Load<Sprite>("Image/Game/" + "circle_g3");

        SPRITES_CIRCLE_B = new Sprite[4];
        SPRITES_CIRCLE_B[0] = Resources.Load<Sprite>("Image/Game/" + "circle_b0");
        SPRITES_CIRCLE_B[1] = Resources.Load<Sprite>("Image/Game/" + "circle_b1");
        SPRITES_CIRCLE_B[2] = Resources.Load<Sprite>("Image/Game/" + "circle_b2");
        SPRITES_CIRCLE_B[3] = Resources.Load<Sprite>("Image/Game/" + "circle_b3");

        SPRITES_TRIANGLE_R = new Sprite[4];
        SPRITES_TRIANGLE_R[0] = Resources.Load<Sprite>("Image/Game/" + "triangle_r0");
        SPRITES_TRIANGLE_R[1] = Resources.Load<Sprite>("Image/Game/" + "triangle_r1");
        SPRITES_TRIANGLE_R[2] = Resources.Load<Sprite>("Image/Game/" + "triangle_r2");
        SPRITES_TRIANGLE_R[3] = Resources.Load<Sprite>("Image/Game/" + "triangle_r3");

        SPRITES_TRIANGLE_G = new Sprite[4];
        SPRITES_TRIANGLE_G[0] = Resources.Load<Sprite>("Image/Game/" + "triangle_g0");
        SPRITES_TRIANGLE_G[1] = Resources.Load<Sprite>("Image/Game/" + "triangle_g1");
        SPRITES_TRIANGLE_G[2] = Resources.Load<Sprite>("Image/Game/" + "triangle_g2");
        SPRITES_TRIANGLE_G[3] = Resources.Load<Sprite>("Image/Game/" + "triangle_g3");

        SPRITES_TRIANGLE_B = new Sprite[4];
        SPRITES_TRIANGLE_B[0] = Resources.Load<Sprite>("Image/Game/" + "triangle_b0");
        SPRITES_TRIANGLE_B[1] = Resources.Load<Sprite>("Image/Game/" + "triangle_b1");
        SPRITES_TRIANGLE_B[2] = Resources.Load<Sprite>("Image/Game/" + "triangle_b2");
        SPRITES_TRIANGLE_B[3] = Resources.Load<Sprite>("Image/Game/" + "triangle_b3");

        SPRITES_SQUARE_R = new Sprite[4];
        SPRITES_SQUARE_R[0] = Resources.Load<Sprite>("Image/Game/" + "squre_r0");
        SPRITES_SQUARE_R[1] = Resources.Load<Sprite>("Image/Game/" + "squre_r1");
        SPRITES_SQUARE_R[2] = Resources.Load<Sprite>("Image/Game/" + "squre_r2");
        SPRITES_SQUARE_R[3] = Resources.Load<Sprite>("Image/Game/" + "squre_r3");


        SPRITES_SQUARE_G = new Sprite[4];
        SPRITES_SQUARE_G[0] = Resources.Load<Sprite>("Image/Game/" + "squre_g0");
        SPRITES_SQUARE_G[1] = Resources.Load<Sprite>("Image/Game/" + "squre_g1");
        SPRITES_SQUARE_G[2] = Resources.Load<Sprite>("Image/Game/" + "squre_g2");
        SPRITES_SQUARE_G[3] = Resources.Load<Sprite>("Image/Game/" + "squre_g3");

        SPRITES_SQUARE_B = new Sprite[4];
        SPRITES_SQUARE_B[0] = Resources.Load<Sprite>("Image/Game/" + "squre_b0");
        SPRITES_SQUARE_B[1] = Resources.Load<Sprite>("Image/Game/" + "squre_b1");
        SPRITES_SQUARE_B[2] = Resources.Load<Sprite>("Image/Game/" + "squre_b2");
        SPRITES_SQUARE_B[3] = Resources.Load<Sprite>("Image/Game/" + "squre_b3");
    }

    /// <summary>
    /// Shuffles in place by swapping each position with a randomly chosen position anywhere in the
    /// list. It returns the same list instance it was given.
    /// </summary>
    List<string> RandomStrList(List<string> inList)
    {
        for(int i =0;i< inList.Count; i ++)
        {
            int rand = UnityEngine.Random.Range(0, inList.Count);
            string chengeStr = inList[rand];
            inList[rand] = inList[i];
            inList[i] = chengeStr;
        }

        return inList;
    }

    /// <summary>
    /// Same in-place swap shuffle as RandomStrList, for integers.
    /// </summary>
    List<int> RandomIntList(List<int> inList)
    {
        for (int i = 0; i < inList.Count; i++)
        {
            int rand = UnityEngine.Random.Range(0, inList.Count);
            int chengeInt = inList[rand];
            inList[rand] = inList[i];
            inList[i] = chengeInt;
        }

        return inList;
    }
} // end of class
