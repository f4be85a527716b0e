/*
 * Runs a settings panel for play time, shot count and hit effect, driven by touch or by keypad
 * codes. A selection index from 0 to 3 picks the play-time row, the shot-count row, the hit-effect
 * row or the save button. The selected row's text takes the highlight color, and the save button
 * shows its select image when it is selected. Edits stay in the panel's input fields and toggle
 * until save is chosen, which writes them to the Setting store and saves it. The page reports
 * through Proc: 0 while open, 1 after save, cancel or the M key, and 2 after SM.
 */
using UnityEngine;
using UnityEngine.UI;

public class Game01UISettingPage : Singleton<Game01UISettingPage> {

    /// <summary>
    /// 여기는 시간설정 변경하는 UI입니다.
    /// </summary>
    
    // 게임 설정 변경 ui start
    private GameObject m_goSettingPage = null;

    // 게임설정 변경중 변경부분선택
    private GameObject _objSelectSaveBtn = null;

    // 설정변경 타이틀 게임 설정입니다. gamesetting
    private Text _txtGame = null;

    // 플레이시간- plytime / 총 게임횟수- totalgame / 히트이펙트- hiteffect
    private string[] parents = new string[]{"Play Time GameObject","Shoot Count GameObject","Hit Effect GameObject"}; // 하위는Up Down ,, subParents
    private string[] subParents = new string[]{"Up Image","Down Image","Toggle"};

    /// <summary>
    /// Entries follow the row order above; the hit-effect row has a toggle instead of an input
    /// field, so there are only two fields.
    /// </summary>
    private Text[] _txtMenus = null;
    private InputField[] inputFields = null;
    private GameObject 
        _objPlayTime = null,
        _objShootCount = null,
        _objHitEffect = null;

    // 게임 설정 toggle
    private Toggle toggle = null;

    /// <summary>
    /// 0 to 3: play time, shot count, hit effect, save.
    /// </summary>
    private int nSelectIndex = 0;
    private int m_nRet = 0;
    /// <summary>
    /// Every path looked up here must exist under SettingPanel; in each row, child 0 holds the
    /// input field or toggle and child 1 holds the label text.
    /// </summary>
    public void StartA() {

        m_goSettingPage = GameObject.Find("SettingPanel");
        _objSelectSaveBtn = m_goSettingPage.transform.Find("SaveBtn/Save Select Image").gameObject;

        _txtGame = m_goSettingPage.transform.Find("Game Title Text").GetComponent<Text>();

        _objPlayTime =  m_goSettingPage.transform.Find("GameSettingPanel/Play Time GameObject").gameObject;
        _objShootCount =  m_goSettingPage.transform.Find("GameSettingPanel/Shoot Count GameObject").gameObject;
        _objHitEffect =  m_goSettingPage.transform.Find("GameSettingPanel/Hit Effect GameObject").gameObject;

        _txtMenus = new Text[3];
        inputFields = new InputField[2];

        _txtMenus[0] = _objPlayTime.transform.GetChild(1).GetChild(0).GetComponent<Text>();
        _txtMenus[1] = _objShootCount.transform.GetChild(1).GetChild(0).GetComponent<Text>();
        _txtMenus[2] = _objHitEffect.transform.GetChild(1).GetChild(0).GetComponent<Text>();

        inputFields[0] = _objPlayTime.transform.GetChild(0).GetChild(0).GetComponent<InputField>();
        inputFields[1] = _objShootCount.transform.GetChild(0).GetChild(0).GetComponent<InputField>();

        toggle = _objHitEffect.transform.GetChild(0).GetChild(0).GetComponent<Toggle>();
    }

    public bool GetActive() {
        return m_goSettingPage.activeSelf;
    }

    public void SetActive(bool bActive) {
        m_goSettingPage.SetActive(bActive);
    }

    /// <summary>
    /// Both methods set the result to 1. Save also saves the Setting store but, unlike
    /// OnSaveSetting, does not copy the panel fields into it first.
    /// </summary>
    public void Save() {
        SingletonA<Setting>.Instance.Save();
        m_nRet = 1;
    }

    public void Cancel() {
        // Cancel
        m_nRet = 1;
    }

    public void Close() {
        SetActive(false);
        SingletonA<InputDisplay>.Instance.Clear();//터치포인트 닫기
    }


    // 셋팅화면
    public void StartShow() {

        // Resets the result and the selection, reloads the fields from Setting and highlights the
        // play-time row.
        m_nRet = 0;
        nSelectIndex = 0;
        SetActive(true);

        //define
        OnReloadUI();

        // Unselect
        OnAllUnselect();
        // Game
        _txtMenus[0].color = Game01DataUtil.HexToColor("175F04FF");

    }

    // 게임 설정 셀랙트 이펙트 인덱스 변경 시
    private void SelectEffect(bool isUP) {

        // false : Down, true : Up
        if (isUP) {
            nSelectIndex--;
            if(nSelectIndex < 0) {
                nSelectIndex = 3;
            }
        }else {
            nSelectIndex++;

            if(nSelectIndex > 3) {
                nSelectIndex = 0;
            }
        }

        // 게임 설정 
        // 모든 색깔 리셋
        // 플레이 타임 선택
        if(nSelectIndex == 0) {

            if(!isUP) {
                //설정 버튼 off
                _objSelectSaveBtn.SetActive(false);
            }else {
                _txtMenus[1].color = Color.white;
            }

            _txtMenus[0].color = Game01DataUtil.HexToColor("175F04FF");

        }
        else if (nSelectIndex == 1) {

            if (!isUP) {
                _txtMenus[0].color = Color.white;
            }else {
                _txtMenus[2].color = Color.white;
            }

            _txtMenus[1].color = Game01DataUtil.HexToColor("175F04FF");
        }
        else if (nSelectIndex == 2) {
            if (!isUP) {
                _txtMenus[1].color = Color.white;
            }else {
                _objSelectSaveBtn.SetActive(false);
            }

            _txtMenus[2].color = Game01DataUtil.HexToColor("175F04FF");
        }
        // 옵션저장
        else if (nSelectIndex == 3) {

            if (!isUP) {
                _txtMenus[2].color = Color.white;
            }else {
                _txtMenus[0].color = Color.white;
            }

            _objSelectSaveBtn.SetActive(true);
        }
    }

    // 옵션변경
    private void OnValuesChange(bool isUP) {  

        int nData = 0;
        // 플레이타임 max 1000 <-> min 10
        if (nSelectIndex == 0) {
            nData = GetFieldValue(0);

            if (isUP) {
                nData += 5;
                if(nData > 1000) {
                    nData = 1000;
                }

            }else {
                nData -= 5;
                if(nData < 10) {
                    nData = 10;
                }
            }

            inputFields[0].text = nData.ToString();
        }
        // 총 게임횟수 max 9999 <-> min 1
        else if (nSelectIndex == 1) {
            nData = GetFieldValue(1);
            if (isUP) {
                nData += 1;
                if (nData > 9999) {
                    nData = 9999;
                }
                
            }else {
                nData -= 1;
                if (nData < 1) {
                    nData = 1;
                }
            }

            inputFields[1].text = nData.ToString();
        }
    }

    // 히트이펙트에만 적용됩니다.
    // 히트 이펙트 토클 변경입니다.
    private void OnValuesChange() {
       if(nSelectIndex == 2) {
            if (toggle.isOn) {
                toggle.isOn = false;
            }
            else {
                toggle.isOn = true;
            }
        }
        // 설정 변경
        else if (nSelectIndex == 3) {  
            OnSaveSetting();
            
            m_nRet = 1;
        }
    }

    // 선택되지 않도록 바꿈
    private void OnAllUnselect() {
        
        // 배경은 모두 흰색
        for(int i=0; i< _txtMenus.Length; i++) {
            _txtMenus[i].color = Color.white;
        }

        _objSelectSaveBtn.SetActive(false);
    }

    // 설정 변경지 ui를 다시 불러옵니다.
    private void OnReloadUI() {
        inputFields[0].text = $"{SingletonA<Setting>.Instance.GetValueInt("nLimitTime")}";
        inputFields[1].text = $"{SingletonA<Setting>.Instance.GetValueInt("nLimitBulletCount", 0)}";
        toggle.isOn = SingletonA<Setting>.Instance.GetValueBool("bIsHitEffect");
    }

    // A field that holds no whole number, for example after the operator clears it, gives
    // the saved value (0 = play time, 1 = shot count).
    private int GetFieldValue(int nIndex) {
        int nData;
        if (int.TryParse(inputFields[nIndex].text, out nData))
            return nData;
        if (nIndex == 0)
            return SingletonA<Setting>.Instance.GetValueInt("nLimitTime");
        return SingletonA<Setting>.Instance.GetValueInt("nLimitBulletCount", 0);
    }

    // 설정 값 저장
    private void OnSaveSetting() {
        SingletonA<Setting>.Instance.SetObjectValue("nLimitTime", GetFieldValue(0));
        SingletonA<Setting>.Instance.SetArrayValue("nLimitBulletCount", 0, GetFieldValue(1));
        SingletonA<Setting>.Instance.SetObjectValue("bIsHitEffect",toggle.isOn);
        SingletonA<Setting>.Instance.Save();
    }

    /// <summary>
    /// Any hit plays the button sound. An object named exactly Start saves and finishes the page,
    /// and every other hit goes to IndexCheck.
    /// </summary>
    public bool UIOnClick(float x, float y) {
        if (m_goSettingPage.activeInHierarchy == false) {
            return false;
        }

        GameObject go = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);

        // 터치 지점 표시
        SingletonA<InputDisplay>.Instance.Display(x, y);
        
        if (go == null) {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
            return false;
        }

        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);

        // 설정 저장 select한 곳 start
        if (go.name.Equals("Start")) {
            OnSaveSetting();

            m_nRet = 1;

            return true;
        }

        // 게임 시간  - Play Time GameObject
        // 게임 횟수 - Shoot Count GameObject
        // 타격 이펙트 - Hit Effect GameObject
        IndexCheck(go);

        return true;
    }

    /// <summary>
    /// Finds the row from the clicked object's grandparent name, so the object must have at least
    /// two ancestors. Up and Down images on rows 0 and 1 change the value, and any hit in row 2
    /// flips the toggle. The final +1 followed by SelectEffect(true) steps back to the same index
    /// so that only it is highlighted: a click in row 1 gives 1, then 2, then 1 again. A hit
    /// outside the rows keeps the old index.
    /// </summary>
    private void IndexCheck(GameObject goClicked) {

        OnAllUnselect();
        // 플레이 시간 조정
        if (goClicked.transform.parent.parent.name.Equals(parents[0])) {
            nSelectIndex = 0;
      
            if (goClicked.name.Equals(subParents[0])) {
                OnValuesChange(true);
            }
            else if(goClicked.name.Equals(subParents[1])) {
                OnValuesChange(false);
            }
            
        }
        // 총 게임횟수
        else if (goClicked.transform.parent.parent.name.Equals(parents[1])) {
            nSelectIndex = 1;

            if (goClicked.name.Equals(subParents[0])) {
                OnValuesChange(true);
            }
            else if (goClicked.name.Equals(subParents[1])) {
                OnValuesChange(false);
            }

        }
        // 타격이펙트
        // 설정 변경
        else if (goClicked.transform.parent.parent.name.Equals(parents[2])) {
            nSelectIndex = 2;
            OnValuesChange();
        }

        nSelectIndex += 1;
        SelectEffect(true);
    }

    // 조이스틱 사용 
    public void OnKeypadBegan(string keys) {
        if (m_goSettingPage.activeInHierarchy == false) {
            return; 
        }
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);

        // 버튼 위로 이동
        if (keys.Equals("U")) {
            SelectEffect(true);
        }
        // 버튼 아래로 이동
        else if (keys.Equals("D")) {
            SelectEffect(false);
        }
        // 선택된 버튼의 옵션 ex) 플레이 타임 + or -
        else if (keys.Equals("L")) {
            OnValuesChange(false);
        }// 선택된 버튼의 옵션 ex) 플레이 타임 + or -
        else if (keys.Equals("R")) {
            OnValuesChange(true);
        }
        // 설정저장
        else if (keys.Equals("S")) {
            OnValuesChange();
        } else if (keys.Equals("M")) {
            m_nRet = 1;
        }
        else if (keys.Equals("SM")) {
            m_nRet = 2;
        }
    }

    public int Proc() {
        return m_nRet;
    }
}
