/*
 * Holds working copies of five Config values and drives the thirteen items of the setting list.
 * StartA finds the items and labels the action items, then LoadValues copies Config into the
 * fields and ShowValues writes them to the texts. Keys and touches change only these fields until
 * SaveGameConfig copies them back. One item index is shared by strItemNames, m_goItems,
 * m_txtValues and the switches in ChangeValue and ItemAction, so a change in the order of the
 * names must be matched in all of them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings list under the setting panel. U/D select an item, L/R change a value, S acts; a
/// touch on an item selects it (and acts), its arrows change its value. Values are kept here until
/// Save writes them to Config; codes for the launcher go through LauncherUISettingPage.SetProc.
/// </summary>
public class GameSettingPage : Singleton<GameSettingPage>
{
    // Panel
    private GameObject m_goSettingList;

    private GameObject[] m_goItems;
    private Text[] m_txtValues;
    private Text m_txtRegistration;

    // Value
    private int m_nSelect;
    /// <summary>
    /// These differ from Config only until SaveGameConfig stores them or LoadValues reloads them.
    /// </summary>
    private int m_nType;
    private bool m_bSB;
    private int m_nEffectVolume;
    private int m_nShotPointSize;
    private string m_strSubType;

    // Items 0 to 4 hold a value, the others act.
    private string[] strItemNames = { "Type Item", "SB Item", "Volume Item", "Shot Point Item", "Subtype Item", "Sensor Check Item",
        "Product Register Item", "Login Check Item", "Update Check Item", "Factory Reset Item", "Save Item", "Back Item", "Quit Item" };
    /// <summary>
    /// Action item i is labelled strActionTexts[i - VALUE_ITEM_COUNT], so item 5 shows SENSOR CHECK
    /// and item 12 shows QUIT; the two arrays must stay aligned.
    /// </summary>
    private const int VALUE_ITEM_COUNT = 5;
    private string[] strActionTexts = { "SENSOR CHECK", "PRODUCT REGISTRATION", "LOGIN CHECK", "UPDATE CHECK", "FACTORY RESET", "SAVE", "BACK", "QUIT" };

    public void StartA()
    {
        m_goSettingList = GameObject.Find("Setting List");
        m_txtRegistration = GameObject.Find("Registration Text").GetComponent<Text>();

        m_goItems = new GameObject[strItemNames.Length];
        m_txtValues = new Text[strItemNames.Length];
        for (int i = 0; i < strItemNames.Length; i++)
        {
            // A missing item or Value Text child in the scene gives a null here, and the access
            // after it fails.
            m_goItems[i] = m_goSettingList.transform.Find(strItemNames[i]).gameObject;
            m_txtValues[i] = m_goItems[i].transform.Find("Value Text").GetComponent<Text>();
            if (i >= VALUE_ITEM_COUNT)
                m_txtValues[i].text = strActionTexts[i - VALUE_ITEM_COUNT];
        }

        LoadValues();
        SelectItem(0);
    }

    public void StartShow()
    {
        // Unlike SetActive, this rereads Config, so unsaved edits are dropped and the selection
        // returns to the first item.
        LoadValues();
        SelectItem(0);
    }

    /// <summary>
    /// Shown again (back from the sensor check or a notice) with the values not yet saved.
    /// </summary>
    public void SetActive()
    {
        ShowValues();
        SelectItem(m_nSelect);
    }

    /// <summary>
    /// Values not saved are dropped.
    /// </summary>
    public void Close()
    {
        SingletonA<InputDisplay>.Instance.Clear();
        LoadValues();
    }

    public bool UIOnClick(float x, float y)
    {
        if (!m_goSettingList.activeInHierarchy)
            return false;

        GameObject hit = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);

        // The touch is marked even when it hits nothing.
        SingletonA<InputDisplay>.Instance.Display(x, y);

        if (hit == null)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1");
            return false;
        }

        // A hit on an arrow is mapped to its parent item so the index lookup finds the item; the
        // arrow's name then picks the direction below.
        GameObject goItem = hit.name.Contains("Left") || hit.name.Contains("Right") ? hit.transform.parent.gameObject : hit;
        int nIndex = System.Array.IndexOf(m_goItems, goItem);
        // A touch on some other object returns false and plays no sound.
        if (nIndex < 0)
            return false;

        SelectItem(nIndex);

        if (hit.name.Contains("Left"))
            ChangeValue(nIndex, -1);
        else if (hit.name.Contains("Right"))
            ChangeValue(nIndex, 1);
        else if (nIndex >= VALUE_ITEM_COUNT)
            ItemAction(nIndex);
        else
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");

        return true;
    }

    public void OnKeypadBegan(string keys)
    {
        if (!m_goSettingList.activeInHierarchy)
            return;

        if (keys.CompareTo("U") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            // Adding Length keeps the index non-negative: with 13 items, U from item 0 goes to (0
            // + 13 - 1) % 13 = 12.
            SelectItem((m_nSelect + m_goItems.Length - 1) % m_goItems.Length);
        }
        else if (keys.CompareTo("D") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            SelectItem((m_nSelect + 1) % m_goItems.Length);
        }
        else if (keys.CompareTo("L") == 0)
        {
            ChangeValue(m_nSelect, -1);
        }
        else if (keys.CompareTo("R") == 0)
        {
            ChangeValue(m_nSelect, 1);
        }
        else if (keys.CompareTo("S") == 0 && m_nSelect >= VALUE_ITEM_COUNT)
        {
            ItemAction(m_nSelect);
        }
    }

    public void CheckRegistration()
    {
        // If checkFile is false, the text reads NOT REGISTERED whatever checkPass holds.
        if (!SingletonA<ATSConfig>.Instance.GetValueBool("checkFile"))
            m_txtRegistration.text = "PRODUCT : NOT REGISTERED";
        else if (!SingletonA<ATSConfig>.Instance.GetValueBool("checkPass"))
            m_txtRegistration.text = "PRODUCT : REGISTERED (LOGIN NOT PASSED)";
        else
            m_txtRegistration.text = "PRODUCT : REGISTERED";
    }

    /// <summary>
    /// Puts the values into Config; LauncherUISettingPage.Save writes the file.
    /// </summary>
    public void SaveGameConfig()
    {
        SingletonA<Config>.Instance.m_json["type"] = m_nType;
        SingletonA<Config>.Instance.m_json["SB"] = m_bSB;
        SingletonA<Config>.Instance.m_json["effectvolume"] = m_nEffectVolume;
        SingletonA<Config>.Instance.m_json["shotpointsize"] = m_nShotPointSize;
        SingletonA<Config>.Instance.m_json["subtype"] = m_strSubType;
    }

    private void LoadValues()
    {
        m_nType = SingletonA<Config>.Instance.GetValueInt("type");
        m_bSB = SingletonA<Config>.Instance.GetValueBool("SB");
        m_nEffectVolume = SingletonA<Config>.Instance.GetValueInt("effectvolume");
        m_nShotPointSize = SingletonA<Config>.Instance.GetValueInt("shotpointsize");
        // subtype is read as a string, and SaveGameConfig stores it back as a string.
        m_strSubType = (string)SingletonA<Config>.Instance.m_json["subtype"];
        ShowValues();
    }

    private void ShowValues()
    {
        // ScreenTypeConv maps index 0 to 3 to inches, so type 1 shows 50 INCH.
        m_txtValues[0].text = string.Format("TYPE : {0} INCH", AppManager.ScreenTypeConv(m_nType));
        m_txtValues[1].text = string.Format("SENSOR BACK : {0}", m_bSB ? "ON" : "OFF");
        m_txtValues[2].text = string.Format("VOLUME : {0}", m_nEffectVolume);
        m_txtValues[3].text = string.Format("SHOT POINT SIZE : {0}", m_nShotPointSize);
        m_txtValues[4].text = string.Format("SUBTYPE : {0}", m_strSubType);
    }

    /// <summary>
    /// nDir is -1 (left) or 1 (right). The volume is heard at once; Close restores the saved one.
    /// </summary>
    private void ChangeValue(int nIndex, int nDir)
    {
        if (nIndex >= VALUE_ITEM_COUNT)
            return;

        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");

        switch (nIndex)
        {
            case 0:
                // Adding 4 before the modulo keeps the type in 0 to 3: L from 0 gives (0 - 1 + 4)
                // % 4 = 3.
                m_nType = (m_nType + nDir + 4) % 4;
                break;
            case 1:
                // Both directions toggle the value.
                m_bSB = !m_bSB;
                break;
            case 2:
                // Steps of 10 clamped to 0 to 100, so 95 + 10 gives 100; the listener takes 0 to
                // 1, so 70 plays at 0.7.
                m_nEffectVolume = System.Math.Clamp(m_nEffectVolume + nDir * 10, 0, 100);
                AudioListener.volume = m_nEffectVolume * 0.01f;
                break;
            case 3:
                // Steps of 10 within 10 to 100, so 20 - 10 gives 10 and a further L keeps 10.
                m_nShotPointSize = System.Math.Clamp(m_nShotPointSize + nDir * 10, 10, 100);
                break;
            case 4:
                // Any value other than A becomes A, so a stored value outside A and B is replaced
                // on the first change.
                m_strSubType = m_strSubType == "A" ? "B" : "A";
                break;
        }

        ShowValues();
    }

    private void ItemAction(int nIndex)
    {
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");

        // Items 5, 6, 7, 11 and 12 hand codes 3, 11, 12, 1 and 2 to LauncherUISettingPage; the
        // other items call PackageManager or save.
        switch (nIndex)
        {
            case 5:
                Singleton<LauncherUISettingPage>.Instance.SetProc(3);
                break;
            case 6:
                Singleton<LauncherUISettingPage>.Instance.SetProc(11);
                break;
            case 7:
                Singleton<LauncherUISettingPage>.Instance.SetProc(12);
                break;
            case 8:
                Singleton<PackageManager>.Instance.UpdateCheck(true);
                break;
            // RemoveAllPackage is an iterator, so it runs over several frames as a coroutine
            // started on this component.
            case 9:
                // Factory reset
                StartCoroutine(Singleton<PackageManager>.Instance.RemoveAllPackage());
                break;
            case 10:
                Singleton<LauncherUISettingPage>.Instance.Save();
                break;
            case 11:
                Singleton<LauncherUISettingPage>.Instance.SetProc(1);
                break;
            case 12:
                Singleton<LauncherUISettingPage>.Instance.SetProc(2);
                break;
        }
    }

    private void SelectItem(int nIndex)
    {
        // Only the selected item's Select Image is shown.
        m_nSelect = nIndex;
        for (int i = 0; i < m_goItems.Length; i++)
            m_goItems[i].transform.Find("Select Image").gameObject.SetActive(i == nIndex);
    }
}
