/*
 * Runs the launcher's command-post screen: a scrolling list of package thumbnails under three sort
 * tabs, a Setting button, and a loading overlay shown while packages are checked. StartA must run
 * before anything else, because it finds the scene objects and loads the prefab and sprites that
 * every other method uses. ChangePackage then fills a growing pool of item prefabs from a package
 * list, and mouse clicks (UIOnClick) and key strings (OnKeypadBegan) move focus between the
 * Setting button, the tab row and the items. Focus lives in nSelectIndex, nSelectTabIndex and
 * nSelectItemIndex, while nLastTopIndex to nLastBottomIndex mark the nine rows kept in view by
 * shifting the thumbnail root. The caller learns the outcome by polling Proc, which returns a code
 * these handlers set, 0 meaning nothing pending.
 */
using static LauncherMainScript;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LauncherUICommandPost : Singleton<LauncherUICommandPost>
{
    /// <summary>
    /// Index 0 is the bookmark-on icon and index 1 the bookmark-off icon, handed to every item
    /// prefab as it is created.
    /// </summary>
    private Sprite[] bookmarkImages;
    /// <summary>
    /// Two row backgrounds that ChangePackage alternates by i % 2, so even rows use index 0 and odd
    /// rows index 1.
    /// </summary>
    private Sprite[] backgroundImages;

    //메인 
    private GameObject m_goCommandPostPanel;
    //섬네일 패널 
    private GameObject m_goPackageRoot;
    //탭 배경
    private GameObject[] m_goTabBackgroundImages;
    //패키지 서브 프리팹
    private GameObject m_goPackageItem;

    //커멘드 포스트 탭 관련 종료 플래그
    private int m_nRet;
    //패키지 세부 이미지 리스트 
    private List<PrefabPackageItem> prefabPackageItems;
    //데이터 갖고 있는 리스트
    private List<PackageInformation> packages;
    //셋팅 이미지 
    private Image m_imgSetting;
    /// <summary>
    /// Index of the last package written by ChangePackage, i.e. packages.Count - 1 after a
    /// non-empty list.
    /// </summary>
    private int nLastItemIndex { get; set; }

    /// <summary>
    /// Bottom of the visible window, inclusive; whenever it is set it is nLastTopIndex + 8, so nine
    /// rows show at once.
    /// </summary>
    [SerializeField] int nLastBottomIndex { get; set; }

    /// <summary>
    /// Top of the visible window, inclusive; NextItem moves it only when the selection leaves the
    /// window.
    /// </summary>
    [SerializeField] int nLastTopIndex { get; set; }

    private int nSelectIndex = 1; // 0 = Setting 버튼,  1 = 탭 버튼 , 2 = 패키지 선택 
    private int nSelectPageIndex;
    public int nSelectItemIndex;// 패키지 인덱스
    private int nSelectTabIndex; // 탭 인덱스  0 = Recent , 1 = Favorite , 2 = A-Z
    private Coroutine clockwise; //회전 코루틴
    /// <summary>
    /// One scroll step: adding it moves the root up by 165 units to reveal the next lower row,
    /// subtracting it reveals the row above.
    /// </summary>
    public Vector3 vector3Move = new Vector3(0, 165, 0);//섬네일 이동 시 값

    /// <summary>
    /// Rebinds the item pool to a new package list and resets scrolling and selection to the first
    /// package.
    /// </summary>
    public void ChangePackage(List<PackageInformation> packages)
    {
        ResetPackage();
        this.packages = packages;
        for (int i = 0; i < packages.Count; i++)
        {
            // The pool only grows: a prefab is created when the list is longer than any previous
            // one, and existing prefabs are reused otherwise.
            if (prefabPackageItems.Count == i)
                CreatePackageItem();

            prefabPackageItems[i].SetItem(i, packages[i]);
            prefabPackageItems[i].UnSelectItem();
            prefabPackageItems[i].SetBackground(i % 2);
            nLastItemIndex = i;
        }
        nSelectPageIndex = 0;
        nSelectItemIndex = 0;
        nLastTopIndex = 0;
        // Resets the window to rows 0 to 8 to match the root being moved back to zero on the next
        // line.
        nLastBottomIndex = 8;

        m_goPackageRoot.transform.localPosition = Vector3.zero;
        nSelectItemIndex = 0;
        // With index 0 already inside the window this only selects item 0; on an empty list the
        // indexing failure inside NextItem is swallowed there.
        NextItem(false);
    }
    /// <summary>
    /// Proc returns 10 while shown and 0 otherwise; this overwrites any code a click or key has
    /// set.
    /// </summary>
    public void MasterSlaveShow(bool show)
    {
        if (show)
            m_nRet = 10;
        else
            m_nRet = 0;
    }
    //밑으로 내려갈떄는 상단 섬네일 카운트숫자가 변하면 섬네일이동
    //위로 갈떄는 하단 섬네일 카운트숫자가 변하면 섬네일 이동

    //키 도&다운은 전체리스트 기준 최초,최고 인덱스
    //마우스는 이동할 섬네일 인덱스 기준
    public void NextItem(bool up)
    {
        // Scrolls at most one row per call, so the index may move by only one past the window
        // edge. Example: window 0–8 and selection 9 moving down gives top 1, bottom 9 and the root
        // raised by 165. Any exception, such as an index beyond the pool, is caught and ignored.
        try
        {
            if (up)
            {
                if (nLastTopIndex > nSelectItemIndex)
                {
                    nLastTopIndex = nSelectItemIndex;
                    nLastBottomIndex = nSelectItemIndex + 8;
                    m_goPackageRoot.transform.localPosition -= vector3Move;
                }
            }
            else
            {
                if (nLastBottomIndex < nSelectItemIndex)
                {
                    nLastTopIndex = nSelectItemIndex - 8;
                    nLastBottomIndex = nSelectItemIndex;
                    m_goPackageRoot.transform.localPosition += vector3Move;
                }
            }
            // Runs whether or not a scroll happened, so every call re-highlights the current item.
            SelectItem();
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// 패키지 리스트 초기화
    /// </summary>
    private void ResetPackage()
    {
        // Only existing prefabs are reset; none are destroyed, so the pool keeps its size for the
        // next list.
        for (int i = 0; i < prefabPackageItems.Count; i++)
        {
            prefabPackageItems[i].ResetItem();
        }
      
    }

    /// <summary>
    /// 패키지 리스트 생성
    /// </summary>
    private void CreatePackageList()
    {
        // Builds ten prefabs laid out 173 units apart, from y 705 for item 0 down to y -852 for
        // item 9.
        for (int i = 0; i < 10; i++)
        {
            GameObject go = GameObject.Instantiate(m_goPackageItem, m_goPackageRoot.transform);
            PrefabPackageItem prefab = go.AddComponent<PrefabPackageItem>();
            prefab.SetSprite(bookmarkImages, backgroundImages);
            prefab.ResetItem();
            prefabPackageItems.Add(prefab);
            go.transform.localPosition = new Vector3(0, 705 - ( i * 173), 1);

        }
    }
    //패키지 세부항목 생성
    private void CreatePackageItem()
    {
        // Unlike CreatePackageList, this sets no position, so the new item keeps the position
        // Instantiate gave it.
        GameObject go = GameObject.Instantiate(m_goPackageItem, m_goPackageRoot.transform);
        PrefabPackageItem prefab = go.AddComponent<PrefabPackageItem>();
        prefab.SetSprite(bookmarkImages, backgroundImages);
        prefab.ResetItem();
        prefabPackageItems.Add(prefab);
    }

    //런처 커멘드 포스트 UI 초기화
    public void StartA()
    {
        // Every Find here throws if the named object is missing, so the scene hierarchy must match
        // these paths exactly.
        m_goCommandPostPanel = GameObject.Find("CommandPostUIPanel");
        m_goCommandPostPanel.transform.localPosition = Vector3.zero;
        m_goPackageRoot = m_goCommandPostPanel.transform.Find("Tab Background Image/Item View/Viewport/Thumbnail Root").gameObject;
        m_imgSetting = m_goCommandPostPanel.transform.Find("Setting Image").GetComponent<Image>();

        m_goPackageItem = Resources.Load("Prefab/UserPackageGame") as GameObject;

        bookmarkImages = new Sprite[2];
        bookmarkImages[0] = Resources.Load<Sprite>("Image/Bookmark/Bookmark_On_Icon");
        bookmarkImages[1] = Resources.Load<Sprite>("Image/Bookmark/Bookmark_Off_Icon");

        backgroundImages = new Sprite[2];
        backgroundImages[0] = Resources.Load<Sprite>("Image/ItemBackground/Gudie1");
        backgroundImages[1] = Resources.Load<Sprite>("Image/ItemBackground/Gudie2");

        m_goTabBackgroundImages = new GameObject[3];
        m_goTabBackgroundImages[0] = m_goCommandPostPanel.transform.Find("Tab Background Image/Recent Tab Image").gameObject;
        m_goTabBackgroundImages[1] = m_goCommandPostPanel.transform.Find("Tab Background Image/Favorites Tab Image").gameObject;
        m_goTabBackgroundImages[2] = m_goCommandPostPanel.transform.Find("Tab Background Image/A-Z Tab Image").gameObject;
        // Only the Recent background stays visible, matching the default tab index 0.
        m_goTabBackgroundImages[1].SetActive(false);
        m_goTabBackgroundImages[2].SetActive(false);

        m_gosTabOn = new GameObject[3];
        m_gosTabOff = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            m_gosTabOn[i] = m_goTabBackgroundImages[i].transform.Find("On").gameObject;
            m_gosTabOff[i] = m_goTabBackgroundImages[i].transform.Find("Off").gameObject;
            m_gosTabOn[i].SetActive(false);
            m_gosTabOff[i].SetActive(true);
        }
        m_gosTabOn[0].SetActive(true);
        m_gosTabOff[0].SetActive(false);

        prefabPackageItems = new List<PrefabPackageItem>();
        // Shared delay passed to InputDisplay.HideObjcet when a tab is clicked.
        wait = new WaitForSeconds(0.5f);

        m_goPackageCheck = GameObject.Find("Package Run Check Image").gameObject;
        m_goLodingImage = m_goPackageCheck.transform.Find("Loding Image").gameObject;
        m_txtRun = m_goPackageCheck.transform.Find("Run Text").GetComponent<Text>();
        m_goPackageCheck.transform.localPosition = Vector3.zero;
        // The check overlay stays hidden until PackageCheck or CoLoadingProgess shows it.
        m_goPackageCheck.SetActive(false);

        nSelectIndex = 1;
    }

    //UI 활성화 여부
    public void SetActive(bool bIsActive)
    {
        m_goCommandPostPanel.SetActive(bIsActive);
    }

    /// <summary> 시작할때 호출 </summary>
    public void StartShow()
    {
        // If the first attempt throws, the catch logs the error and repeats the resets but skips
        // NextItem, so no item ends up highlighted.
        try
        {
            m_nRet = 0;
            SetActive(true);
            nSelectItemIndex = 0;
            NextItem(false);
        }
        catch (Exception e)
        {
            Debug.Log(e);
            m_nRet = 0;
            SetActive(true);
            nSelectItemIndex = 0;
        }

        // The update check and the checking overlay run only when the "checkPass" setting is on
        // and the boot page reports internet access; otherwise the overlay is hidden.
        if (SingletonA<ATSConfig>.Instance.GetValueBool("checkPass"))
        {
            if (Singleton<LauncherUIBootPage>.Instance.bIsInternet)
            {
                PackageCheck(true, strIsCheckingContent);
                Singleton<PackageManager>.Instance.UpdateCheck(true);
            }
            else
            {
                PackageCheck(false, null);
            }
        }
        else
        {
            PackageCheck(false, null);
        }
    }
    /// <summary>패키지 리스트 삭제</summary>
    private void RemovePackage()
    {
        // Destroy takes effect at the end of the frame, so childCount stays stable while this loop
        // runs; prefabPackageItems is not cleared here.
        for (int i = 0; i < m_goPackageRoot.transform.childCount; i++)
        {
            Destroy(m_goPackageRoot.transform.GetChild(i).gameObject);
        }
    }

    //커멘드 포스트 종료
    public void Close()
    {
        // CancelInvoke cancels any pending Invoke calls on this component before the panel is
        // hidden and the result code cleared.
        SingletonA<InputDisplay>.Instance.Clear();
        CancelInvoke();
        SetActive(false);
        m_nRet = 0;
    }

    public bool UIOnClick(float x, float y)
    {
        // Clicks are ignored while the panel is inactive or the package-check overlay is up, so
        // nothing can be started during a check.
        if (m_goCommandPostPanel.activeInHierarchy == false)
            return false;
        if (m_goPackageCheck.activeSelf)
            return false;

        GameObject[] clickedObjects = MHGameObjectManager.GetClickedObjects2D(new Vector2(x, y), Camera.main);

        SingletonA<InputDisplay>.Instance.Display(x, y); 
        
        // A null result means nothing was hit; the miss sound plays and the click is not consumed.
        if (clickedObjects == null)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
            return false;
        }
        // The first object that matches a case decides the outcome, so the order returned by
        // GetClickedObjects2D matters.
        for (int i = 0; i < clickedObjects.Length; i++)
        {
            GameObject go = clickedObjects[i];
            if (go.name.Contains("Tab"))
            {
                string[] tabNameParts = go.name.Split(' ');
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                StartCoroutine(SingletonA<InputDisplay>.Instance.HideObjcet(wait));

                // The second space-separated word of the name is parsed as the tab index, for
                // example a name like "Tab 1" selects tab 1; a non-number throws here, and it must
                // be 0–2 for SelectTabAction.
                nSelectTabIndex = int.Parse(tabNameParts[1]);
                nSelectIndex = 1;
                nSelectItemIndex = 0;
                nLastTopIndex = 0;
                nLastBottomIndex = 8;

                SelectSetting(false);
                StartCoroutine(ChangeTab(nSelectTabIndex));
                return true;
            }
            else if (go.name.Contains("UserPackageGame"))
            {
                bool bOverlapped = false;
                // A package hit is ignored when the same click also touches a tab, the Setting
                // image or a "Dummy Image", so thumbnails scrolled under those parts cannot be
                // clicked; the outer loop then keeps checking other hits.
                for (int k= 0; k < clickedObjects.Length; k++)
                {
                    string name = clickedObjects[k].name;
                    if (name.Contains("Tab") || name.Contains("Setting") || name.Contains("Dummy Image"))
                    {
                        bOverlapped = true;
                    }
                }

                if (bOverlapped ==false) 
                {
                    SelectSetting(false);
                    SelectTabAction(nSelectTabIndex, true);
                    SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                    PrefabPackageItem prefab = go.GetComponent<PrefabPackageItem>();
                    nSelectIndex = 1;

                    // The scroll direction follows where the clicked item lies relative to the
                    // current one; clicking the already-selected item skips NextItem and just runs
                    // it.
                    if (nSelectItemIndex > prefab.index)
                    {
                        nSelectItemIndex = prefab.index;
                        NextItem(true);
                    }
                    else  if (nSelectItemIndex < prefab.index)
                    {
                        nSelectItemIndex = prefab.index;
                        NextItem(false);
                    }

                    prefab.RunItem();
                    return true;
                }
                
               
            }
            else if (go.name.Contains("Setting Image"))
            {
                // Clicking Setting highlights it, unlights the tabs and sets result code 1 for the
                // caller.
                nSelectIndex = 0;
                OnSelectIndex();
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                SelectTabAction(nSelectTabIndex, false);

                m_nRet = 1;
                return true;
            }
        }
        // Reached when hits exist but none is a tab, an unblocked package or Setting.
        SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);

        return false;
    }

    //키패드 변경 이벤트
    public void OnKeypadBegan(string keys)
    {
        // Keys are ignored while the panel is inactive or a package check is showing, as with
        // clicks.
        if (m_goCommandPostPanel.activeInHierarchy == false)
            return;
        if (m_goPackageCheck.activeSelf)
            return;

        if (keys.CompareTo("S") == 0)
        {
            // S acts on the current focus: on Setting it sets code 1, on the list it runs the
            // selected item if the index is valid.
            if (nSelectIndex == 0)
            {
                m_nRet = 1;
            }
            else if (nSelectIndex == 1 && nSelectItemIndex >= 0 && nSelectItemIndex < packages.Count)
            {
                if (prefabPackageItems[nSelectItemIndex] != null)
                    prefabPackageItems[nSelectItemIndex].RunItem();
            }
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        }
        else if (keys.CompareTo("U") == 0)
        {
            if(nSelectIndex == 0)
            {
                nSelectIndex = 1;
                nSelectItemIndex = 0;
                SelectSetting(false);
                SelectTabAction(nSelectTabIndex, true);
                // Setting is treated as sitting above item 0, so pressing Up from Setting wraps to
                // the last package. NextItem alone scrolls only one step, so the root is then set
                // to the window's top row.
                nSelectItemIndex--;
                if (nSelectItemIndex < 0)
                {
                    nSelectItemIndex = packages.Count - 1;
                    NextItem(false);
                    m_goPackageRoot.transform.localPosition = vector3Move * nLastTopIndex;
                }
                else
                {
                    NextItem(true);
                }
            }
            else
            {
                // Up from item 0 leaves the list for Setting and scrolls back to the top.
                nSelectItemIndex--;
                if (nSelectItemIndex < 0)
                {
                    nSelectIndex = 0;
                    nSelectItemIndex = 0;
                    SelectSetting(true);
                    SelectTabAction(nSelectTabIndex, false);
                    UnSelectItem();
                    m_goPackageRoot.transform.localPosition = Vector3.zero;
                }
                else
                {
                    NextItem(true);                
                }
            }
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        }
        else if (keys.CompareTo("D") == 0)
        {
            if (nSelectIndex == 0)
            {
                // Starting from the last index and adding one always overflows, so Down from
                // Setting lands on item 0 with the list at the top.
                nSelectItemIndex = packages.Count - 1;
                nSelectIndex = 1;
                SelectSetting(false);
                SelectTabAction(nSelectTabIndex, true);
                nSelectItemIndex++;
                if (nSelectItemIndex > packages.Count - 1)
                {
                    nSelectItemIndex = 0;
                    m_goPackageRoot.transform.localPosition = Vector3.zero;
                    NextItem(true);
                }
                else
                {
                    NextItem(false);
                }
            }
            else
            {
                nSelectItemIndex++;
                if (nSelectItemIndex > packages.Count - 1)
                {
                    // Moving past the last item returns focus to Setting, with the list back at
                    // the top.
                    nSelectIndex = 0;
                    nSelectItemIndex = packages.Count - 1;
                    SelectSetting(true);
                    SelectTabAction(nSelectTabIndex, false);
                    UnSelectItem();
                    m_goPackageRoot.transform.localPosition = Vector3.zero;
                    nLastTopIndex = 0;
                    nLastBottomIndex = 8;
                }
                else
                { 
                    NextItem(false);
                }
            }
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        }
        else if (keys.CompareTo("M") == 0)
        {
            // Bookmarking needs a package in focus, so it does nothing while Setting is selected
            // or the list is empty.
            if (nSelectIndex == 0 || nSelectItemIndex < 0 || nSelectItemIndex >= packages.Count)
                return;
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            BookMarkCheck();
        }
        else if (keys.CompareTo("L") == 0)
        {
            // L and R cycle the tabs through OnChangeMenu; SLR sets result code 2.
            OnChangeMenu(true);
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        }
        else if (keys.CompareTo("R") == 0)
        {
            OnChangeMenu(false);
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        }
        else if (keys.CompareTo("SLR") == 0)
        {
            m_nRet = 2;
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        }
    }

    /// <summary> 선택된 패키지 리스트 활성 </summary>
    private void SelectItem()
    {
        // Clears every highlight first so only one item is ever highlighted; an inactive item is
        // left unhighlighted.
        UnSelectItem();
        if (prefabPackageItems[nSelectItemIndex] != null && prefabPackageItems[nSelectItemIndex].gameObject.activeInHierarchy)
        {
            prefabPackageItems[nSelectItemIndex].SelectItem();
        }


    }
    /// <summary> 모든 선택된 패키지 리스트 비활성 </summary>
    private void UnSelectItem()
    {
        //프리팹 리스트 for문 비활성화
        for (int i = 0; i < prefabPackageItems.Count; i++)
        {
            // Inactive prefabs are skipped, so pool entries not bound to the current list are left
            // as they are.
            if (prefabPackageItems[i].gameObject.activeInHierarchy)
            {
                prefabPackageItems[i].UnSelectItem();
            }
        }

    }

    //세팅바 선택 여부
    private void SelectSetting(bool select)
    {
        // Selecting turns the icon to the highlight color and restarts the spin; deselecting stops
        // it and restores color, rotation and scale.
        if (select)
        {
            m_imgSetting.color = HexToColor(strSelectColor);
            if (clockwise != null)
                StopCoroutine(clockwise);
            clockwise = StartCoroutine(CoClockwise());
        }
        else
        {
            m_imgSetting.color = Color.white;
            if (clockwise != null)
                StopCoroutine(clockwise);
            m_imgSetting.transform.localRotation = new Quaternion(0, 0, 0, 0);
            m_imgSetting.transform.localScale = Vector3.one;
        }
    }

    //설정 이미지 회전 코루틴
    private IEnumerator CoClockwise()
    {
        // Enlarges the icon to 1.5 and then turns it clockwise at 50 degrees per second each frame
        // until SelectSetting(false) stops it.
        m_imgSetting.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        while (true)
        {
            yield return null;
            m_imgSetting.transform.Rotate(new Vector3(0, 0, -1) * Time.deltaTime * 50);
        }
    }
    /// <summary>
    /// Moves focus one region up (item list, tab row, Setting) and wraps from Setting to the list.
    /// </summary>
    private void OnUpAction()
    {
        nSelectIndex--;
        if (nSelectIndex < 0)
        {
            nSelectIndex = 2;
        }
        if (nSelectIndex == 2)
        {
            nSelectItemIndex = packages.Count - 1;
            // Entering the list from above shows its end: with 20 packages, item 19 is selected,
            // the window is 11–19 and the root y is 141 × 11 = 1551.
            m_goPackageRoot.transform.localPosition = new Vector3(0, 141 * (nSelectItemIndex - 8), 0);
            nLastTopIndex = nSelectItemIndex - 8;
            nLastBottomIndex = nSelectItemIndex;
        }
        OnSelectIndex();
    }
    /// <summary>
    /// Moves focus one region down; any value above 2 wraps to Setting, and entering the list
    /// selects item 0 at the top.
    /// </summary>
    private void OnDownAction()
    {
        nSelectIndex++;
        if (nSelectIndex > 3)
        {
            nSelectIndex = 0;
        }
        else if (nSelectIndex > 2)
        {
            nSelectIndex = 0;
        }
        if (nSelectIndex == 2)
        {
            nSelectItemIndex = 0;
            m_goPackageRoot.transform.localPosition = Vector3.zero;
            nLastTopIndex = 0;
            nLastBottomIndex = 8;
        }
        OnSelectIndex();
    }
    /// <summary>
    /// On the tab row Left steps to the previous tab, wrapping 0 to 2; on the list it toggles the
    /// selected item's bookmark.
    /// </summary>
    private void OnLeftAction()
    {
        if (nSelectIndex == 1)
        {
            nSelectTabIndex--;
            if (nSelectTabIndex < 0)
            {
                nSelectTabIndex = 2;
            }
            StartCoroutine(ChangeTab(nSelectTabIndex));
        }
        else if (nSelectIndex == 2)
        {
            if (prefabPackageItems[nSelectItemIndex].gameObject.activeInHierarchy)
            {
                if (prefabPackageItems[nSelectItemIndex].bookmark)
                {
                    prefabPackageItems[nSelectItemIndex].BookMakrCheck(false, true);
                }
                else
                {
                    prefabPackageItems[nSelectItemIndex].BookMakrCheck(true, true);
                }
            }
        }
    }
    private void OnRightAction()
    {
        // From Setting this only changes nSelectIndex; no visuals are refreshed until
        // OnSelectIndex runs.
        if (nSelectIndex == 0)
        {
            nSelectIndex++;
        }
        else if (nSelectIndex == 1)
        {
            nSelectTabIndex++;
            if (nSelectTabIndex > 2)
            {
                nSelectTabIndex = 0;
            }
            StartCoroutine(ChangeTab(nSelectTabIndex));
        }
        else if (nSelectIndex == 2)
        {
            if (prefabPackageItems[nSelectItemIndex].gameObject.activeInHierarchy)
            {
                if (prefabPackageItems[nSelectItemIndex].bookmark)
                {
                    prefabPackageItems[nSelectItemIndex].BookMakrCheck(false, true);
                }
                else
                {
                    prefabPackageItems[nSelectItemIndex].BookMakrCheck(true, true);
                }
            }

        }

    }
    /// <summary>
    /// From Setting, Left jumps to the last tab and Right to the first; on the tab row they step
    /// with wraparound; with an item focused as region 2 nothing happens.
    /// </summary>
    private void OnChangeMenu(bool left)
    {
        if (left)
        {
            if (nSelectIndex == 0)
            {
                nSelectIndex = 1;
                nSelectTabIndex = 2;
                SelectSetting(false);
                StartCoroutine(ChangeTab(nSelectTabIndex));
            }
            else if (nSelectIndex == 1)
            {
                nSelectTabIndex--;
                if (nSelectTabIndex < 0)
                {
                    nSelectTabIndex = 2;
                    StartCoroutine(ChangeTab(nSelectTabIndex));
                }
                else
                    StartCoroutine(ChangeTab(nSelectTabIndex));
            }
        }
        else
        {
            if (nSelectIndex == 0)
            {
                nSelectIndex = 1;
                nSelectTabIndex = 0;
                SelectSetting(false);
                StartCoroutine(ChangeTab(nSelectTabIndex));
            }
            else if (nSelectIndex == 1)
            {
                nSelectTabIndex++;
                if (nSelectTabIndex > 2)
                {
                    nSelectTabIndex = 0;
                    StartCoroutine(ChangeTab(nSelectTabIndex));
                }
                else
                    StartCoroutine(ChangeTab(nSelectTabIndex));
            }
        }
    }

    /// <summary>
    /// Flips the bookmark of the selected item, and only if its prefab is active.
    /// </summary>
    private void BookMarkCheck()
    {
        if (prefabPackageItems[nSelectItemIndex].gameObject.activeInHierarchy)
        {
            if (prefabPackageItems[nSelectItemIndex].bookmark)
            {
                prefabPackageItems[nSelectItemIndex].BookMakrCheck(false, true);
            }
            else
            {
                prefabPackageItems[nSelectItemIndex].BookMakrCheck(true, true);
            }
        }
    }

    /// <summary>
    /// 인덱스에 따른 선택 변경
    /// </summary>
    private void OnSelectIndex()
    {
        // ChangeTab with -1 or -2 only waits a frame and exits, so these calls change nothing
        // visible.
        SelectSetting(false);
        if (nSelectIndex != 2)
            StartCoroutine(ChangeTab(-1));
        else
            StartCoroutine(ChangeTab(-2));

        UnSelectItem();
        if (nSelectIndex == 0)
        {
            SelectSetting(true);
        }
        else if (nSelectIndex == 1)
        {
            // Passing false lights the tab without asking PackageManager to re-sort the list.
            StartCoroutine(ChangeTab(nSelectTabIndex, false));
        }
        else if (nSelectIndex == 2)
        {
            SelectItem();
        }

    }
    //커멘드 포스트 종료 상태값
    public int Proc()
    {
        // Values set in this class: 0 none, 1 Setting chosen, 2 SLR pressed, 10 from
        // MasterSlaveShow(true).
        return m_nRet;
    }

    /// <summary> 탭 변경 코루틴 </summary>
    /// <param name="sort"></param>
    /// <returns></returns>
    private IEnumerator ChangeTab(int sort, bool change = true)
    {
        // The first yield delays the switch by one frame; sort must be -1, -2 or 0–2, because
        // SelectTabAction indexes its arrays with it.
        yield return null;
        if (sort == -1)
            yield break;
        if (sort == -2)
            yield break;

        for (int i = 0; i < m_goTabBackgroundImages.Length; i++)
        {
            if (i == sort)
            {
                m_goTabBackgroundImages[i].SetActive(true);
            }
            else
            {
                m_goTabBackgroundImages[i].SetActive(false);
            }
        }
        // Lights the chosen tab, then waits one more frame before the re-sort starts.
        SelectTabAction(sort, true);
        yield return null;

        //한프레임 쉬고 생성되도록함
        if (change)
            StartCoroutine(Singleton<PackageManager>.Instance.SortPackageList(sort));
    }

    /// <summary> Hex 값을 Color 값으로 변경 </summary>
    /// <returns></returns>
    public Color HexToColor(string hex)
    {
        // Reads the first eight characters as RRGGBBAA pairs, e.g. "BFFF55FF" gives r 191, g 255,
        // b 85, a 255; a shorter string makes Substring throw, and a non-hex pair makes Parse
        // throw.
        System.Byte r = System.Byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        System.Byte g = System.Byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        System.Byte b = System.Byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        System.Byte a = System.Byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, a);
    }

    /// <summary>
    /// Highlight color for the Setting icon, read by SelectSetting through HexToColor.
    /// </summary>
    private string strSelectColor = "BFFF55FF";

    private string strIsRunContent = "";
    private string strIsCheckingContent = "";
    /// <summary>
    /// Message shown by SetRunErrorNotice on the notice page.
    /// </summary>
    private string strRunError = "CONTENT CANNOT BE RUN.\n(THIS CONTENT IS NOT REGISTERED.)";
    #region 패키지 체크 UI 

    /// <summary>
    /// Root of the package-check overlay; while it is active, UIOnClick and OnKeypadBegan ignore
    /// input.
    /// </summary>
    public GameObject m_goPackageCheck { get; private set; }



    private GameObject m_goLodingImage;
    private Text m_txtRun;

    /// <summary> 패키지 체크 </summary>
    /// <param name="start"> 패키지체크 활성/비활성 </param>
    /// <param name="txt"> 패키지체크 텍스트 문구 </param>
    public void PackageCheck(bool start, string txt = null)
    {
        // Starting sets the text, with null falling back to strIsRunContent, and restarts the
        // spinner coroutine; stopping clears bIsCheckRun so that coroutine's loop ends and hides
        // the overlay itself.
        bIsCheckRun = start;
        if (bIsCheckRun)
        {
            if (txt == null)
                m_txtRun.text = strIsRunContent;
            else
                m_txtRun.text = txt;

            if (coLoadingProgess != null)
                StopCoroutine(coLoadingProgess);
            coLoadingProgess = StartCoroutine(CoLoadingProgess());
        }
        else
        {
            // coLoadingProgess is never set back to null, so this direct hide happens only if the
            // spinner has never been started.
            if (coLoadingProgess == null)
            {
                m_goPackageCheck.SetActive(false);
            }

        }
    }
    private Coroutine coLoadingProgess;
    private bool bIsCheckRun = false;

    public void DelayPackageCheck(bool start, string txt)
    {
        // Restarting the timer cancels any earlier pending call, so only the last request within
        // three seconds takes effect.
        if (coCheckTimer != null)
            StopCoroutine(coCheckTimer);
        coCheckTimer = StartCoroutine(CheckTimer(3.0f, start, txt));
    }
    private Coroutine coCheckTimer;

    /// <summary> 시간 지났을 때 체크 </summary>
    /// <param name="time">시간</param>
    /// <param name="start"></param>
    /// <param name="txt"></param>
    /// <returns></returns>
    private IEnumerator CheckTimer(float time, bool start, string txt)
    {
        // Adds up Time.deltaTime frame by frame, so the wait follows scaled time and ends on the
        // first frame at or past the limit.
        float ftime = 0;
        while (ftime < time)
        {
            ftime += Time.deltaTime;
            yield return null;
        }
        PackageCheck(start, txt);
    }

    /// <summary> 패키지 체크 코루틴 </summary>
    private IEnumerator CoLoadingProgess()
    {
        // Shows the overlay and spins the loading image 300 degrees per second clockwise until
        // bIsCheckRun turns false, then hides it.
        m_goPackageCheck.SetActive(true);
        while (bIsCheckRun)
        {
            m_goLodingImage.transform.Rotate(0, 0, -300 * Time.deltaTime);
            yield return null;
        }
        m_goPackageCheck.SetActive(false);
    }

    /// <summary> 패키지 체크 경고창 </summary>
    public void SetRunErrorNotice()
    {
        // Hides this panel and hands control to the notice page, which reports back to
        // NoticeButtonSelect and records the command post as the state to return to.
        SetActive(false);
        Singleton<LauncherUINoticePage>.Instance.StartShow(false);
        Singleton<LauncherUINoticePage>.Instance.SetNoticeText(strRunError);
        Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
        Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.COMMANDPOST);
        Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
    }

    /// <summary> 패키지 체크 경고창 OK 액션 </summary>
    private void NoticeButtonSelect(int select)
    {
        // Only result 10 brings the command-post panel back; any other value leaves it hidden.
        if (select == 10)
        {
            SetActive(true);
        }
    }

    #endregion

    /// <summary>
    /// Created once in StartA and reused for every tab click.
    /// </summary>
    WaitForSeconds wait;

    /// <summary>
    /// Switches every tab to Off and then, when on is true, lights only the tab at tabIndex, which
    /// must be 0–2 whenever on is true.
    /// </summary>
    private void SelectTabAction(int tabIndex, bool on)
    {
        for (int i = 0; i < 3; i++)
        {
            m_gosTabOn[i].SetActive(false);
            m_gosTabOff[i].SetActive(true);
        }
        if (on)
        {
            m_gosTabOn[tabIndex].SetActive(true);
            m_gosTabOff[tabIndex].SetActive(false);
        }


    }

    /// <summary>
    /// The On and Off children of each tab background, filled in StartA in the same order as
    /// m_goTabBackgroundImages.
    /// </summary>
    private GameObject[] m_gosTabOn;
    private GameObject[] m_gosTabOff;
}
