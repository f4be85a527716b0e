/*
 * Displays one launcher package tile and forwards its actions. SetSprite must supply the bookmark
 * and background sprite arrays before SetItem or SetBackground. SetItem finds its child objects on
 * first use, fills the thumbnail, name, package, new-game and bookmark icons, and shows the tile.
 * SelectItem and UnSelectItem toggle the enlarged state. RunItem starts the package or, for
 * master/slave entries, opens the master command page, and ResetItem hides the tile and clears its
 * data for reuse.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrefabPackageItem : MonoBehaviour
{
    bool bIsUI;

    // package Item Child Object or Component
    Image Thumbnail = null;
    Image BookMarkIcon = null;
    GameObject NewIcon = null;
    Image Background = null;

    Text text;

    // GameObject
    // 게임 오브젝트 인덱스
    public int index = 0;

    // Sprite
    Sprite[] bookmarkImages = null;
    Sprite[] backgroundImages = null;

    // Value
    // 즐겨찾기 여부
    public bool bookmark = false;
    // 게임 오브젝트 이름
    public string strName = "";
    // 실행 이펙트 오브젝트
    public GameObject ActionImage = null;

    // Sprite;
    Sprite sprite;

    /// <summary>
    /// 1 marks a "(MASTER)" or "(SLAVE)" entry, which RunItem sends to LauncherUIMasterCommand
    /// instead of PackageManager.
    /// </summary>
    int type = 0;

    string package = "";

    /// <summary>
    /// Called lazily from SetItem. The Find paths must match the prefab's children, or the
    /// GetComponent calls throw.
    /// </summary>
    private void SetUI()
    {
        bIsUI = true;

        Background = GetComponent<Image>();
        Thumbnail = transform.Find("Thumbnail Image").GetComponent<Image>();
        BookMarkIcon = transform.Find("Bookmark Image").GetComponent<Image>();
        NewIcon = transform.Find("New Game Image").gameObject;
        ActionImage = transform.Find("Action Image").gameObject;
        text = transform.Find("Thumbnail Text").GetComponent<Text>();
        ActionImage.SetActive(false);
    }

    public void ResetItem()
    {
        strName = "";
        package = "";

        // This field holds only the sprite this item made from a texture, so destroying it never
        // affects a thumbnail from elsewhere.
        Destroy(sprite);
        sprite = null;

        gameObject.SetActive(false);

        type = 0;

        key = "";
    }

    public void SetItem(int index, Texture2D texture, string name, string package, bool newItem, bool bookmark)
    {
        if(!bIsUI)
            SetUI();

        this.index = index;

        Rect rect = new Rect(0, 0, texture.width, texture.height);

        // Destroys the previous sprite created from a texture before making a new one, so a reused
        // tile does not keep old sprites alive.
        Destroy(sprite);
        sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
        Thumbnail.sprite = sprite;

        Thumbnail.SetNativeSize();
        strName = name;
        this.package = package;

        if (newItem)
            NewIcon.SetActive(true);
        else
            NewIcon.SetActive(false);

        BookMakrCheck(bookmark, false);


        gameObject.SetActive(true);

    }

    public void SetItem(int index, PackageInformation packageInformation)
    {
        if (!bIsUI)
            SetUI();

        this.index = index;
        strName = packageInformation.name;

        // For "Race(MASTER)", key becomes "Race". The thumbnail comes from PackageManager instead
        // of packageInformation, and type 1 sends RunItem to the master command page.
        if (strName.Contains("(MASTER)") || strName.Contains("(SLAVE)"))
        {
            key = strName.Replace("(MASTER)", "");
            key = key.Replace("(SLAVE)", "");

            Thumbnail.sprite = Singleton<PackageManager>.Instance.GetNetworkThumnail(strName, false);
            type = 1;
        }
        else
            Thumbnail.sprite = packageInformation.sprite;

        Thumbnail.SetNativeSize();
        package = packageInformation.package;

        if (packageInformation.newGame)
            NewIcon.SetActive(true);
        else
            NewIcon.SetActive(false);

        // Passing false shows the saved bookmark state without writing it back.
        BookMakrCheck(packageInformation.book, false);

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Sprite 0 shows the bookmarked state and sprite 1 the unbookmarked one. With change left
    /// true, the new state is sent to PackageManager under strName.
    /// </summary>
    public void BookMakrCheck(bool bookmark, bool change = true)
    {
        if (bookmark)
            BookMarkIcon.sprite = bookmarkImages[0];
        else
            BookMarkIcon.sprite = bookmarkImages[1];

        this.bookmark = bookmark;
        if (change)
            Singleton<PackageManager>.Instance.BookmarkCheck(strName, this.bookmark);
    }

    Vector3 vector3Select = new Vector3(1.1f, 1, 1);
    Vector3 vector3BookMarkSelect = new Vector3(0.9f, 1, 1);
    Vector3 vector3NewMarkSelect = new Vector3(1f, 1.1f, 1);
    /// <summary>
    /// While the tile is selected, the new icon moves down from y 19.25 to 14.5; UnSelectItem moves
    /// it back.
    /// </summary>
    Vector3 vector3NewIconMovePosition = new Vector3(409, 14.5f, 0);
    Vector3 vector3NewIconPosition = new Vector3(409, 19.25f, 0);
    string key = "";
    public void SelectItem()
    {
        transform.localScale = vector3Select;
        BookMarkIcon.transform.localScale = vector3BookMarkSelect;
        NewIcon.transform.localScale = vector3NewMarkSelect;
        NewIcon.transform.localPosition = vector3NewIconMovePosition;
        ActionImage.SetActive(true);
    }

    public void UnSelectItem()
    {
        transform.localScale = Vector3.one;
        BookMarkIcon.transform.localScale = Vector3.one;
        NewIcon.transform.localScale = Vector3.one;
        NewIcon.transform.localPosition = vector3NewIconPosition;
        ActionImage.SetActive(false);
    }

    public void RunItem()
    {
        if(type == 1)
        {
            Singleton<LauncherUIMasterCommand>.Instance.SetImages(key);

            Singleton<LauncherUIMasterCommand>.Instance.StartShow();

            Singleton<LauncherUICommandPost>.Instance.MasterSlaveShow(true);
        }
        else
            Singleton<PackageManager>.Instance.RunItem(strName, package);
    }

    public void SetSprite(Sprite[] bookmarkImages, Sprite[] backgroundImages)
    {
        this.bookmarkImages = bookmarkImages;
        this.backgroundImages = backgroundImages;
    }

    public void SetBackground(int index)
    {
        Background.sprite = backgroundImages[index];
    }

    private void OnDestroy()
    {
        Thumbnail = null;
        BookMarkIcon = null;
        NewIcon = null;

        // Releases the texture sprite this item created; sprites taken from PackageManager or
        // packageInformation are not stored here and are left alone.
        Destroy(sprite);
        sprite = null;

        type = 0;
        key = "";
    }
}
