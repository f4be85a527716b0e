/*
 * Runs a launcher as a state machine that advances one step per frame. Awake sets the screen and a
 * platform code, and Start sets up configuration, audio, the page singletons and the touch, serial
 * and keypad callbacks, then starts CoProc. CoProc reads the static eGAME_STATE on each pass,
 * polls the matching page's Proc() and switches pages based on the returned code, along the path
 * boot, warning, command post, settings. Touch, serial and keyboard input end up in OnTouchesEnded
 * or OnKeypadBegan, which pass it to the page for the current state once FullScreenCheck has
 * waited three seconds. OnApplicationFocus reconnects or drops the serial link as focus changes.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class LauncherMainScript : MonoBehaviour
{
    /// <summary>
    /// Current launcher state. It is public and static, so any code can read or change it. CoProc
    /// reads it on every pass, and both input handlers use it to choose which page receives input.
    /// </summary>
    public static GAME_STATE eGAME_STATE;
    /// <summary>
    /// Platform code set in Awake: "0" on Android, "1" on the Windows player or editor. It stays
    /// null on any other platform.
    /// </summary>
    public static string strOS;
    /// <summary>
    /// Seconds counted on Android since the last cache drop. Update resets it to 0 once it reaches
    /// 3600, which is one hour.
    /// </summary>
    private float cleanTime;
    /// <summary>
    /// Becomes true at the end of Start. Until then OnApplicationFocus does nothing, so focus
    /// events during startup never touch the serial link.
    /// </summary>
    bool bIsRunLauncher = false;
    /// <summary>
    /// Input gate for OnTouchesEnded and OnKeypadBegan, which return at once while it is false.
    /// FullScreenCheck sets it true three seconds after Start.
    /// </summary>
    private bool bIsInstallBootCheck = false;
    /// <summary>
    /// Unity runs Awake before this script's Start, so the resolution and strOS are already set
    /// when the pages initialize.
    /// </summary>
    void Awake()
    {
        // Requests 1080x1920 portrait in full screen. A sleepTimeout of -1 equals
        // SleepTimeout.NeverSleep, which keeps the display from dimming.
        Screen.SetResolution(1080, 1920, true);
        Screen.sleepTimeout = -1;

        if (Application.platform == RuntimePlatform.Android)
        {
            // The 30 fps cap applies only on Android; other platforms keep Unity's default frame
            // rate.
            Application.targetFrameRate = 30;
            strOS = "0";
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            strOS = "1";
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        // The configs must load first, because the boot page's StartA reads Config "type" to
        // choose its title sprite.
        SingletonA<Config>.Instance.Load();
        SingletonA<ATSConfig>.Instance.Load();

        // StartA
        Singleton<LauncherUIBootPage>.Instance.StartA();
        // Every page's StartA runs before any page is closed or shown. The boot page's StartA
        // looks up the panel and images that its Close and StartShow use later.
        Singleton<LauncherUIWarningPage>.Instance.StartA();
        Singleton<LauncherUIMasterCommand>.Instance.StartA();
        Singleton<LauncherUICommandPost>.Instance.StartA();
        Singleton<LauncherUISettingPage>.Instance.StartA();
        Singleton<LauncherUISensorPage>.Instance.StartA();
        Singleton<LauncherUIUpdatePage>.Instance.StartA();
        Singleton<LauncherUINoticePage>.Instance.StartA();
        Singleton<LauncherUIProductPage>.Instance.StartA();

        Singleton<MHTime>.Instance.StartA();

        SingletonA<AudioPlayer>.Instance.Load("Etc");
        SingletonA<AudioPlayer>.Instance.Load("MissA");


        // Register Callback
        Singleton<MHTouchesEvent>.Instance.SetCallbackTouchBegan(OnTouchesBegan);
        // Only the touch-ended callback does any work; the began and moved handlers are empty.
        Singleton<MHTouchesEvent>.Instance.SetCallbackTouchEnded(OnTouchesEnded);
        Singleton<MHTouchesEvent>.Instance.SetCallbackTouchMoved(OnTouchesMoved);

        Singleton<PackageManager>.Instance.StartA();

        // UI Action
        Singleton<LauncherUIBootPage>.Instance.Close();
        // Every page is closed after initialization, so nothing is visible until CoProc opens the
        // boot page.
        Singleton<LauncherUISettingPage>.Instance.Close();
        Singleton<LauncherUISensorPage>.Instance.Close();
        Singleton<LauncherUIWarningPage>.Instance.Close();
        Singleton<LauncherUIMasterCommand>.Instance.Close();
        Singleton<LauncherUICommandPost>.Instance.Close();
        Singleton<LauncherUIUpdatePage>.Instance.Close();
        Singleton<LauncherUINoticePage>.Instance.Close();
        Singleton<LauncherUIProductPage>.Instance.Close();

        // Start      
        Singleton<MHSerialInterface>.Instance.StartA();

        // Register Callback
        Singleton<MHSerialInterface>.Instance.SetCallbackTouchEnded(OnTouchesEndedPort);
        // Serial taps are routed through OnTouchesEndedPort, which shifts y before the normal
        // routing.
        Singleton<MHSerialInterface>.Instance.SetCallbackKeypadBegan(OnKeypadBegan);

        // PORTOPEN: the ports are open; CoProc moves on to BOOTNETWORKCHK on its first pass.
        eGAME_STATE = GAME_STATE.PORTOPEN;

        // This call must come after the boot page's Close above, because Close sets the serial
        // JSON callback to null and would undo an earlier registration.
        Singleton<LauncherUIBootPage>.Instance.SetCallbackJsonData();


        // CoProc and FullScreenCheck run side by side on this MonoBehaviour, so input stays gated
        // for the first three seconds of the state machine.
        StartCoroutine(CoProc());
        StartCoroutine(FullScreenCheck());

        Resources.UnloadUnusedAssets();
        // Turns on focus handling only after every singleton above has been initialized.
        bIsRunLauncher = true;

        if (Application.platform == RuntimePlatform.Android)
        {
            // Drops the Android caches once at startup; Update repeats this every hour.
            Singleton<PackageManager>.Instance.AndroidDropCaches();
        }
    }
    void OnApplicationQuit()
    {
        // Release runs only on platforms other than Android.
        if (Application.platform != RuntimePlatform.Android)
        {
            Singleton<MHSerialInterface>.Instance.Release();  // if missing close port.. android process
        }
    }
    void OnTouchesMoved(float x, float y)
    {
    }
    void OnTouchesBegan(float x, float y)
    {
    }

    /// <summary>
    /// Passes a finished tap to the page that matches eGAME_STATE. The tap is dropped before the
    /// three-second gate opens, while the update page is active, and in states that have no case
    /// here, such as PORTOPEN, BOOT or END.
    /// </summary>
    void OnTouchesEnded(float x, float y)
    {
        if (!bIsInstallBootCheck)
            return;

        if (Singleton<LauncherUIUpdatePage>.Instance.GetActive())
            return;

        switch (eGAME_STATE)
        {
            case LauncherMainScript.GAME_STATE.WARNING:
                Singleton<LauncherUIWarningPage>.Instance.UIOnClick(x, y);
                break;
            case LauncherMainScript.GAME_STATE.PRODUCT:
                Singleton<LauncherUIProductPage>.Instance.UIOnClick(x, y);
                break;
            case LauncherMainScript.GAME_STATE.COMMANDPOST:
                Singleton<LauncherUICommandPost>.Instance.UIOnClick(x, y);
                break;
            case LauncherMainScript.GAME_STATE.SETTING:
                {
                    // In SETTING, a tap reaches GameSettingPage only while the setting page's
                    // _nPage is 0; other values swallow the tap.
                    if (Singleton<LauncherUISettingPage>.Instance._nPage == 0)
                    {
                        Singleton<GameSettingPage>.Instance.UIOnClick(x, y);
                    }
                }
                break;
            case LauncherMainScript.GAME_STATE.SENSORCHECK:
                Singleton<LauncherUISensorPage>.Instance.UIOnClick(x, y);
                break;
            case LauncherMainScript.GAME_STATE.NOTICE:
                Singleton<LauncherUINoticePage>.Instance.UIOnClick(x, y);
                break;
            case LauncherMainScript.GAME_STATE.MASTERCOMMAND:
                Singleton<LauncherUIMasterCommand>.Instance.UIOnClick(x, y);
                break;
        }
    }

    /// <summary>
    /// Serial taps are shifted up by Screen.height before routing. For example, on a
    /// 1920-pixel-high screen a serial tap at (100, 200) is routed as (100, 2120).
    /// </summary>
    void OnTouchesEndedPort(float x, float y)
    {
        OnTouchesEnded(x, y + Screen.height);
    }

    /// <summary>
    /// Uses the same gates and state routing as OnTouchesEnded and passes the key string on
    /// unchanged, including the codes that Update builds from the keyboard.
    /// </summary>
    void OnKeypadBegan(string keys)
    {
        if (!bIsInstallBootCheck)
            return;
        if (Singleton<LauncherUIUpdatePage>.Instance.GetActive())
            return;

        switch (eGAME_STATE)
        {
            case LauncherMainScript.GAME_STATE.WARNING:
                Singleton<LauncherUIWarningPage>.Instance.OnKeypadBegan(keys);
                break;
            case LauncherMainScript.GAME_STATE.PRODUCT:
                Singleton<LauncherUIProductPage>.Instance.OnKeypadBegan(keys);
                break;
            case LauncherMainScript.GAME_STATE.COMMANDPOST:
                Singleton<LauncherUICommandPost>.Instance.OnKeypadBegan(keys);
                break;
            case LauncherMainScript.GAME_STATE.SETTING:
                {
                    if (Singleton<LauncherUISettingPage>.Instance._nPage == 0)
                    {
                        Singleton<GameSettingPage>.Instance.OnKeypadBegan(keys);
                    }
                }
                break;
            case LauncherMainScript.GAME_STATE.SENSORCHECK:
                Singleton<LauncherUISensorPage>.Instance.OnKeypadBegan(keys);
                break;
            case LauncherMainScript.GAME_STATE.NOTICE:
                Singleton<LauncherUINoticePage>.Instance.OnKeypadBegan(keys);
                break;
            case LauncherMainScript.GAME_STATE.MASTERCOMMAND:
                Singleton<LauncherUIMasterCommand>.Instance.OnKeypadBegan(keys);
                break;
        }

    }

    /// <summary>
    /// Loops forever and yields one frame before each pass, so a state change takes effect on the
    /// next frame. Pages report back through Proc(): 0 and unlisted values keep the current state,
    /// 1 usually moves forward, and in most states 2 sets END, which quits on the following pass.
    /// </summary>
    IEnumerator CoProc()
    {
        while (true)
        {
            yield return null;
            // PORTOPEN falls through to BOOTNETWORKCHK in the same pass, because the next test is
            // a separate if rather than an else-if.
            if (eGAME_STATE == LauncherMainScript.GAME_STATE.PORTOPEN)
                eGAME_STATE = LauncherMainScript.GAME_STATE.BOOTNETWORKCHK;
            if (eGAME_STATE == LauncherMainScript.GAME_STATE.BOOTNETWORKCHK)
            {
                Singleton<LauncherUIBootPage>.Instance.SetActive(true);

                // The network check runs as its own coroutine and is not awaited. Its result
                // reaches the boot page's bIsInternet whenever the request finishes, within the
                // 10-second timeout.
                StartCoroutine(Singleton<LauncherUIBootPage>.Instance.CoNetCheck());
                Singleton<LauncherUIBootPage>.Instance.SetVerText();

                // This wait pauses CoProc itself, so no state is handled during that second. Both
                // branches below replace BOOTNETWORKCHK, so this block runs only once.
                yield return new WaitForSeconds(1f);

                Singleton<LauncherUIBootPage>.Instance.CheckSensorType();

                // When ATSConfig "checkFile" is true, the boot page is shown directly. Otherwise
                // the product page opens for registration and the boot panel is hidden.
                if (SingletonA<ATSConfig>.Instance.GetValueBool("checkFile"))
                {                    
                    eGAME_STATE = LauncherMainScript.GAME_STATE.BOOT;                    

                    Singleton<LauncherUIBootPage>.Instance.StartShow();

                    Debug.LogError($"{SingletonA<ATSConfig>.Instance.GetValueBool("checkPass")}");
                    // LoopLoginCheck starts only when "checkPass" is also true.
                    if (SingletonA<ATSConfig>.Instance.GetValueBool("checkPass"))
                    {
                        Singleton<LauncherUIProductPage>.Instance.LoopLoginCheck();
                    }
                }
                else
                {
                    eGAME_STATE = LauncherMainScript.GAME_STATE.PRODUCT;

                    Singleton<LauncherUIBootPage>.Instance.SetActive(false);
                    Singleton<LauncherUIProductPage>.Instance.StartShow(true, false);
                    Singleton<LauncherUIProductPage>.Instance.ProductRegister(true);
                }
            }
            else if (eGAME_STATE == LauncherMainScript.GAME_STATE.PRODUCT)
            {
                // Product page codes: 1 moves to the boot page, 2 quits, and 3 opens settings with
                // NONE passed as the state argument.
                int nRet = Singleton<LauncherUIProductPage>.Instance.Proc();
                if(nRet == 1)
                {
                    eGAME_STATE = LauncherMainScript.GAME_STATE.BOOT;
                    Singleton<LauncherUIProductPage>.Instance.Close();
                    Singleton<LauncherUIBootPage>.Instance.StartShow();
                    
                }             
                else if(nRet == 2)
                {
                    eGAME_STATE = LauncherMainScript.GAME_STATE.END;
                }
                else if (nRet == 3)
                {
                    eGAME_STATE = LauncherMainScript.GAME_STATE.SETTING;
                    Singleton<LauncherUIProductPage>.Instance.Close();
                    Singleton<LauncherUISettingPage>.Instance.SetActive(true, LauncherMainScript.GAME_STATE.NONE);
                }
            }
            else if (eGAME_STATE == LauncherMainScript.GAME_STATE.BOOT)
            {
                // The boot page's Proc returns 0 until its five-second progress coroutine ends and
                // then returns 1, which moves to WARNING.
                int nRet = Singleton<LauncherUIBootPage>.Instance.Proc();
                switch (nRet)
                {
                    case 1:
                        eGAME_STATE = LauncherMainScript.GAME_STATE.WARNING;
                        Singleton<LauncherUIBootPage>.Instance.Close();
                        Singleton<LauncherUIWarningPage>.Instance.StartShow();
                        break;
                    case 2:
                        // GameApp quit
                        eGAME_STATE = LauncherMainScript.GAME_STATE.END;
                        break;
                }
            }
            else if (eGAME_STATE == LauncherMainScript.GAME_STATE.WARNING)
            {
                int nRet = Singleton<LauncherUIWarningPage>.Instance.Proc();
                switch (nRet)
                {
                    case 1:
                        eGAME_STATE = LauncherMainScript.GAME_STATE.COMMANDPOST;
                        Singleton<LauncherUIWarningPage>.Instance.Close();
                        Singleton<LauncherUICommandPost>.Instance.StartShow();
                        break;
                    case 2:
                        // GameApp quit
                        eGAME_STATE = LauncherMainScript.GAME_STATE.END;
                        break;
                }
            }
            else if (eGAME_STATE == LauncherMainScript.GAME_STATE.COMMANDPOST)
            {
                int nRet = Singleton<LauncherUICommandPost>.Instance.Proc();
                switch (nRet)
                {
                    case 1:
                        eGAME_STATE = LauncherMainScript.GAME_STATE.SETTING;
                        Singleton<LauncherUICommandPost>.Instance.Close();
                        Singleton<LauncherUISettingPage>.Instance.StartShow();
                        break;
                    case 2:
                        // GameApp quit
                        eGAME_STATE = LauncherMainScript.GAME_STATE.END;
                        break;
                    // Code 10 only hides the command post without closing it, so MASTERCOMMAND's
                    // code 2 can show it again with SetActive(true).
                    case 10:
                        eGAME_STATE = LauncherMainScript.GAME_STATE.MASTERCOMMAND;
                        Singleton<LauncherUICommandPost>.Instance.SetActive(false);
                        break;
                }
            }
            else if (eGAME_STATE == LauncherMainScript.GAME_STATE.MASTERCOMMAND)
            {
                int nRet = Singleton<LauncherUIMasterCommand>.Instance.Proc();
                switch (nRet)
                {
                    case 2:
                        eGAME_STATE = LauncherMainScript.GAME_STATE.COMMANDPOST;
                        Singleton<LauncherUIMasterCommand>.Instance.Close();
                        Singleton<LauncherUICommandPost>.Instance.SetActive(true);
                        break;
                }
            }
            else if (eGAME_STATE == LauncherMainScript.GAME_STATE.SETTING)
            {
                int nRet = Singleton<LauncherUISettingPage>.Instance.Proc();
                switch (nRet)
                {
                    case 1:
                        // GameApp OK
                        eGAME_STATE = LauncherMainScript.GAME_STATE.COMMANDPOST;
                        Singleton<LauncherUISettingPage>.Instance.Close();
                        Singleton<LauncherUICommandPost>.Instance.SetActive(true);
                        break;
                    case 2:
                        // GameApp quit
                        eGAME_STATE = LauncherMainScript.GAME_STATE.END;
                        break;
                    case 3:
                        // 센서 체크
                        eGAME_STATE = LauncherMainScript.GAME_STATE.SENSORCHECK;
                        Singleton<LauncherUISettingPage>.Instance.Close();
                        Singleton<LauncherUISensorPage>.Instance.StartShow();
                        break;
                    // Codes 11 and 12 both go back to PRODUCT. They differ only in the argument
                    // passed to ProductRegister, and both reset the setting page with SetProc(0).
                    case 11:
                        eGAME_STATE = LauncherMainScript.GAME_STATE.PRODUCT;
                        Singleton<LauncherUISettingPage>.Instance.SetActive(false, LauncherMainScript.GAME_STATE.NONE);
                        Singleton<LauncherUIProductPage>.Instance.StartShow(true, true);
                        Singleton<LauncherUIProductPage>.Instance.ProductRegister(true);
                        Singleton<LauncherUISettingPage>.Instance.SetProc(0);
                        break;
                    case 12:
                        eGAME_STATE = LauncherMainScript.GAME_STATE.PRODUCT;
                        Singleton<LauncherUISettingPage>.Instance.SetActive(false, LauncherMainScript.GAME_STATE.NONE);
                        Singleton<LauncherUIProductPage>.Instance.StartShow(true, true);
                        Singleton<LauncherUIProductPage>.Instance.ProductRegister(false);
                        Singleton<LauncherUISettingPage>.Instance.SetProc(0);
                        break;
                }
            }
            else if (eGAME_STATE == LauncherMainScript.GAME_STATE.SENSORCHECK)
            {
                int nRet = Singleton<LauncherUISensorPage>.Instance.Proc();
                switch (nRet)
                {
                    case 1:
                        eGAME_STATE = LauncherMainScript.GAME_STATE.SETTING;
                        Singleton<LauncherUISensorPage>.Instance.Close();
                        Singleton<LauncherUISettingPage>.Instance.SetActive(true, LauncherMainScript.GAME_STATE.NONE);
                        // After a sensor check, the settings page is reopened and GameSettingPage
                        // is reactivated as well.
                        Singleton<GameSettingPage>.Instance.SetActive();
                        break;
                }
            }
            else if (eGAME_STATE == LauncherMainScript.GAME_STATE.RUNAPP)
            {
                // RUNAPP and END both move to WAITING, which no branch handles, so CoProc then
                // idles. END changes state before AppManager.Quit, so Quit is called only once.
                eGAME_STATE = LauncherMainScript.GAME_STATE.WAITING;
            }
            else if (eGAME_STATE == LauncherMainScript.GAME_STATE.END)
            {
                eGAME_STATE = LauncherMainScript.GAME_STATE.WAITING;
                AppManager.Quit();
            }
            else if (eGAME_STATE == LauncherMainScript.GAME_STATE.NOTICE)
            {
                int nRet = Singleton<LauncherUINoticePage>.Instance.Proc();
                switch (nRet)
                {
                    case 0:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// When focus returns, only COMMANDPOST and MASTERCOMMAND restore the serial link: on Android
    /// through PackageManager.SerialConnect, elsewhere by reactivating MHSerialInterface. The input
    /// display is then cleared and a package check is scheduled. When focus is lost, Android
    /// disconnects serial in every state except PRODUCT.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (bIsRunLauncher == true)
        {
            if (focus == true)
            {
                if (eGAME_STATE == GAME_STATE.COMMANDPOST || eGAME_STATE == GAME_STATE.MASTERCOMMAND)
                {
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        Singleton<PackageManager>.Instance.SerialConnect();
                    }
                    else
                    {
                        Singleton<MHSerialInterface>.Instance.SetActive(true); // android process is destory.. so missing..                    
                    }

                    SingletonA<InputDisplay>.Instance.Clear();

                    Singleton<LauncherUICommandPost>.Instance.DelayPackageCheck(false, null);
                }
            }
            else
            {
                if(eGAME_STATE != GAME_STATE.PRODUCT && Application.platform == RuntimePlatform.Android)
                {
                    Singleton<PackageManager>.Instance.SerialDisconnect();
                }
                
            }
        }
    }

    /// <summary>
    /// Opens the input gate three seconds after Start; until then OnTouchesEnded and OnKeypadBegan
    /// ignore all input.
    /// </summary>
    IEnumerator FullScreenCheck()
    {
        // OSX top menu bar
        yield return new WaitForSeconds(3f);
        bIsInstallBootCheck = false;
        bIsInstallBootCheck = true;
    }

    /// <summary>
    /// On Android, this counts time for the hourly cache drop and treats a mouse-button release as
    /// a tap. On every platform, keyboard keys are turned into keypad codes.
    /// </summary>
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The check runs before deltaTime is added, so the drop happens on the first frame
            // after the total has passed 3600 seconds.
            if (cleanTime >= 3600) //3600
            {
                cleanTime = 0;
                Singleton<PackageManager>.Instance.AndroidDropCaches();
            }

            cleanTime += Time.deltaTime;

            // Mouse releases are routed here only on Android.
            if (Input.GetKeyUp(KeyCode.Mouse0))
            {
                OnTouchesEnded(Input.mousePosition.x, Input.mousePosition.y);
            }
        }

        // The else-if chain sends at most one code per frame, and the arrow keys and Return take
        // priority over the Control keys. Shift+Alt+Ctrl ("SLR") is tested before Alt+Ctrl ("SM")
        // and plain Ctrl ("M"), because pressing Ctrl with the other keys held would also match
        // the shorter tests.
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            OnKeypadBegan("U");
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            OnKeypadBegan("D");
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            OnKeypadBegan("L");
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            OnKeypadBegan("R");
        }
        else if (Input.GetKeyDown(KeyCode.Return))
        {
            OnKeypadBegan("S");
        }
        else if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.LeftControl))
        {
            OnKeypadBegan("SLR");
        }
        else if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.LeftControl))
        {
            OnKeypadBegan("SM");
        }
        else if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            OnKeypadBegan("M");
        }

    }
}
public class QwertyKeyboard : MonoBehaviour
{
    public int nKeyType; // 0 한쿨 : 1 숫자 : 2 특수문자
    public int nKeySelectIndex; // 입력된 키.
    public string GetKey()
    {
        return "";
    }
    public bool UIOnClick(float x, float y)
    {
        return false;
    }
    public void OnKeypadBegan(string keys)
    {
    }
}
