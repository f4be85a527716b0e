/*
 * Sets up the screen, sounds, UI pages and serial input, then runs a per-frame coroutine state
 * machine. The state machine moves the game between the ready page, the shoot page and the result
 * page, and quits the application at the end. Touches and keypad codes go through the same
 * handlers, whether they come from the serial interface or from mouse and keyboard in Update.
 * Those handlers first call ConnectSerialPort and then forward the input to every page, and each
 * page checks its own visibility. The pages report progress through integer Proc values that
 * CoProc polls each frame. On Windows, when MHFileManager.ProcessCheck(strProcess) holds,
 * HttpHandler play counts are read at start and written when a round starts and at the end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Game01MainScript : MonoBehaviour {

    /// <summary>
    /// Process name passed to MHFileManager.ProcessCheck here and by the result page; the
    /// HttpHandler count and upload calls run only when that check returns true.
    /// </summary>
    public static readonly string strProcess = "GPCalculate";

    public enum GAME_STATE {
        PORTOPEN = 0,
        WARNING,// = 1,
        RULES,// = 2,
        START,// = 3,
        SETTING,// = 4,
        RESULT,// = 5,
        SHOOTER, // = 6,
        WAITING, // =7
        END,
        TIMER
    }

    /// <summary>
    /// Static, so other code can read it; here Start sets PORTOPEN and CoProc does all later
    /// writes. Only PORTOPEN, SHOOTER, START, RESULT, END and WAITING are used in this class.
    /// </summary>
    public static GAME_STATE eGAME_STATE;

    /// <summary>
    /// Input gate: every input handler returns right after ConnectSerialPort while this is false.
    /// It becomes true at the end of Start and is cleared only inside FullScreenCheck.
    /// </summary>
    private bool bIsInstallBootCheck = false;

    private void Awake() {

        Screen.SetResolution(1080, 1920, true);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    private void Start() {

        // Both registered callbacks are empty; touch releases reach the pages through the serial
        // callback and through Update instead.
        Singleton<MHTouchesEvent>.Instance.SetCallbackTouchBegan(OnTouchesBegan);
        Singleton<MHTouchesEvent>.Instance.SetCallbackTouchMoved(OnTouchesMoved);

        // sound preload
        SingletonA<AudioPlayer>.Instance.Load("Etc");
        SingletonA<AudioPlayer>.Instance.Load("HitA");
        SingletonA<AudioPlayer>.Instance.Load("MissA");

        // Start an initialize
        Singleton<Game01UIShootPage>.Instance.StartA();
        Singleton<MHTime>.Instance.StartA();
        Singleton<Game01UIShooterReadyPage>.Instance.StartA();
        SingletonA<MHAlwaysOnTop>.Instance.BringWindowToTop();
        SingletonA<Setting>.Instance.Load("setting_game1");
        SingletonA<Game01UINotifyPage>.Instance.Close();
        SingletonA<Game01UIResultPage>.Instance.Close();
        Singleton<Game01UIShootPage>.Instance.Close();
        Singleton<Game01UIShooterReadyPage>.Instance.Close();

        Singleton<MHSerialInterface>.Instance.StartA();
        Singleton<MHSerialInterface>.Instance.SetCallbackTouchEnded(OnTouchesEndedPort);
        Singleton<MHSerialInterface>.Instance.SetCallbackKeypadBegan(OnKeypadBegan);
        // The config value is a percentage: 80 gives a master volume of 0.8.
        AudioListener.volume = SingletonA<Config>.Instance.GetValueInt("effectvolume") * 0.01f;
        Singleton<ConnectPanel>.Instance.StartA();

        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {

            if (MHFileManager.ProcessCheck(strProcess)) {
                Singleton<HttpHandler>.Instance.ReadCount();
                Singleton<HttpHandler>.Instance.ReadLocalData("1emag");
            }
        }

        // game state
        eGAME_STATE = GAME_STATE.PORTOPEN;
        // CoProc yields before its first check, so the ready page opens on the next frame, after
        // bIsInstallBootCheck below is already true.
        StartCoroutine(CoProc());
        
        bIsInstallBootCheck = true;
    }

    private void OnApplicationQuit() {

        Singleton<MHSerialInterface>.Instance.Release();
    }

    private void OnTouchesMoved(float x, float y) {

    }

    private void OnTouchesBegan(float x, float y) {

    }

    /// <summary>
    /// Two-argument form used by serial touches; it behaves like the three-argument overload with
    /// show fixed to true.
    /// </summary>
    private void OnTouchesEnded(float x, float y) {
        Singleton<ConnectPanel>.Instance.ConnectSerialPort();

        if (!bIsInstallBootCheck) {
            return;
        }

        if (SingletonA<Game01UINotifyPage>.Instance.GetActive()) {
            return;
        }

        Singleton<Game01UIShootPage>.Instance.Shooting(x, y, true);
        Singleton<Game01UIShooterReadyPage>.Instance.UIOnClick(x, y, true);
        SingletonA<Game01UIResultPage>.Instance.UIOnClick(x, y);
    }

    /// <summary>
    /// ConnectSerialPort runs on every release, even while input is gated. While the notify panel
    /// is visible the pages get nothing; otherwise all three pages receive the touch and each
    /// ignores it unless its own panel is active.
    /// </summary>
    private void OnTouchesEnded(float x, float y, bool show) {
        Singleton<ConnectPanel>.Instance.ConnectSerialPort();

        if (!bIsInstallBootCheck) {
            return;
        }

        if (SingletonA<Game01UINotifyPage>.Instance.GetActive()) {
            return;
        }

        Singleton<Game01UIShootPage>.Instance.Shooting(x, y, show);
        Singleton<Game01UIShooterReadyPage>.Instance.UIOnClick(x, y, show);
        SingletonA<Game01UIResultPage>.Instance.UIOnClick(x, y);
    }

    /// <summary>
    /// Serial touch y is shifted by the screen height before use; for example, y 100 on a 1920-high
    /// screen becomes 2020.
    /// </summary>
    private void OnTouchesEndedPort(float x, float y) {
        OnTouchesEnded(x, y + Screen.height);
    }

    /// <summary>
    /// "UD" and "LR" lock and unlock the cursor before the notify check, so they still act while
    /// the notify panel is shown; the other codes are then forwarded to all three pages.
    /// </summary>
    private void OnKeypadBegan(string keys) {
        Singleton<ConnectPanel>.Instance.ConnectSerialPort();

        if (!bIsInstallBootCheck) {
            return;
        }

        if (keys.Equals("UD")) {
            Singleton<ConnectPanel>.Instance.LockCursor(true);
        }
        else if (keys.Equals("LR")) {
            Singleton<ConnectPanel>.Instance.LockCursor(false);
        }


        if (SingletonA<Game01UINotifyPage>.Instance.GetActive()) {
            return;
        }

        Singleton<Game01UIShootPage>.Instance.OnKeypadBegan(keys);
        Singleton<Game01UIShooterReadyPage>.Instance.OnKeypadBegan(keys);
        SingletonA<Game01UIResultPage>.Instance.OnKeypadBegan(keys);
    }

    /// <summary>
    /// One state step per frame: the loop yields at the top, so each change takes effect on the
    /// next frame. WAITING has no branch, so after END has run once the loop only idles.
    /// </summary>
    private IEnumerator CoProc() {
        while (true) {
            yield return null;
          
            // show Game Rule
            if (eGAME_STATE == GAME_STATE.PORTOPEN) {

                Singleton<Game01UIShooterReadyPage>.Instance.StartShow();

                eGAME_STATE = GAME_STATE.SHOOTER;
            }
            else if (eGAME_STATE == GAME_STATE.SHOOTER) {

                // Ready page results: 0 keeps waiting, 1 starts a round through CoStartA, 2 ends
                // the game, and 3 activates the shoot page directly without CoStartA.
                int proc = Singleton<Game01UIShooterReadyPage>.Instance.Proc();
                if (proc == 0) { //wait

                    // While waiting, a false return from the MHTime up-count ends the game.
                    if (!Singleton<MHTime>.Instance.Count(MHTime.ECountType.Up)) {
                        eGAME_STATE = GAME_STATE.END;
                    }
                }
                else if (proc == 1) { //ready

                    Singleton<Game01UIShooterReadyPage>.Instance.Close();
                    Singleton<Game01UIShootPage>.Instance.CoStartA();

                    // On Windows with the process check true, each round start writes a count of
                    // 1, and a negative playCount afterwards ends the game instead of starting
                    // play; every other path goes to START.
                    if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {

                        if (MHFileManager.ProcessCheck(strProcess)) {
                            Singleton<HttpHandler>.Instance.WriteCount(1);

                            if (Singleton<HttpHandler>.Instance.playCount < 0) {
                                eGAME_STATE = GAME_STATE.END;
                            }
                            else {
                                eGAME_STATE = GAME_STATE.START;
                            }
                        }
                        else {
                            eGAME_STATE = GAME_STATE.START;
                        }
                    }
                    else {
                        eGAME_STATE = GAME_STATE.START;
                    }
                }
                else if (proc == 2) { // Result

                    eGAME_STATE = GAME_STATE.END;
                }
                else if (proc == 3) { // check 해제 강제충돌오류발생으로 추가 19.10.25

                    eGAME_STATE = GAME_STATE.START;
                    Singleton<Game01UIShooterReadyPage>.Instance.Close();
                    Singleton<Game01UIShootPage>.Instance.SetActive(true);
                }
            }    
            // show Game page
            else if (eGAME_STATE == GAME_STATE.START) {

                int proc = Singleton<Game01UIShootPage>.Instance.Proc();

                // Shoot page result 2 ends the round (its notice shows for 2 s, then the result
                // page opens), 3 returns to the ready page for another round and 4 ends the game.
                if (proc == 2) {

                    // This wait suspends the whole coroutine, so no page result is polled during
                    // these two seconds.
                    yield return new WaitForSeconds(2f);

                    Singleton<Game01UIShootPage>.Instance.Close();
                    // Argument 0 makes the result page upload from row 0 of
                    // Game01DataUtil.m_listPushData.
                    SingletonA<Game01UIResultPage>.Instance.StartA(0);

                    eGAME_STATE = GAME_STATE.RESULT;
                }
                else if (proc == 3) {

                    Singleton<Game01UIShootPage>.Instance.Close();
                    Singleton<Game01UIShooterReadyPage>.Instance.StartShow();

                    eGAME_STATE = GAME_STATE.SHOOTER;
                }
                else if (proc == 4) {

                    eGAME_STATE = GAME_STATE.END;
                }
            }
            // show result
            else if (eGAME_STATE == GAME_STATE.RESULT) {

                int proc = SingletonA<Game01UIResultPage>.Instance.Proc();

                // Agree goes back to the ready page for another round; Home ends the game.
                if (proc == 1) {

                    SingletonA<Game01UIResultPage>.Instance.Close();
                    Singleton<Game01UIShooterReadyPage>.Instance.StartShow();

                    eGAME_STATE = GAME_STATE.SHOOTER;
                }
                else if (proc == 2) {

                    eGAME_STATE = GAME_STATE.END;
                }
            }
            else if (eGAME_STATE == GAME_STATE.END) {

                // A count is written here only when playCount is exactly 0; the state then moves
                // to WAITING before AppManager.Quit, so this branch runs once.
                if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {

                    if (MHFileManager.ProcessCheck(strProcess) && Singleton<HttpHandler>.Instance.playCount == 0) {
                        Singleton<HttpHandler>.Instance.WriteCount(1);
                    }
                }

                eGAME_STATE = GAME_STATE.WAITING;
                AppManager.Quit();
            }
        }
    }

    /// <summary>
    /// Mouse release feeds the same touch path with show false. The key checks form one else-if
    /// chain, so at most one code is sent per frame, with the arrows checked first.
    /// </summary>
    private void Update() {

        if (Input.GetKeyUp(KeyCode.Mouse0)) {

            Vector3 pos = Input.mousePosition;
            OnTouchesEnded(pos.x, pos.y, false);
        }

        // up
        if (Input.GetKeyDown(KeyCode.UpArrow)) {
            OnKeypadBegan("U");
        }
        // down
        else if (Input.GetKeyDown(KeyCode.DownArrow)) {
            OnKeypadBegan("D");
        }
        // left
        else if (Input.GetKeyDown(KeyCode.LeftArrow)) {
            OnKeypadBegan("L");
        }
        // right
        else if (Input.GetKeyDown(KeyCode.RightArrow)) {
            OnKeypadBegan("R");
        }
        // select KeyCode.Return
        else if (Input.GetKeyDown(KeyCode.Return)) {
            OnKeypadBegan("S");
        }
        // back KeyCode.Comma
        else if (Input.GetKeyDown(KeyCode.Comma)) {
            OnKeypadBegan("M");
        }
        // menu call
        else if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl)) {
            OnKeypadBegan("SM");
        }
        else if (Input.GetKeyDown(KeyCode.LeftShift)) {
            Singleton<ConnectPanel>.Instance.LockCursor(false);
        }
    }

    /// <summary>
    /// Closes the input gate for three seconds, plus a further half-second step when
    /// MHFileManager.CreateFile is true, and then reopens it.
    /// </summary>
    private IEnumerator FullScreenCheck() {
        yield return new WaitForSeconds(3f);
        bIsInstallBootCheck = false;

        if (MHFileManager.CreateFile) {
            Singleton<NativeInternaluart>.Instance.FullScreenCheck();
            yield return new WaitForSeconds(0.5f);
            SingletonA<InputDisplay>.Instance.Clear();
        }

        bIsInstallBootCheck = true;
    }
}
