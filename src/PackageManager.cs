using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Debug = UnityEngine.Debug;
using static LauncherMainScript;
/// <summary>
/// Holds all package state for the launcher and runs its work as coroutines and MonoBehaviour
/// calls; other classes reach it through Singleton&lt;PackageManager&gt;.Instance, and StartA must
/// run first because it creates listPackageInformation.
/// </summary>
public class PackageManager : Singleton<PackageManager>
{
    private string strInstallPackage = "";
    PackageZip packageZip;
    /// <summary>
    /// JSON property of the package file that holds the game array; SaveJsonData always writes
    /// jArrayList back under this name before saving.
    /// </summary>
    private readonly string key = "jtbc";
    /// <summary>
    /// Fixed location of the package file: it is read by both LoadThisPackageList overloads,
    /// written by SaveJsonData and deleted by PackageReset.
    /// </summary>
    private readonly string jPath = @"C:\FentaDor\FentaDor\Launcher\Output\package.bin";

    /// <summary>
    /// Native bridge objects are created only in StartA on Android, so nu stays null on other
    /// platforms, and every native call checks for that before using it.
    /// </summary>
    AndroidJavaClass nu;
    AndroidJavaObject context;
    AndroidJavaClass unityPlayer;

    bool _buffer_check;

    /// <summary>
    /// Indices returned by the native GetList call; each one is passed back to GetAPPInfo to read
    /// that app's JSON description.
    /// </summary>
    int[] _listPackageIndex;

    /// <summary>
    /// Root object of the package file; jArrayList is the array stored under key, and each element
    /// carries name, package, ver, book and new.
    /// </summary>
    JObject jObjectPackageInformation;
    JArray jArrayList;

    /// <summary>
    /// UI-facing records built from jArrayList by SetPackageStruct; their texture and sprite fields
    /// are filled in later, either from disk or from the server.
    /// </summary>
    public List<PackageInformation> listPackageInformation;
    /// <summary>
    /// One record per base name of the (MASTER)/(SLAVE) games, holding the title image and the
    /// network image; SetNetworkPackages rebuilds it.
    /// </summary>
    public List<NetPackageInformation> listNetPackageInformation;
    bool waitChangeItem;

    /// <summary>
    /// Maps a game folder name to its display name, taken from the server or from the cached name
    /// list; GetGames only adopts folders whose names are keys in this map.
    /// </summary>
    JObject jObjectGameName;
    bool textureCheck;

    /// <summary>
    /// Collects the update notice text across GetLauncherVer and LoadThisPackageList(JObject);
    /// UpdateCheck clears it, and a non-zero Length afterwards is the signal that updates exist.
    /// </summary>
    StringBuilder stringBuilder = new StringBuilder();
    private string strUpdateTitle = "THERE ARE UPDATES.\nPLEASE REFER TO THE HOMEPAGE FOR PATCH CONTENTS.\nWANT TO UPDATE?\n\n<color=\"#FF0000\">UPDATE LIST</color>";
    private string strNotUpdateTitle = "THERE IS NO LIST OF UPDATES.";

    /// <summary>
    /// Handle to the pending ListRefresh so a newer refresh can stop the older one first.
    /// </summary>
    Coroutine coListRefresh;
    /// <summary>
    /// Last sort mode passed to SortPackageList; ListRefresh reuses it so a refresh keeps the
    /// user's ordering.
    /// </summary>
    int sortIndex;

    bool showbreak;
    /// <summary>
    /// Icon names that go stale when a newer version is installed; CoInstallSuccess dequeues and
    /// deletes one after each finished install.
    /// </summary>
    Queue<string> iconList;
    /// <summary>
    /// Full name of the item being downloaded; GetApkRequest sets it and CoInstallSuccess records
    /// it in the config's checkpackage list on success.
    /// </summary>
    string strInstallPackageName;

    /// <summary>
    /// Download URIs waiting to be installed, consumed one per finished install, so the queue sets
    /// the order in which games install.
    /// </summary>
    Queue<string> apkList { get; set; }

    public Coroutine CoCheckTexture { get; private set; }
    private Coroutine coInstallCheck { get; set; }
    public Coroutine CoCheckNetworkGames { get; private set; }

    /// <summary>
    /// Lets GetGames wait for the name map to be filled before it scans folders.
    /// </summary>
    IEnumerator GetGameNames()
    {
        yield return StartCoroutine(GetPackagesName());
    }

    /// <summary>
    /// Posts the OS name and takes the "appName" object from the JSON reply as the name map,
    /// caching it with SaveLocalWindowsList. If the request fails, or the reply cannot be parsed,
    /// or it has no appName (the null that results makes ToString throw inside the try), the cached
    /// or bundled list is used instead.
    /// </summary>
    IEnumerator GetPackagesName()
    {
        string url = string.Format($"http://launcher-server.example:38172/bbs/SMT.GetPackages.php");
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("mb_os", LauncherMainScript.strOS));
        using (UnityWebRequest uwr = UnityWebRequest.Post(url, formData))
        {
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("get load error");
                string strJsonText = GetLocalWindowsList();

                jObjectGameName = JObject.Parse(strJsonText);
                uwr.Dispose();
            }
            else
            {
                try
                {
                    JObject catchData = JObject.Parse(uwr.downloadHandler.text);

                    jObjectGameName = catchData["appName"] as JObject;
                    SaveLocalWindowsList(jObjectGameName.ToString());
                }
                catch
                {
                    Debug.Log("catch");

                    string strJsonText = GetLocalWindowsList();

                    jObjectGameName = JObject.Parse(strJsonText);
                }

                uwr.Dispose();
            }
        }
    }

    /// <summary>
    /// Stores the name map through LibAES256 in the documents Output folder so later runs have it
    /// without the server.
    /// </summary>
    private void SaveLocalWindowsList(string json)
    {
        string isPath = MHFileManager.PathForDocumentsFile("Output/" + "nameList" + ".bin");
        Singleton<LibAES256>.Instance.Write(isPath, json);
    }

    /// <summary>
    /// Returns the cached name map when its file exists. Otherwise it reads the bundled
    /// Config/nameList resource, decodes it with LibAES256.ReadText and saves it, so the next call
    /// finds the file.
    /// </summary>
    private string GetLocalWindowsList()
    {
        string isPath = MHFileManager.PathForDocumentsFile("Output/" + "nameList" + ".bin");
        if (File.Exists(isPath))
        {
            return Singleton<LibAES256>.Instance.Read(isPath);
        }


        TextAsset bindata = Resources.Load("Config/nameList") as TextAsset;
        string result = Singleton<LibAES256>.Instance.ReadText(bindata.bytes);

        SaveLocalWindowsList(result);

        return result;
    }

    /// <summary>
    /// Always sorts by name first, with null names placed before all others. Mode 1 then puts
    /// bookmarked games first, mode 0 puts new games first, and any other value (the default 2)
    /// keeps plain name order. The yields spread the work over frames, and the coroutine ends by
    /// restarting the texture poll.
    /// </summary>
    public IEnumerator SortPackageList(int sort = 2)
    {
        yield return null;

        sortIndex = sort;

        // Each sort works on the whole list. List.Sort is not a stable sort, so the name order
        // from this pass is not guaranteed to survive inside the groups made by the second pass.
        listPackageInformation.Sort((x, y) =>
        {
            if (x.name == null && y.name == null) return 0;
            else if (x.name == null) return -1;
            else if (y.name == null) return 1;

            return x.name.CompareTo(y.name);
        });

        yield return null;

        if (sort == 1)
        {
            listPackageInformation.Sort((x, y) => 
            {
                // The operands are reversed because false.CompareTo(true) is negative; comparing y
                // with x therefore places every entry whose flag is true ahead of every false
                // entry.
                return y.book.CompareTo(x.book);
            });
        }
        else if(sort == 0)
        {
            listPackageInformation.Sort((x, y) => 
            {
                return y.newGame.CompareTo(x.newGame);
            });
        }

        yield return null;

        // Stops the previous poll so only one CheckTexture runs over the freshly sorted list.
        if (CoCheckTexture != null)
        {
            StopCoroutine(CoCheckTexture);
        }
        CoCheckTexture = null;

        CoCheckTexture = StartCoroutine(CheckTexture());
    }

    /// <summary>
    /// Polls once per frame until every package has both texture and sprite, then until every
    /// network package has all four images, and only then posts the list to the UI. Empty lists
    /// pass after a single frame; a thumbnail that never arrives keeps the poll running.
    /// </summary>
    private IEnumerator CheckTexture()
    {
        textureCheck = true;
        while (textureCheck)
        {
            yield return null;

            bool result = true;
            for (int i = 0; i < listPackageInformation.Count; i++)
            {
                if (listPackageInformation[i].texture == null || listPackageInformation[i].sprite == null)
                {
                    result = false;
                    break;
                }   
            }

            if (result)
            {
                textureCheck = false;
                break;
            }
        }

        textureCheck = true;
        while (textureCheck)
        {
            yield return null;

            bool result = true;
            for (int i = 0; i < listNetPackageInformation.Count; i++)
            {
                if (listNetPackageInformation[i].titletexture == null || listNetPackageInformation[i].titlesprite == null 
                    || listNetPackageInformation[i].mastertexture == null || listNetPackageInformation[i].mastersprite == null)
                {
                    result = false;
                    break;
                }
            }

            if (result)
            {
                textureCheck = false;
                break;
            }
        }
        // Runs only after both waits end, so the UI receives records whose images are already
        // loaded.
        StartCoroutine(CommandPostPackageCheck());
    }

    /// <summary>
    /// Copy of listPackageInformation that is handed to the UI, so filtering it leaves the main
    /// list untouched.
    /// </summary>
    List<PackageInformation> checkPackages;
    /// <summary>
    /// Hides the slave entry of any network game whose master entry is also installed. For example,
    /// with "Race(MASTER)" and "Race(SLAVE)" the first loop collects "Race", the second loop finds
    /// the stripped slave name equal to it and removes "Race(SLAVE)"; a slave with no matching
    /// master stays in the list.
    /// </summary>
    private IEnumerator CommandPostPackageCheck()
    {
        if (checkPackages != null)
        {
            checkPackages.Clear();
        }

        checkPackages = listPackageInformation.ToList<PackageInformation>();
        List<string> list = new List<string>();

        for (int i = 0; i < checkPackages.Count; i++)
        {
            if (checkPackages[i].name.Contains("(MASTER)")) 
            {
                string name = checkPackages[i].name.Replace("(MASTER)", "");
                list.Add(name);
            }
        }

        for (int i = 0; i < checkPackages.Count; i++)
        {
            if (checkPackages[i].name.Contains("(SLAVE)"))
            {
                bool remove = false;
                string name = checkPackages[i].name.Replace("(SLAVE)", "");
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j].CompareTo(name) == 0)
                    {
                        remove = true;
                        break;
                    }
                }

                if(remove)
                {
                    checkPackages.RemoveAt(i);
                    // Steps back one place because RemoveAt shifts the next item into the current
                    // index.
                    i--;
                }
            }
        }

        list.Clear();

        // The filtered copy is the list the command-post UI displays.
        Singleton<LauncherUICommandPost>.Instance.ChangePackage(checkPackages);

        yield return null;
    }

    /// <summary>
    /// Destroys a record's sprite and texture and clears both fields.
    /// </summary>
    private void PackageItemDestroy(PackageInformation packageInfo)
    {
        if (packageInfo.sprite != null)
        {
            Destroy(packageInfo.sprite);
        }
        packageInfo.sprite = null;

        if (packageInfo.texture != null)
        {
            Destroy(packageInfo.texture);
        }
        packageInfo.texture = null;
    }

    /// <summary>
    /// Reloads jArrayList from the package file, or starts an empty array under key on first boot,
    /// then hands off to the boot sequence or to a plain disk rescan. If the file cannot be read or
    /// parsed, it deletes the platform's package file and continues with an empty object.
    /// </summary>
    private void LoadThisPackageList(bool isBoot = false)
    {
        if (File.Exists(jPath))
        {
            try
            {
                string strJsonText = Singleton<LibAES256>.Instance.Read(jPath);

                jObjectPackageInformation = JObject.Parse(strJsonText);
            }
            catch (Exception)
            {
                // file load Error -> Delete ok
                string pathForDocumentsFile;
                if (Application.platform == RuntimePlatform.Android)
                {
                    pathForDocumentsFile = @"/storage/emulated/0/Android/data/com.fentador.smt/Output/package.bin";
                }
                else
                {
                    pathForDocumentsFile = MHFileManager.PathForDocumentsFile("Output/" + "package" + ".bin");
                }

                try
                {
                    File.Delete(pathForDocumentsFile);
                    Debug.LogError($"{"Output/package.bin"} Remove Ok");
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }

                Debug.LogError("jsonfile formet error");
                jObjectPackageInformation = new JObject();
            }

            // A file without the key still yields a usable, empty array instead of a null.
            if (jObjectPackageInformation.ContainsKey(key))
            {
                jArrayList = jObjectPackageInformation[key] as JArray;
                Debug.Log("load jarrayList");
            }
            else
            {
                jArrayList = new JArray();
                Debug.Log("new jarrayList");
            }

            // Clears the new flag on every loaded entry, so only games that the coming scan adds
            // are marked new (GetGames and GetInstallPackageInformation add them with new set to
            // true).
            if (jArrayList.Count > 0)
            {
                AllUndisableNew();
            }
        }
        else
        {
            // first time Boot
            jObjectPackageInformation = new JObject();
            jArrayList = new JArray();
            jObjectPackageInformation.Add(key, jArrayList);
        }

        // At boot the scan runs inside BootCheckPackage, which also prunes entries against the
        // config; otherwise only the disk rescan runs.
        if (isBoot)
        {
            StartCoroutine(BootCheckPackage());
        }
        else
        {
            CheckPackage();
        }
    }

    /// <summary>
    /// Brings listPackageInformation in line with jArrayList by name. It removes records whose
    /// names are gone and destroys their images, adds records for new names, reloads every
    /// thumbnail, and restarts the network-package build. Records that already exist keep their
    /// fields; only whether a name is present is synchronised.
    /// </summary>
    private void SetPackageStruct()
    {
        // Stops the texture poll while images are being replaced; SortPackageList starts it again.
        if (CoCheckTexture != null)
        {
            StopCoroutine(CoCheckTexture);
        }
        CoCheckTexture = null;

        // Names to drop are collected first and removed in a second pass, so the list is not
        // changed while it is being scanned.
        List<string> list = new List<string>();
        for (int i = 0; i < listPackageInformation.Count; i++)
        {
            string name = listPackageInformation[i].name;
            bool remove = true;
            for (int j = 0; j < jArrayList.Count; j++)
            {
                if (jArrayList[j]["name"].ToString().Equals(name))
                {
                    remove = false;
                    break;
                }
            }

            if (remove)
            {
                list.Add(name);
            }
        }

        for (int i = 0; i < list.Count; i++)
        {
            for (int j = 0; j < listPackageInformation.Count; j++)
            {
                if (listPackageInformation[j].name.Equals(list[i]))
                {
                    if (listPackageInformation[j].texture != null)
                    {
                        Destroy(listPackageInformation[j].texture);
                    }

                    if (listPackageInformation[j].sprite != null)
                    {
                        Destroy(listPackageInformation[j].sprite);
                    }

                    listPackageInformation.RemoveAt(j);
                    break;
                }
            }
        }


        // Entries present in the JSON but absent from the list get a new record copied from the
        // entry's fields; the images are loaded later.
        for (int i = 0; i < jArrayList.Count; i++)
        {
            string name = (string)jArrayList[i]["name"];
            bool create = true;
            for (int j = 0; j < listPackageInformation.Count; j++)
            {
                if (name.Equals(listPackageInformation[j].name))
                {
                    create = false;
                    break;
                }
            }

            if (create)
            {
                PackageInformation packageInfo = new PackageInformation
                {
                    name = jArrayList[i]["name"].ToString(),
                    package = jArrayList[i]["package"].ToString(),
                    ver = jArrayList[i]["ver"].ToString(),
                    book = (bool)jArrayList[i]["book"],
                    newGame = (bool)jArrayList[i]["new"]
                };

                listPackageInformation.Add(packageInfo);
            }
        }

        // Destroyed Unity objects compare equal to null under the engine's overloaded ==, so
        // CheckTexture keeps waiting until GetGameThumbnail assigns the new image to each record.
        for (int i = 0; i < listPackageInformation.Count; i++)
        {
            if (listPackageInformation[i].texture != null)
            {
                Destroy(listPackageInformation[i].texture);
            }

            if (listPackageInformation[i].sprite != null)
            {
                Destroy(listPackageInformation[i].sprite);
            }

            GetGameThumbnail(listPackageInformation[i].name);
        }

        // Any earlier network build is stopped before a new one starts over the updated list.
        if (CoCheckNetworkGames != null)
        {
            StopCoroutine(CoCheckNetworkGames);
        }
        CoCheckNetworkGames = null;

        CoCheckNetworkGames = StartCoroutine(CheckNetworkGames());
    }

    /// <summary>
    /// Wraps SetNetworkPackages so a single handle, CoCheckNetworkGames, can stop the whole build,
    /// including the reset it waits on.
    /// </summary>
    private IEnumerator CheckNetworkGames()
    {
        yield return StartCoroutine(SetNetworkPackages(listPackageInformation));
    }

    /// <summary>
    /// Starts a disk rescan; GetGames itself saves, rebuilds and sorts when it finishes.
    /// </summary>
    void CheckPackage()
    {
        StartCoroutine(GetGames());
    }

    /// <summary>
    /// Boot sequence. It shows the checking state, merges installed games into jArrayList (native
    /// app list on Android, games folder elsewhere), removes entries the config does not list, then
    /// saves, rebuilds, sorts with new games first and hides the checking state. On non-Android
    /// platforms GetGames has already saved and rebuilt once before the pruning step.
    /// </summary>
    private IEnumerator BootCheckPackage()
    {
        Singleton<LauncherUIWarningPage>.Instance.PackageCheck(true);

        if (Application.platform == RuntimePlatform.Android)// android os
        {
            GetInstallPackageIndex();
            GetInstallPackageInformation();
        }
        else
        {
            yield return StartCoroutine(GetGames());
        }

        yield return StartCoroutine(CheckUserPackages());

        SaveJsonData();
        SetPackageStruct();
        StartCoroutine(SortPackageList(0));
        Singleton<LauncherUIWarningPage>.Instance.PackageCheck(false);
    }

    private string GetFileVersion(string path)
    {
        string ver = FileVersionInfo.GetVersionInfo(path).FileVersion;
        ver = ver.Substring(0, ver.LastIndexOf('.') + 2);

        return ver;
    }

    /// <summary>
    /// Waits for the name map, then scans each subfolder of the fixed games root. The root splits
    /// into four parts on backslashes, so split[4] is the subfolder's own name. A known folder
    /// "Race" is expected to hold its executable at Race\Race\Race.exe; the matching entry has its
    /// version updated, or a new entry is added with book false and new true.
    /// </summary>
    IEnumerator GetGames()
    {
        yield return StartCoroutine(GetGameNames());

        string path = "C:\\FentaDor\\FentaDor\\Games";

        if (Directory.Exists(path))
        {
            List<string> list = Directory.GetDirectories(path).ToList();
            for (int i = 0; i < list.Count; i++)
            {
                string[] split = list[i].Split('\\');
                if (jObjectGameName.ContainsKey(split[4]))
                {
                    string name = jObjectGameName[split[4]].ToString();
                    string packagePath = Path.Combine(list[i], string.Format("{0}\\{0}.exe", split[4]));
                    string version = GetFileVersion(packagePath);

                    // With no array loaded, versions are still read but nothing is recorded.
                    if (jArrayList != null)
                    {
                        bool create = true;
                        for (int j = 0; j < jArrayList.Count; j++)
                        {
                            JObject item = jArrayList[j] as JObject;
                            // Entries are matched by display name, not by path, so a game moved to
                            // another folder keeps its bookmark and only its version changes.
                            if (item.ContainsKey("name") && ((string)item["name"]).Equals(name))
                            {
                                create = false;
                                jArrayList[j]["ver"] = version;
                                break;
                            }
                        }

                        if (create)
                        {
                            JObject gameItem = new JObject();
                            gameItem.Add("package", packagePath);
                            gameItem.Add("ver", version);
                            gameItem.Add("name", name);
                            gameItem.Add("book", false);
                            gameItem.Add("new", true);

                            jArrayList.Add(gameItem);
                        }
                    }
                }
            }
        }

        // The merged list is saved, rebuilt and sorted with new games first.
        SaveJsonData();
        SetPackageStruct();
        StartCoroutine(SortPackageList(0));
    }

    /// <summary>
    /// Entry point. On Android it binds the native plugin and initialises it; elsewhere it creates
    /// the PackageZip helper, whose presence is what enables zip installs and folder deletion. It
    /// then creates the record list and runs the boot load.
    /// </summary>
    public void StartA()
    {
        if (Application.platform == RuntimePlatform.Android)// android os
        {
            nu = new AndroidJavaClass("com.fentador.nativeuart.packageList.PackageList");
            unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            context = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            DoInit();
        }
        else
        {
            packageZip = new PackageZip();
        }

        listPackageInformation = new List<PackageInformation>();

        LoadThisPackageList(true);
    }

    bool bIsPopup;
    /// <summary>
    /// Starts an update check. It clears any earlier launcher download and notice text, then runs
    /// GetLauncherVer, which leads through the server requests to LoadThisPackageList(JObject). The
    /// popup flag decides whether a "no updates" notice is shown or the command post is simply
    /// released.
    /// </summary>
    internal void UpdateCheck(bool popup = true)
    {
        bIsPopup = popup;
        launcherDownloadVer = "";
        launcherDownloadUri = "";

        Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
        if (stringBuilder != null)
        {
            stringBuilder.Clear();
        }
        Debug.LogError("Update Check!");
        StartCoroutine(GetLauncherVer());
    }

    string launcherDownloadVer;
    string launcherDownloadUri;
    /// <summary>
    /// Downloads the launcher first when GetLauncherVer found a newer one (GetLauncherPath
    /// continues with apkList afterwards); otherwise it starts the first queued game download. If
    /// neither is pending, it does nothing.
    /// </summary>
    internal void UpdateStart()
    {
        if (!launcherDownloadVer.Equals("") && !launcherDownloadUri.Equals(""))
        {
            Singleton<LauncherUIUpdatePage>.Instance.StartShow();

            StartCoroutine(GetLauncherPath(launcherDownloadVer, launcherDownloadUri));
        }
        else
        {
            if (apkList != null && apkList.Count > 0)
            {
                Singleton<LauncherUIUpdatePage>.Instance.StartShow();

                StartCoroutine(GetApkRequest(apkList.Dequeue()));
            }
        }
    }

    private void DoInit()
    {
        if (nu != null)
        {
            nu.CallStatic<bool>("initialize");
        }
    }

    /// <summary>
    /// Asks the native plugin for the indices of installed apps that match a fixed filter string.
    /// </summary>
    private void GetInstallPackageIndex()
    {
        Debug.Log("GetInstallPackageIndex Loop");
        if (nu != null)
        {
            _listPackageIndex = nu.CallStatic<int[]>("GetList", "fentador.game");
        }
    }

    /// <summary>
    /// Reads each indexed app's JSON from the native plugin and merges it into jArrayList by name,
    /// in the same way GetGames does. A known name only has its ver replaced; an unknown one is
    /// added whole with book false and new true.
    /// </summary>
    private void GetInstallPackageInformation()
    {
        Debug.Log("GetInstallPackageInformation Loop");
        if (nu != null)
        {
            for (int i = 0; i < _listPackageIndex.Length; i++)
            {
                JObject apkInformation = JObject.Parse(nu.CallStatic<string>("GetAPPInfo", _listPackageIndex[i]));

                bool create = true;
                if (jArrayList != null)
                {
                    for (int j = 0; j < jArrayList.Count; j++)
                    {
                        JObject item = jArrayList[j] as JObject;
                        if (item.ContainsKey("name") && ((string)item["name"]).Equals((string)apkInformation["name"]))
                        {
                            create = false;
                            jArrayList[j]["ver"] = (string)apkInformation["ver"];
                            break;
                        }
                    }

                    if (create)
                    {
                        apkInformation.Add("book", false);
                        apkInformation.Add("new", true);
                        jArrayList.Add(apkInformation);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets new to false on every entry that has the flag and saves at once, so the cleared flags
    /// persist even if no scan follows.
    /// </summary>
    public void AllUndisableNew()
    {
        if (jArrayList != null)
        {
            for (int j = 0; j < jArrayList.Count; j++)
            {
                JObject item = jArrayList[j] as JObject;
                if (item.ContainsKey("new"))
                {
                    jArrayList[j]["new"] = false;
                }
            }

            SaveJsonData();
        }
    }

    /// <summary>
    /// Puts jArrayList back under key, because the array may have been replaced by a fresh JArray
    /// that the root does not hold, then writes the serialised root to the package file.
    /// </summary>
    private void SaveJsonData()
    {
        jObjectPackageInformation[key] = jArrayList;
        string json = jObjectPackageInformation.ToString();

        MHFileManager.Write(jPath, json);
    }

    /// <summary>
    /// Server package list built by the base, buy and new-buy requests; elements of its "package"
    /// array carry name, ver, fullname, uri and install.
    /// </summary>
    JObject GetUserPackageData;
    /// <summary>
    /// Posts the board serial and OS name and merges the returned packages into GetUserPackageData,
    /// then compares the result with the local list. On a network or HTTP error it reloads the
    /// local list, shows the network error and stops the chain.
    /// </summary>
    public IEnumerator GetNewBuyPackageRequest()
    {
        Debug.LogError("add new items check");
        string url = string.Format($"http://launcher-server.example:38172/bbs/SMT.UpdateCheck.php");
        string strSerial = SingletonA<ATSConfig>.Instance.GetValueString("checkPcbSerial");

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("mb_pcbserial", strSerial));
        formData.Add(new MultipartFormDataSection("mb_os", LauncherMainScript.strOS));

        using (UnityWebRequest uwr = UnityWebRequest.Post(url, formData))
        {
            // The request is polled for completion each frame instead of being yielded on
            // directly; the wait is the same.
            uwr.SendWebRequest();

            while (!uwr.isDone)
            {
                yield return null;
            }

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("NetworkError");
                LoadThisPackageList();
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.NetworkError();
                uwr.Dispose();
                yield break;
            }

            // Merge rule: a returned item with a higher version than the stored item of the same
            // name replaces it (the new item goes to the end of the array), an equal or lower
            // version keeps the stored item, and an unknown name is appended. For example, stored
            // Race 1.2 with returned 1.3 is replaced, while returned 1.1 is ignored.
            try
            {
                JObject catchData = JObject.Parse(uwr.downloadHandler.text);
                JArray userData = catchData["package"] as JArray;

                if (GetUserPackageData != null)
                {
                    JArray baseData = GetUserPackageData["package"] as JArray;
                    // base check
                    for (int i = 0; i < userData.Count; i++)
                    {
                        JObject item = userData[i] as JObject;
                        string name = ((string)item["name"]);
                        // System.Version needs two to four numeric parts; a version that does not
                        // parse throws into the empty catch, leaving the merges already made in
                        // place, because baseData is the same JArray that GetUserPackageData
                        // holds.
                        Version vaule = new Version((string)item["ver"]);

                        bool add = false;
                        for (int k = 0; k < baseData.Count; k++)
                        {
                            JObject item2 = baseData[k] as JObject;
                            string name2 = ((string)item2["name"]);
                            Version vaule2 = new Version((string)item2["ver"]);

                            if (name2.Equals(name))
                            {
                                add = true;

                                if (vaule <= vaule2)
                                {
                                    break;
                                }
                                else
                                {
                                    baseData.RemoveAt(k);
                                    baseData.Add(item);
                                }
                                break;
                            }
                        }

                        if (!add)
                        {
                            baseData.Add(item);
                        }
                    }

                    GetUserPackageData["package"] = baseData;
                }
                else
                {
                    GetUserPackageData = catchData;
                }
            }
            catch
            {

            }

            uwr.Dispose();
        }

        Debug.LogError("content list check");
        // Runs even when parsing failed; a GetUserPackageData without a "package" array is treated
        // as a network error there.
        StartCoroutine(LoadThisPackageList(GetUserPackageData));
    }

    /// <summary>
    /// Posts the OS name and stores the whole reply as GetUserPackageData, or null if it does not
    /// parse. When the config's checkPass is false it compares with the local list right away;
    /// otherwise it first merges the buy and new-buy lists.
    /// </summary>
    public IEnumerator GetBasePackageRequest()
    {
        Debug.LogError("content list base check");
        string url = string.Format($"http://launcher-server.example:38172/bbs/SMT.BaseCheck.php");

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("mb_os", LauncherMainScript.strOS));

        using (UnityWebRequest uwr = UnityWebRequest.Post(url, formData))
        {
            uwr.SendWebRequest();

            while (!uwr.isDone)
            {
                yield return null;
            }

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("NetworkError");
                LoadThisPackageList();
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.NetworkError();
                uwr.Dispose();
                yield break;
            }

            try
            {
                JObject catchData = JObject.Parse(uwr.downloadHandler.text);
                GetUserPackageData = catchData;
            }
            catch
            {
                GetUserPackageData = null;
            }

            uwr.Dispose();
        }

        Debug.LogError("content list base check");
        if (!SingletonA<ATSConfig>.Instance.GetValueBool("checkPass"))
        {
            StartCoroutine(LoadThisPackageList(GetUserPackageData));
        }
        else
        {
            StartCoroutine(GetBuyPackageRequest());
        }
    }

    /// <summary>
    /// Posts the board serial and OS name, merges the returned packages into GetUserPackageData by
    /// the same rule as GetNewBuyPackageRequest, then chains that request.
    /// </summary>
    public IEnumerator GetBuyPackageRequest()
    {
        Debug.LogError("content list buy check");
        string url = string.Format($"http://launcher-server.example:38172/bbs/SMT.BuyCheck.php");
        string strSerial = SingletonA<ATSConfig>.Instance.GetValueString("checkPcbSerial");

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("mb_pcbserial", strSerial));
        formData.Add(new MultipartFormDataSection("mb_os", LauncherMainScript.strOS));

        using (UnityWebRequest uwr = UnityWebRequest.Post(url, formData))
        {
            uwr.SendWebRequest();

            while (!uwr.isDone)
            {
                yield return null;
            }

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("NetworkError");
                LoadThisPackageList();
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.NetworkError();
                uwr.Dispose();
                yield break;
            }

            try
            {
                JObject catchData = JObject.Parse(uwr.downloadHandler.text);
                JArray userData = catchData["package"] as JArray;

                if (GetUserPackageData != null)
                {
                    JArray baseData = GetUserPackageData["package"] as JArray;
                    // boot check
                    for (int i = 0; i < userData.Count; i++)
                    {
                        JObject item = userData[i] as JObject;
                        string name = ((string)item["name"]);
                        Version vaule = new Version((string)item["ver"]);

                        bool add = false;
                        for (int k = 0; k < baseData.Count; k++)
                        {
                            JObject item2 = baseData[k] as JObject;
                            string name2 = ((string)item2["name"]);
                            Version vaule2 = new Version((string)item2["ver"]);

                            if (name2.Equals(name))
                            {
                                add = true;

                                if (vaule <= vaule2)
                                {
                                    break;
                                }
                                else
                                {
                                    baseData.RemoveAt(k);
                                    baseData.Add(item);
                                }
                                break;
                            }
                        }

                        if (!add)
                        {
                            baseData.Add(item);
                        }
                    }

                    GetUserPackageData["package"] = baseData;
                }
                else
                {
                    GetUserPackageData = catchData;
                }
            }
            catch
            {

            }

            uwr.Dispose();
        }

        Debug.LogError("content list check");
        StartCoroutine(GetNewBuyPackageRequest());
    }

    /// <summary>
    /// Queue shared by OnPackageRemoved, LoadThisPackageList(JObject) and CheckUserPackages; each
    /// clears it before filling it.
    /// </summary>
    private Queue<RemoveItem> removeApks;
    /// <summary>
    /// Removes every local game that the given array does not mark as installed. For each one it
    /// deletes the icon, drops the entry from jArrayList by package path, saves, refreshes the UI
    /// without rescanning, and then deletes the game folders one every two seconds.
    /// </summary>
    private IEnumerator OnPackageRemoved(JArray jarray)
    {
        if (removeApks != null)
        {
            removeApks.Clear();
        }
        else
        {
            removeApks = new Queue<RemoveItem>();
        }

        for (int i = 0; i < jArrayList.Count; i++)
        {
            string name = jArrayList[i]["name"].ToString();
            string package = jArrayList[i]["package"].ToString();
            // A local entry also matches by its executable name without extension, so
            // "...\Race\Race.exe" matches a server item named "Race" even when the display names
            // differ.
            string strSplitPackage = package.Substring(package.LastIndexOf('\\') + 1);
            strSplitPackage = strSplitPackage.Replace(".exe", "");
            bool brComMoved = true;
            for (int j = 0; j < jarray.Count; j++)
            {
                string packageName = jarray[j]["name"].ToString();
                if (name.Equals(packageName) || strSplitPackage.Equals(packageName))
                {
                    if ((bool)jarray[j]["install"])
                    {
                        brComMoved = false;
                        break;
                    }
                }
            }

            if (brComMoved)
            {
                RemoveIcon(name);

                RemoveItem item = new RemoveItem
                {
                    name = name,
                    package = package
                };
                removeApks.Enqueue(item);
            }
        }

        // data matching..!!
        for (int i = 0; i < removeApks.Count; i++)
        {
            for (int j = 0; j < jArrayList.Count; j++)
            {
                // Only the first entry with the same package path is removed for each queued item.
                if (((string)jArrayList[j]["package"]).Equals(removeApks.ElementAt(i).package))
                {
                    jArrayList.RemoveAt(j);
                    break;
                }
            }
        }

        SaveJsonData();

        // setinfo - list
        coListRefresh = StartCoroutine(ListRefresh(0, false));

        while (removeApks.Count > 0)
        {
            RemoveItem item = removeApks.Dequeue();
            // Deletes the game folders and drops the name from the config's allowed list.
            RemovePackage(item);
            Debug.LogError(string.Format("Remove start {0}", item.name));
            yield return new WaitForSeconds(2.0f);
        }
    }

    /// <summary>
    /// Compares the server package list with the local file. Local games the server does not mark
    /// as installed are removed; server items marked as installed are queued for download when they
    /// are missing locally or newer than the local version; then the notice is shown. An empty
    /// local list queues every installed-marked item without comparing versions.
    /// </summary>
    private IEnumerator LoadThisPackageList(JObject js)
    {
        JArray jarray = js?["package"] as JArray;
        // An answer that is no package list is handled as the network error it stands for.
        if (jarray == null)
        {
            LoadThisPackageList();
            Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
            Singleton<LauncherUINoticePage>.Instance.NetworkError();
            yield break;
        }

        // GetApkRequest and GetLauncherPath write their downloads into this folder.
        MHFileManager.CreateDirectory("temp");

        if (File.Exists(jPath))
        {
            try
            {
                string strJsonText = Singleton<LibAES256>.Instance.Read(jPath);

                jObjectPackageInformation = JObject.Parse(strJsonText);
            }
            catch (Exception)
            {
                // 잘못된 파일로 사용하기엔 어려우니 지워주자
                try 
                { 
                    File.Delete(jPath); 
                }
                catch (Exception) 
                { 
                }

                Debug.LogError("object formet error");
                jObjectPackageInformation = new JObject();
            }


            if (jObjectPackageInformation.ContainsKey(key))
            {
                jArrayList = jObjectPackageInformation[key] as JArray;
                Debug.Log("load object");
            }
            else
            {
                jArrayList = new JArray();
                Debug.Log("new object");
            }
        }
        else
        {
            // first time Boot
            jObjectPackageInformation = new JObject();
            jArrayList = new JArray();
            jObjectPackageInformation.Add(key, jArrayList);
        }


        // load finish!
        // package Check
        CheckPackage();

        if (jArrayList.Count > 0)
        {
            // Clears the new flags and saves before the removal pass.
            AllUndisableNew();
            Debug.Log("package remove check");
            if (removeApks != null)
            {
                removeApks.Clear();
            }
            else
            {
                removeApks = new Queue<RemoveItem>();
            }

            for (int i = 0; i < jArrayList.Count; i++)
            {
                string name = jArrayList[i]["name"].ToString();
                string package = jArrayList[i]["package"].ToString();
                string packageName = package.Substring(package.LastIndexOf('\\') + 1);
                packageName = packageName.Replace(".exe", "");

                bool brComMoved = true;
                for (int j = 0; j < jarray.Count; j++)
                {
                    string packageName2 = jarray[j]["name"].ToString();
                    if (name.Equals(packageName2) || packageName.Equals(packageName2))
                    {
                        if ((bool)jarray[j]["install"])
                        {
                            brComMoved = false;
                            break;
                        }
                    }
                }

                if (brComMoved)
                {
                    // Network games keep their icon under the name with " NET" appended, the same
                    // name GetGameThumbnail uses.
                    if (name.Contains("(MASTER)") || name.Contains("(SLAVE)"))
                    {
                        name = name + " NET";
                    }
                    RemoveIcon(name);

                    RemoveItem item = new RemoveItem
                    {
                        name = name,
                        package = package
                    };
                    removeApks.Enqueue(item);
                }
            }

            // data matching..!!
            for (int i = 0; i < removeApks.Count; i++)
            {
                for (int j = 0; j < jArrayList.Count; j++)
                {
                    if (((string)jArrayList[j]["package"]).Equals(removeApks.ElementAt(i).package))
                    {
                        jArrayList.RemoveAt(j);
                        break;
                    }
                }
            }

            SaveJsonData();

            // setinfo - list
            coListRefresh = StartCoroutine(ListRefresh(0, false));

            // Gives the refresh half a second before folders start to be deleted two seconds
            // apart.
            yield return new WaitForSeconds(0.5f);

            while (removeApks.Count > 0)
            {
                RemoveItem item = removeApks.Dequeue();
                RemovePackage(item);
                yield return new WaitForSeconds(2.0f);
            }

            Debug.Log("package install check");
            if (apkList != null)
            {
                apkList.Clear();
            }
            else
            {
                apkList = new Queue<string>();
            }

            if (iconList != null)
            {
                iconList.Clear();
            }
            else
            {
                iconList = new Queue<string>();
            }

            for (int i = 0; i < jarray.Count; i++)
            {
                // Only server items flagged install are candidates for download.
                bool brNew = (bool)jarray[i]["install"];
                if (brNew) // install check
                {
                    // Stays true when no local entry matches (a new install) or when the local
                    // version is older (an update); an equal or newer local version turns it
                    // false. For example, server Race 1.3 against local "1.2" is queued and its
                    // icon is marked stale, while local "1.3" is skipped.
                    bool brNewItem = true;
                    string name = jarray[i]["name"].ToString();
                    Version currentVer = new Version(jarray[i]["ver"].ToString());
                    for (int j = 0; j < jArrayList.Count; j++)
                    {
                        string name2 = jArrayList[j]["name"].ToString();
                        string package = jArrayList[j]["package"].ToString();
                        Version oldVer;
                        try
                        {
                            // Spaces are stripped before parsing, and an unparsable local version
                            // counts as 1.0.0, so any server version above that triggers an
                            // update.
                            oldVer = new Version(jArrayList[j]["ver"].ToString().Replace(" ", ""));
                        }
                        catch (Exception e)
                        {
                            Debug.Log(e);
                            oldVer = new Version(1, 0, 0);
                        }

                        string packageName = package.Substring(package.LastIndexOf('\\') + 1);
                        packageName = packageName.Replace(".exe", "");

                        if (name2.Equals(name) || packageName.Equals(name))
                        {
                            if (currentVer > oldVer)
                            {
                                if (name2.Contains("(MASTER)") || name2.Contains("(SLAVE)"))
                                {
                                    name2 = name2 + " NET";
                                }
                                // Only updates queue a stale icon; fresh installs add nothing to
                                // iconList.
                                iconList.Enqueue(name2);
                            }
                            else
                            {
                                brNewItem = false;
                            }
                            break;
                        }

                    }

                    if (brNewItem)
                    {
                        // The header is added once; when GetLauncherVer already found a launcher
                        // update, its header is shared.
                        if (stringBuilder.Length <= 0)
                        {
                            stringBuilder.AppendLine(strUpdateTitle);
                        }

                        // Each notice line reads "<fullname> VER_<ver>", and the matching download
                        // URI joins apkList in the same order.
                        string ver = string.Format("{0} VER_{1}", jarray[i]["fullname"].ToString(), jarray[i]["ver"].ToString());
                        stringBuilder.AppendLine(ver);
                        string apkUri = jarray[i]["uri"].ToString();
                        strInstallPackage = jarray[i]["name"].ToString();
                        apkList.Enqueue(apkUri);
                    }
                }
            }

            if (stringBuilder.Length > 0)
            {
                // The settings page is closed before the notice opens over it.
                if (LauncherMainScript.eGAME_STATE == GAME_STATE.SETTING)
                {
                    Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);
                }

                Singleton<LauncherUINoticePage>.Instance.StartShow(true);
                Singleton<LauncherUINoticePage>.Instance.SetNoticeText(stringBuilder.ToString());
                Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);
            }
            else
            {
                // Without a popup request, a quiet check only releases the command post's checking
                // state.
                if (bIsPopup)
                {
                    stringBuilder.AppendLine(strNotUpdateTitle);

                    if (LauncherMainScript.eGAME_STATE == GAME_STATE.SETTING)
                    {
                        Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);
                    }

                    Singleton<LauncherUINoticePage>.Instance.StartShow(false);
                    Singleton<LauncherUINoticePage>.Instance.SetNoticeText(stringBuilder.ToString());
                    Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
                }
                else
                {
                    Singleton<LauncherUICommandPost>.Instance.PackageCheck(false);
                }
            }
        }
        else
        {
            if (apkList != null)
            {
                apkList.Clear();
            }
            else
            {
                apkList = new Queue<string>();
            }

            if (iconList != null)
            {
                iconList.Clear();
            }
            else
            {
                iconList = new Queue<string>();
            }

            // With no local entries there is nothing to compare against, so every item flagged
            // install is queued.
            for (int i = 0; i < jarray.Count; i++)
            {
                bool brNew = (bool)jarray[i]["install"];
                if (brNew) // install check
                {
                    if (stringBuilder.Length <= 0)
                    {
                        stringBuilder.AppendLine(strUpdateTitle);
                    }

                    string ver = string.Format("{0} VER_{1}", jarray[i]["fullname"].ToString(), jarray[i]["ver"].ToString());
                    stringBuilder.AppendLine(ver);
                    string apkUri = jarray[i]["uri"].ToString();
                    strInstallPackage = jarray[i]["name"].ToString();
                    apkList.Enqueue(apkUri);
                }
            }


            if (stringBuilder.Length > 0)
            {
                if (LauncherMainScript.eGAME_STATE == GAME_STATE. SETTING)
                {
                    Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);
                }

                Singleton<LauncherUINoticePage>.Instance.StartShow(true);
                Singleton<LauncherUINoticePage>.Instance.SetNoticeText(stringBuilder.ToString());
                Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);
            }
            else
            {
                if (bIsPopup)
                {
                    stringBuilder.AppendLine(strNotUpdateTitle);

                    if (LauncherMainScript.eGAME_STATE == GAME_STATE.SETTING)
                    {
                        Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);
                    }

                    Singleton<LauncherUINoticePage>.Instance.StartShow(false);
                    Singleton<LauncherUINoticePage>.Instance.SetNoticeText(stringBuilder.ToString());
                    Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
                }
                else
                {
                    Singleton<LauncherUICommandPost>.Instance.PackageCheck(false);
                }
            }
        }
    }

    /// <summary>
    /// Downloads a game's icon from the server's icon folder, with spaces in the name turned into
    /// underscores ("Race NET" becomes Race_NET.png). A successful download is saved to path for
    /// later loads. On error a blank 2x2 texture stands in and nothing is saved, so the next
    /// rebuild requests the icon again.
    /// </summary>
    public IEnumerator GetIconRequest(string path, string game)
    {
        string strPath = game.Replace(' ', '_');
        string url = string.Format("http://launcher-server.example:38172/img/apkicons/{0}.png", strPath);

        Texture2D tex = null;
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
        {
            uwr.disposeCertificateHandlerOnDispose = true;
            uwr.disposeDownloadHandlerOnDispose = true;
            uwr.disposeUploadHandlerOnDispose = true;

            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("Thumbnail Load error");
                Debug.Log(uwr.error);

                // iconfile rescue
                tex = new Texture2D(2, 2);
                SetPackageInformation(tex, game);

                uwr.Dispose();
            }
            else
            {
                tex = DownloadHandlerTexture.GetContent(uwr);
                byte[] pngData = tex.EncodeToPNG();

                SaveThumbnail(path, pngData);

                uwr.Dispose();
            }
        }

        if (tex != null)
        {
            SetPackageInformation(tex, game);
        }
    }

    /// <summary>
    /// Derives the item name from the URI's file name: the last segment, cut at the first '.' and
    /// then at the first '_'. For example, ".../Race_1.3.zip" gives "Race". It then looks up that
    /// item's fullname for the UI, downloads the whole file into memory and writes it to the temp
    /// folder as &lt;name&gt;.zip before installing it.
    /// </summary>
    public IEnumerator GetApkRequest(string uri)
    {
        string[] split = uri.Split('/');
        string strSaveName = split[split.Length - 1].Split('.')[0];
        strSaveName = strSaveName.Split('_')[0];

        JArray jarray;
        string fullname = "";
        if (GetUserPackageData != null)
        {
            jarray = GetUserPackageData["package"] as JArray;
            for (int i = 0; i < jarray.Count; i++)
            {
                if (((string)jarray[i]["name"]).Equals(strSaveName))
                {
                    fullname = (string)jarray[i]["fullname"];
                    break;
                }
            }
        }

        strInstallPackageName = fullname;
        Singleton<LauncherUIUpdatePage>.Instance.SetText(fullname, 0);
        string path = "";
        using (UnityWebRequest uwr = UnityWebRequest.Get(uri))
        {
            uwr.disposeCertificateHandlerOnDispose = true;
            uwr.disposeDownloadHandlerOnDispose = true;
            uwr.disposeUploadHandlerOnDispose = true;
            uwr.SendWebRequest();

            bool downStart = false;
            while (!uwr.isDone)
            {
                // SetDownload receives the progress value only once, on the first polled frame.
                if (!downStart)
                {
                    Singleton<LauncherUIUpdatePage>.Instance.SetDownload(uwr.downloadProgress);
                    downStart = true;
                }

                yield return null;
            }

            // On failure the update page closes and path stays empty, so nothing is installed and
            // the queue is not advanced.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("Load error");
                Debug.Log(uwr.error);
                LoadThisPackageList(false);
                Singleton<LauncherUIUpdatePage>.Instance.Close();
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.NetworkError();
                uwr.Dispose();
            }
            else
            {
                Singleton<LauncherUIUpdatePage>.Instance.SetText(null, 3);
                byte[] bytesTocopy = uwr.downloadHandler.data;
                path = @"C:\FentaDor\FentaDor\Launcher\temp\" + strSaveName + ".zip";
                File.WriteAllBytes(path, bytesTocopy);
                bytesTocopy = null;

                uwr.Dispose();
                yield return null;
            }
        }

        // Installation starts only after a successful save, one frame after the request is
        // disposed.
        if (!path.Equals(""))
        {
            yield return null;
            InstallPackage(path);
        }
    }

    /// <summary>
    /// Loads a game's thumbnail from the icon folder, or downloads it when no file exists.
    /// (MASTER)/(SLAVE) names use an icon with " NET" appended, so "Race(MASTER)" loads
    /// "Race(MASTER) NET.png"; SetPackageInformation strips the suffix again when matching.
    /// </summary>
    private void GetGameThumbnail(string game)
    {
        if (game.Contains("(MASTER)") || game.Contains("(SLAVE)"))
        {
            game = game + " NET";
        }

        string path = "C:\\FentaDor\\FentaDor\\Launcher\\Icon\\" + game + ".png";
        if (File.Exists(path))
        {
            LoadThumbnail(path, game);
        }
        else
        {
            StartCoroutine(GetIconRequest(path, game));
        }
    }

    /// <summary>
    /// Makes sure the icon folder exists before the PNG bytes are written.
    /// </summary>
    private void SaveThumbnail(string path, byte[] data)
    {
        MHFileManager.CreateDirectory("Icon");
        File.WriteAllBytes(path, data);
    }

    /// <summary>
    /// LoadImage resizes the 2x2 placeholder to the file's size, and the load is synchronous, so
    /// the record gets its image before SetPackageStruct returns.
    /// </summary>
    private void LoadThumbnail(string path, string name)
    {
        Texture2D tex = new Texture2D(2, 2);
        tex.LoadImage(File.ReadAllBytes(path));
        SetPackageInformation(tex, name);
    }

    /// <summary>
    /// Assigns the texture and a full-size sprite, pivoted at the centre, to the first record with
    /// the same name; the " NET" suffix is removed for network names first.
    /// </summary>
    private void SetPackageInformation(Texture2D texture, string name)
    {
        if (name.Contains("(MASTER)") || name.Contains("(SLAVE)"))
        {
            name = name.Replace(" NET", "");
        }

        for (int i = 0; i < listPackageInformation.Count; i++)
        {
            if (listPackageInformation[i].name.Equals(name))
            {
                listPackageInformation[i].texture = texture;
                Rect newSpr = new Rect(0, 0, texture.width, texture.height);
                listPackageInformation[i].sprite = Sprite.Create(texture, newSpr, new Vector2(.5f, .5f));
                break;
            }
        }
    }

    /// <summary>
    /// Updates the bookmark both in the UI record and in the JSON entry and saves it; the list is
    /// not re-sorted here.
    /// </summary>
    public void BookmarkCheck(string game, bool bookmark)
    {
        for (int i = 0; i < listPackageInformation.Count; i++)
        {
            if (listPackageInformation[i].name.Equals(game))
            {
                listPackageInformation[i].book = bookmark;
                break;
            }
        }

        for (int i = 0; i < jArrayList.Count; i++)
        {
            if (((string)jArrayList[i]["name"]).Equals(game))
            {
                jArrayList[i]["book"] = bookmark;
                break;
            }
        }

        SaveJsonData();
    }

    private void SetDevicePackageList()
    {
    }

    /// <summary>
    /// Deletes the folder two levels above the executable, and only where PackageZip exists. For
    /// example, "&lt;root&gt;\Race\Race\Race.exe" gives "&lt;root&gt;\Race\Race" and then
    /// "&lt;root&gt;\Race", which is deleted recursively. Unless refresh is false, the name is also
    /// removed from the config's checkpackage list.
    /// </summary>
    private void RemovePackage(RemoveItem item, bool refresh = true)
    {
        if (packageZip != null)
        {
            string packagePath = item.package.Substring(0, item.package.LastIndexOf('\\'));
            string gamePath = packagePath.Substring(0, packagePath.LastIndexOf('\\'));

            if (Directory.Exists(gamePath))
            {
                Directory.Delete(gamePath, true);
            }
        }

        if(refresh) 
        { 
            RemoveCheckPackage(item.name);
        }
    }

    /// <summary>
    /// Waits the given delay, optionally rescans the disk, then rebuilds the records and sorts them
    /// with the last used mode.
    /// </summary>
    private IEnumerator ListRefresh(float dealy, bool checkPackage = true)
    {
        yield return new WaitForSeconds(dealy);

        if (checkPackage)
        {
            CheckPackage();
        }

        SetPackageStruct();
        StartCoroutine(SortPackageList(sortIndex));
    }

    // -------------------------
    bool _bIsFactoryReset;
    /// <summary>
    /// Shows install step 1 on the update page, except during a factory reset, which has its own
    /// text.
    /// </summary>
    private void InstallPackage(string package)
    {
        if (!_bIsFactoryReset)
        {
            Singleton<LauncherUIUpdatePage>.Instance.SetText(null, 1);
        }
        StartCoroutine(InstallZip(package));
    }

    /// <summary>
    /// Unzips a downloaded package, but only where PackageZip exists. For "...\temp\Race.zip" the
    /// folder part is "\Race" (the backslash is kept), giving a patch target under Patches\Race and
    /// an extract target under Games\Race\Race, which is the layout GetGames expects. The zip is
    /// deleted whatever the outcome.
    /// </summary>
    private IEnumerator InstallZip(string package)
    {
        yield return null;

        if (packageZip != null)
        {
            string strPackageFolder = package.Substring(package.LastIndexOf('\\')).Replace(".zip", "");
            string createTarget = "Patches" + strPackageFolder;
            string extractTarget = "Games" + strPackageFolder + strPackageFolder;

            createTarget = @"C:\Fentador\Fentador\" + createTarget;
            extractTarget = @"C:\Fentador\Fentador\" + extractTarget;

            if (packageZip.UnZipFile(package, createTarget, extractTarget))
            {
                GetInstallSuccess("Success");
            }
            else
            {
                GetInstallSuccess("Fail");
            }

            if (File.Exists(package))
            {
                File.Delete(package);
            }
        }
    }

    public void GetCmdResult(string result)
    {
    }

    /// <summary>
    /// Any result text containing "Success" counts as success.
    /// </summary>
    public void GetInstallSuccess(string result)
    {
        StartCoroutine(CoInstallSuccess(result));
    }

    /// <summary>
    /// Finishes one install and advances the queue. It frees memory, records a successful item as
    /// allowed, deletes one stale icon, refreshes the list with a rescan after one second, waits
    /// five seconds, then starts the next queued item or closes the update page.
    /// </summary>
    private IEnumerator CoInstallSuccess(string result)
    {
        if (coInstallCheck != null)
        {
            StopCoroutine(coInstallCheck);
        }

        // Asks the native plugin to clean RAM when it is bound, then forces a garbage collection
        // and clears cookies after the large download.
        AndroidDropCaches();
        GC.Collect();
        UnityWebRequest.ClearCookieCache();

        if (result.Contains("Success"))
        {
            if (!_bIsFactoryReset)
            {
                // Adding the name to checkpackage is what lets RunItem and CheckUserPackages keep
                // the new game.
                AddCheckPackage(strInstallPackageName);
                Singleton<LauncherUIUpdatePage>.Instance.SetText(null, 2);

                if (iconList.Count > 0)
                {
                    string name = iconList.Dequeue();
                    RemoveIcon(name);
                    // For network games the title and network images of the base name go stale
                    // too. For example, "Race(MASTER) NET" becomes "Race", which removes "Race
                    // Title.png" and "Race Network.png".
                    if (name.Contains("(MASTER)") || name.Contains("(SLAVE)"))
                    {
                        string removeIcon = name.Replace("(MASTER)", "");
                        removeIcon = removeIcon.Replace("(SLAVE)", "");
                        removeIcon = removeIcon.Replace(" NET", "");

                        RemoveIcon(removeIcon + " Title");
                        RemoveIcon(removeIcon + " Network");
                    }
                }
            }

            if (coListRefresh != null)
            {
                StopCoroutine(coListRefresh);
            }
            coListRefresh = StartCoroutine(ListRefresh(1, true));

            yield return new WaitForSeconds(5f);

            // During a factory reset the queued value is passed straight to InstallPackage instead
            // of being downloaded.
            if (apkList.Count > 0)
            {
                if (!_bIsFactoryReset)
                {
                    StartCoroutine(GetApkRequest(apkList.Dequeue()));
                }
                else
                {
                    InstallPackage(apkList.Dequeue());
                }
            }
            else
            {
                if (!_bIsFactoryReset)
                {
                    Singleton<LauncherUIUpdatePage>.Instance.DelayClose(false);
                }
                else
                {
                    // The last item of a factory reset clears the reset flag, reloads the list and
                    // closes the page in reset mode.
                    _bIsFactoryReset = false;
                    LoadThisPackageList();
                    Singleton<LauncherUIUpdatePage>.Instance.DelayClose(true);
                }
            }
        }
        else
        {
            // A failed install skips AddCheckPackage but otherwise moves through the queue in the
            // same way.
            if (!_bIsFactoryReset)
            {
                Singleton<LauncherUIUpdatePage>.Instance.SetText(null, 2);

                if (iconList.Count > 0)
                {
                    string name = iconList.Dequeue();
                    RemoveIcon(name);
                    if (name.Contains("(MASTER)") || name.Contains("(SLAVE)"))
                    {
                        string removeIcon = name.Replace("(MASTER)", "");
                        removeIcon = removeIcon.Replace("(SLAVE)", "");
                        removeIcon = removeIcon.Replace(" NET", "");

                        RemoveIcon(removeIcon + " Title");
                        RemoveIcon(removeIcon + " Network");
                    }
                }
            }

            if (coListRefresh != null)
            {
                StopCoroutine(coListRefresh);
            }
            coListRefresh = StartCoroutine(ListRefresh(1, true));

            yield return new WaitForSeconds(5f);

            if (apkList.Count > 0)
            {
                if (!_bIsFactoryReset)
                {
                    StartCoroutine(GetApkRequest(apkList.Dequeue()));
                }
                else
                {
                    InstallPackage(apkList.Dequeue());
                }
            }
            else
            {
                if (!_bIsFactoryReset)
                {
                    Singleton<LauncherUIUpdatePage>.Instance.DelayClose(false);
                }
                else
                {
                    _bIsFactoryReset = false;
                    LoadThisPackageList();
                    Singleton<LauncherUIUpdatePage>.Instance.DelayClose(true);
                }
            }
        }
    }
    // ---------------------

    public void Run(string package)
    {
        // Marks the command post as busy, then launches the game. On Android it disconnects the
        // serial ports, grants storage access and asks the native plugin to run the app,
        // reconnecting only if that fails. Elsewhere it turns off the serial interface, does
        // nothing if a process with the executable's name is already running, and starts the
        // executable otherwise, turning the serial interface back on only if starting throws.
        Singleton<LauncherUICommandPost>.Instance.PackageCheck(true);
        if (Application.platform == RuntimePlatform.Android)// android os
        {
            if (nu != null)
            {
                SerialDisconnect();
                SetPermission(package);
                if (nu.CallStatic<bool>("RunApp", package))
                {
                    SerialDisconnect();
                    return;
                }
                else
                {
                    SerialConnect();
                }
            }
        }
        else
        {
            MHSerialInterface.Instance.SetActive(false);
            try
            {
                // The process name is the executable's file name without ".exe", e.g. "Race" for
                // "...\Race.exe".
                string name = package.Substring(package.LastIndexOf('\\') + 1).Replace(".exe", "");
                if (MHFileManager.ProcessCheck(name)) 
                {
                    return;
                }

                Process.Start(package);
            }
            catch (Exception)
            {
                MHSerialInterface.Instance.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Calls the plugin's writeExternalStorage with the package before launch.
    /// </summary>
    private void SetPermission(string package)
    {
        if (nu != null)
        {
            nu.CallStatic<bool>("writeExternalStorage", package);
        }
    }

    public void SerialDisconnect()
    {
        NativeInternaluart.Instance.Disconnect();
        Nativeuart.Instance.Disconnect();
    }

    public void SerialConnect()
    {
        NativeInternaluart.Instance.Connect();
        Nativeuart.Instance.Connect();
    }

    /// <summary>
    /// Destroys every record's texture and sprite and empties the list; the factory reset uses it
    /// before the games are restored.
    /// </summary>
    void OnDestroyItem()
    {
        for (int i = 0; i < listPackageInformation.Count; i++)
        {
            Destroy(listPackageInformation[i].texture);
            listPackageInformation[i].texture = null;

            Destroy(listPackageInformation[i].sprite);
            listPackageInformation[i].sprite = null;
        }

        listPackageInformation.Clear();
    }

    /// <summary>
    /// Waits about 200 seconds of frame time (Time.deltaTime is scaled game time), then refreshes
    /// the list and starts the next queued download.
    /// </summary>
    private IEnumerator ApkInstallCheckTimer()
    {
        float time = 0;
        while (time < 200)
        {
            time += Time.deltaTime;
            yield return null;
        }

        if (coListRefresh != null)
        {
            StopCoroutine(coListRefresh);
        }

        coListRefresh = StartCoroutine(ListRefresh(0.2f));

        if (apkList.Count > 0)
        {
            StartCoroutine(GetApkRequest(apkList.Dequeue()));
        }
    }

    /// <summary>
    /// Waits about 20 seconds of frame time, then refreshes the list with a rescan.
    /// </summary>
    private IEnumerator ApkRemoveCheckTimer()
    {
        float time = 0;
        while (time < 20)
        {
            time += Time.deltaTime;
            yield return null;
        }

        if (coListRefresh != null)
        {
            StopCoroutine(coListRefresh);
        }
        coListRefresh = StartCoroutine(ListRefresh(0.2f));
    }

    /// <summary>
    /// Posts the OS name and compares the server's launcher version with Application.version. For
    /// example, remote "1.4.0" against current "1.3.9" adds the header and a launcher line to the
    /// notice and stores the version and URI for UpdateStart. The chain then continues with
    /// GetBasePackageRequest whether or not an update was found.
    /// </summary>
    IEnumerator GetLauncherVer()
    {
        Debug.LogError("launcher update check.....");
        string url = string.Format($"http://launcher-server.example:38172/bbs/SMT.LauncherCheck.php");

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("mb_os", LauncherMainScript.strOS));

        using (UnityWebRequest uwr = UnityWebRequest.Post(url, formData))
        {
            uwr.SendWebRequest();

            while (!uwr.isDone)
            {
                yield return null;
            }

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("Load error");
                Debug.Log(uwr.error);
                LoadThisPackageList();
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.NetworkError();
                uwr.Dispose();
                yield break;
            }
            else
            {
                JObject catchData = JObject.Parse(uwr.downloadHandler.text);
                // check version check
                Version remoteVer = new Version((string)catchData["ver"]);
                Version currentVer = new Version(Application.version);

                if (remoteVer > currentVer)
                {
                    MHFileManager.CreateDirectory("temp");
                    stringBuilder.AppendLine(strUpdateTitle);
                    stringBuilder.AppendLine(string.Format("LAUNCHER VER_{0}", (string)catchData["ver"]));
                    launcherDownloadVer = (string)catchData["ver"];
                    launcherDownloadUri = ((string)catchData["uri"]).ToString();
                }
                uwr.Dispose();
            }
        }

        StartCoroutine(GetBasePackageRequest());
    }

    /// <summary>
    /// Downloads the new launcher into the temp folder as launcher.zip, shows step 1, waits three
    /// seconds, then starts the first queued game download or closes the update page.
    /// </summary>
    public IEnumerator GetLauncherPath(string ver, string uri)
    {
        string saveFileName = "launcher";
        Singleton<LauncherUIUpdatePage>.Instance.SetText(0);

        using (UnityWebRequest uwr = UnityWebRequest.Get(uri))
        {
            uwr.SendWebRequest();

            bool downStart = false;
            while (!uwr.isDone)
            {
                if (!downStart)
                {
                    Singleton<LauncherUIUpdatePage>.Instance.SetDownload(uwr.downloadProgress);
                    downStart = true;
                }

                yield return null;
            }

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("Load error");
                Debug.Log(uwr.error);
                Singleton<LauncherUIUpdatePage>.Instance.Close();
                Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                Singleton<LauncherUINoticePage>.Instance.NetworkError();
                uwr.Dispose();
            }
            else
            {
                byte[] bytesTocopy = uwr.downloadHandler.data;
                string path = @"C:\FentaDor\FentaDor\Launcher\temp\" + saveFileName + ".zip";
                File.WriteAllBytes(path, bytesTocopy);
                bytesTocopy = null;

                uwr.Dispose();
            }
        }

        Singleton<LauncherUIUpdatePage>.Instance.SetText(1);

        yield return new WaitForSeconds(3f);

        if (apkList != null && apkList.Count > 0)
        {
            StartCoroutine(GetApkRequest(apkList.Dequeue()));
        }
        else
        {
            Singleton<LauncherUIUpdatePage>.Instance.DelayClose(false);
        }
    }

    /// <summary>
    /// Deletes a cached icon by its name; a name with no file is ignored.
    /// </summary>
    public void RemoveIcon(string name)
    {
        string path = @"C:\FentaDor\FentaDor\Launcher\Icon\" + name + ".png";
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    public void AndroidDropCaches()
    {
        if (nu != null)
        {
            nu.CallStatic("CleanRam");
        }
    }

    /// <summary>
    /// Deletes the whole icon folder, then copies each icon from the old-version icon folder into
    /// the launcher's icon folder, overwriting files; a missing source folder copies nothing. Each
    /// target name is the source's file name taken from its last '/', e.g. "/Race.png".
    /// </summary>
    public void CopyIcon()
    {
        RemoveAllIcon();

        var sourcepath = @"C:/Fentador/Fentador/OldVersion/Icon/";
        var targetpath = @"C:/Fentador/Fentador/Launcher/Icon";

        MHFileManager.CreateDirectory("Icon");

        string[] fileList = Directory.Exists(sourcepath) ? Directory.GetFiles(sourcepath) : new string[0];
        for (int i = 0; i < fileList.Length; i++)
        {
            string sourceFile = fileList[i];
            string targetFile = targetpath + sourceFile.Substring(sourceFile.LastIndexOf('/'));
            File.Copy(fileList[i], targetFile, true);
        }
    }

    /// <summary>
    /// Copies a folder tree recursively. It throws if the source is missing, and because CopyTo is
    /// called without overwrite, it also throws when a target file already exists.
    /// </summary>
    private void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
    {
        // Get the subdirectories for the specified directory.
        DirectoryInfo dir = new DirectoryInfo(sourceDirName);

        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException(
                "Source directory does not exist or could not be found: "
                + sourceDirName);
        }

        DirectoryInfo[] dirs = dir.GetDirectories();

        // If the destination directory doesn't exist, create it.
        if (!Directory.Exists(destDirName))
        {
            Directory.CreateDirectory(destDirName);
        }

        // Get the files in the directory and copy them to the new location.
        FileInfo[] files = dir.GetFiles();
        foreach (FileInfo file in files)
        {
            string temppath = Path.Combine(destDirName, file.Name);
            file.CopyTo(temppath, false);
        }

        // If copying subdirectories, copy them and their contents to new location. 
        if (copySubDirs)
        {
            foreach (DirectoryInfo subdir in dirs)
            {
                string temppath = Path.Combine(destDirName, subdir.Name);
                DirectoryCopy(subdir.FullName, temppath, copySubDirs);
            }
        }
    }
    /// <summary>
    /// Deletes the package file, then copies the old-version games on a background thread while
    /// CoCheckCopy polls for the end on the main thread.
    /// </summary>
    private void PackageReset()
    {
        try
        {
            File.Delete(jPath);
            Debug.LogError($"package Remove Ok");
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        // file copy
        MHFileManager.CreateDirectory("temp");

        // The flag is set before the thread starts so the poll cannot see false and finish early.
        bIsCopy = true;
        if (copyThread != null)
        {
            copyThread.Abort();
        }
        copyThread = null;
        copyThread = new Thread(new ThreadStart(CopyThread));
        copyThread.Start();
        StartCoroutine(CoCheckCopy());
    }

    Thread copyThread;
    bool bIsCopy;
    /// <summary>
    /// Runs on the worker thread. Copy errors are logged and bIsCopy is cleared in every case, so
    /// the poll always ends.
    /// </summary>
    void CopyThread()
    {
        var sourcepath = @"C:\Fentador\Fentador\OldVersion\Games";
        var targetpath = @"C:\Fentador\Fentador\Games";
        try
        {
            DirectoryCopy(sourcepath, targetpath, true);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        bIsCopy = false;
    }

    /// <summary>
    /// Once the copy is done it clears the reset flag, reloads the list (which rescans the restored
    /// folders) and closes the update page.
    /// </summary>
    IEnumerator CoCheckCopy()
    {
        while (bIsCopy)
        {
            yield return null;
        }

        _bIsFactoryReset = false;
        LoadThisPackageList();
        Singleton<LauncherUIUpdatePage>.Instance.DelayClose(true);
    }

    /// <summary>
    /// Deletes the platform's icon folder recursively; errors such as a missing folder are logged
    /// and ignored.
    /// </summary>
    private void RemoveAllIcon()
    {
        string path;
        if (Application.platform == RuntimePlatform.Android)
        {
            path = @"/storage/emulated/0/Android/data/com.fentador.smt/Icon/";
        }
        else
        {
            path = MHFileManager.PathForDocumentsFile("Icon/");
        }

        try
        {
            Directory.Delete(path, true);
            Debug.LogError($"{"Output/Icon"} Remove Ok");
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    // Factory reset
    // launcher update check not do this.
    // game info. / package info("package bin file")
    // icon file remove
    // game copy stream -> custom copy.

    public IEnumerator RemoveAllPackage()
    {
        // Runs the factory reset. It sets the reset flag, limits the config's allowed list to the
        // base packages, shows the reset page, deletes the games folder, drops the list, restores
        // the old icons and starts copying the old games. The single-frame yields let the page
        // update between steps.
        yield return null;

        _bIsFactoryReset = true;

        CheckListReplace();
        yield return new WaitForSeconds(2.0f);
        Singleton<LauncherUIUpdatePage>.Instance.StartShow();
        Singleton<LauncherUIUpdatePage>.Instance.SetFactoryResetText();
        yield return null;

        string path = "C:\\Fentador\\Fentador\\Games";

        yield return null;
        if (Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }
        yield return null;

        // Dropping the array makes GetGames skip recording until the package file is loaded again.
        jArrayList = null;
        OnDestroyItem();

        yield return null;
        CopyIcon();

        yield return null;
        Singleton<LauncherUIUpdatePage>.Instance.SetFactoryInstallText();
        yield return null;
        PackageReset();
    }

    /// <summary>
    /// Overwrites the config's checkpackage list with its basepackage list and saves, so after a
    /// reset only base games may run.
    /// </summary>
    private void CheckListReplace()
    {
        JObject etc2 = JObject.Parse(SingletonA<ATSConfig>.Instance.m_json.ToString());
        etc2["checkpackage"] = etc2["basepackage"];

        SingletonA<ATSConfig>.Instance.Replace(etc2.ToString());
        SingletonA<ATSConfig>.Instance.Save();
    }

    /// <summary>
    /// Appends {"name": AppName} to the config's checkpackage list unless an entry with that name
    /// is already there, then replaces and saves the config. For example, installing "Race" twice
    /// leaves a single entry.
    /// </summary>
    private void AddCheckPackage(string AppName)
    {
        JObject etc = JObject.Parse(SingletonA<ATSConfig>.Instance.m_json.ToString());
        JArray etcItem = etc["checkpackage"] as JArray;

        bool brNew = false;
        for (int i = 0; i < etcItem.Count; i++)
        {
            JObject item = etcItem[i] as JObject;
            string name = ((string)item["name"]);

            if (name.Equals(AppName))
            {
                brNew = true;
                break;
            }
        }

        if (!brNew)
        {
            JObject jsonobj = new JObject();
            jsonobj.Add("name", AppName);
            etcItem.Add(jsonobj);
        }

        etc["checkpackage"] = etcItem;
        SingletonA<ATSConfig>.Instance.Replace(etc.ToString());
        SingletonA<ATSConfig>.Instance.Save();
    }

    /// <summary>
    /// Removes the first checkpackage entry whose name matches and saves the config; a name that is
    /// not listed changes nothing.
    /// </summary>
    private void RemoveCheckPackage(string AppName)
    {
        JObject etc = JObject.Parse(SingletonA<ATSConfig>.Instance.m_json.ToString());
        JArray etcItem = etc["checkpackage"] as JArray;

        for (int i = 0; i < etcItem.Count; i++)
        {
            JObject item = etcItem[i] as JObject;
            string name = ((string)item["name"]);

            if (name.Equals(AppName))
            {
                etcItem.RemoveAt(i);
                break;
            }
        }

        etc["checkpackage"] = etcItem;
        SingletonA<ATSConfig>.Instance.Replace(etc.ToString());
        SingletonA<ATSConfig>.Instance.Save();
    }

    /// <summary>
    /// Removes local games that the config's checkpackage list does not name, matching by display
    /// name or executable name. Each one has its icon deleted and its entry dropped from
    /// jArrayList, and its folders are deleted two seconds apart. Saving is left to the caller.
    /// </summary>
    private IEnumerator CheckUserPackages()
    {
        JObject etc = JObject.Parse(SingletonA<ATSConfig>.Instance.m_json.ToString());
        JArray etcItem = etc["checkpackage"] as JArray;

        if (removeApks != null)
        {
            removeApks.Clear();
        }
        else
        {
            removeApks = new Queue<RemoveItem>();
        }

        for (int i = 0; i < jArrayList.Count; i++)
        {
            string name = jArrayList[i]["name"].ToString();
            string package = jArrayList[i]["package"].ToString();
            string strSplitPackage = package.Substring(package.LastIndexOf('\\') + 1);
            strSplitPackage = strSplitPackage.Replace(".exe", "");
            bool brComMoved = true;
            for (int j = 0; j < etcItem.Count; j++)
            {
                string packageName = etcItem[j]["name"].ToString();
                if (name.Equals(packageName) || strSplitPackage.Equals(packageName))
                {
                    brComMoved = false;
                    break;
                }
            }

            if (brComMoved)
            {
                RemoveIcon(name);

                RemoveItem item = new RemoveItem
                {
                    name = name,
                    package = package
                };
                removeApks.Enqueue(item);
            }
        }

        // data matching..!!
        for (int i = 0; i < removeApks.Count; i++)
        {
            for (int j = 0; j < jArrayList.Count; j++)
            {
                if (((string)jArrayList[j]["package"]).Equals(removeApks.ElementAt(i).package))
                {
                    jArrayList.RemoveAt(j);
                    break;
                }
            }
        }

        while (removeApks.Count > 0)
        {
            RemoveItem item = removeApks.Dequeue();
            RemovePackage(item);
            yield return new WaitForSeconds(2.0f);
        }
    }

    /// <summary>
    /// Rebuilds the network records: it clears the old ones and destroys their images, then creates
    /// one record for each base name of a (MASTER)/(SLAVE) package and loads that name's title and
    /// network images. For example, "Race(MASTER)" and "Race(SLAVE)" share one record "Race" with
    /// images "Race Title" and "Race Network".
    /// </summary>
    private IEnumerator SetNetworkPackages(List<PackageInformation> packages)
    {
        if (listNetPackageInformation == null)
        {
            listNetPackageInformation = new List<NetPackageInformation>();
        }
        else
        {
            yield return StartCoroutine(NetworkPackageReset());
        }

        for (int i = 0; i < packages.Count; i++)
        {
            string package = packages[i].name;

            if (package.Contains("(MASTER)") || package.Contains("(SLAVE)"))
            {
                string network = package.Replace("(MASTER)", "");
                network = network.Replace("(SLAVE)", "");
                CreateNetworkPackage(network);
                GetNetworkGameThumbnail(network + " Title");
                GetNetworkGameThumbnail(network + " Network");
            }
        }
    }

    /// <summary>
    /// Adds a record only when no record has that name yet, so master and slave share one.
    /// </summary>
    private void CreateNetworkPackage(string name)
    {
        bool checkName = false;
        for (int j = 0; j < listNetPackageInformation.Count; j++)
        {
            if (listNetPackageInformation[j].name.Equals(name))
            {
                checkName = true;
                break;
            }
        }

        if (!checkName)
        {
            NetPackageInformation netPackage = new NetPackageInformation
            {
                name = name
            };

            listNetPackageInformation.Add(netPackage);
        }
    }

    /// <summary>
    /// Destroys each network record's four images, clears its fields and then empties the list.
    /// </summary>
    private IEnumerator NetworkPackageReset()
    {
        if (listNetPackageInformation == null)
        {
            yield break;
        }

        for (int i = 0; i < listNetPackageInformation.Count; i++)
        {
            if (listNetPackageInformation[i].titletexture != null)
            {
                Destroy(listNetPackageInformation[i].titletexture);
            }
            if (listNetPackageInformation[i].titlesprite != null)
            {
                Destroy(listNetPackageInformation[i].titlesprite);
            }
            if (listNetPackageInformation[i].mastertexture != null)
            {
                Destroy(listNetPackageInformation[i].mastertexture);
            }
            if (listNetPackageInformation[i].mastersprite != null)
            {
                Destroy(listNetPackageInformation[i].mastersprite);
            }

            listNetPackageInformation[i].titletexture = null;
            listNetPackageInformation[i].titlesprite = null;
            listNetPackageInformation[i].mastertexture = null;
            listNetPackageInformation[i].mastersprite = null;
            listNetPackageInformation[i].name = null;
        }
        listNetPackageInformation.Clear();
    }

    /// <summary>
    /// Downloads a network image in the same way as GetIconRequest: spaces become underscores, a
    /// success is saved to path, and a failure uses a blank 2x2 texture. The title flag chooses
    /// which slot of the record the image fills.
    /// </summary>
    public IEnumerator GetNetworkIconRequest(string path, string game, bool title)
    {
        string strPath = game.Replace(' ', '_');
        string url = string.Format("http://launcher-server.example:38172/img/apkicons/{0}.png", strPath);

        Texture2D tex = null;
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
        {
            uwr.disposeCertificateHandlerOnDispose = true;
            uwr.disposeDownloadHandlerOnDispose = true;
            uwr.disposeUploadHandlerOnDispose = true;

            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("Thumbnail Load error");
                Debug.Log(uwr.error);

                // iconfile rescue
                tex = new Texture2D(2, 2);
                game = game.Replace("(MASTER)", "");
                game = game.Replace("(SLAVE)", "");

                SetNetworkPackageInformation(tex, game, title);

                uwr.Dispose();
            }
            else
            {
                tex = DownloadHandlerTexture.GetContent(uwr);
                byte[] pngData = tex.EncodeToPNG();

                SaveThumbnail(path, pngData);

                uwr.Dispose();
            }
        }

        if (tex != null)
        {
            game = game.Replace("(MASTER)", "");
            game = game.Replace("(SLAVE)", "");
            SetNetworkPackageInformation(tex, game, title);
        }
    }
    /// <summary>
    /// Recovers the base name by removing " Network" and " Title" and assigns the texture and a
    /// full-size, centred sprite to the title or network slot of the matching record. For example,
    /// "Race Network" with title false fills the master fields of "Race".
    /// </summary>
    private void SetNetworkPackageInformation(Texture2D texture, string name, bool title)
    {
        if (listNetPackageInformation == null)
        {
            return;
        }

        name = name.Replace(" Network", "");
        name = name.Replace(" Title", "");

        for (int i = 0; i < listNetPackageInformation.Count; i++)
        {
            if (listNetPackageInformation[i].name.Equals(name))
            {
                if (title)
                {
                    listNetPackageInformation[i].titletexture = texture;
                    Rect newSpr = new Rect(0, 0, texture.width, texture.height);
                    listNetPackageInformation[i].titlesprite = Sprite.Create(texture, newSpr, new Vector2(.5f, .5f));
                }
                else
                {
                    listNetPackageInformation[i].mastertexture = texture;
                    Rect newSpr = new Rect(0, 0, texture.width, texture.height);
                    listNetPackageInformation[i].mastersprite = Sprite.Create(texture, newSpr, new Vector2(.5f, .5f));
                }
                break;
            }
        }
    }

    /// <summary>
    /// Any name containing "Title" loads into the title slot, all others into the master slot; an
    /// existing file is loaded directly, otherwise the image is requested from the server.
    /// </summary>
    private void GetNetworkGameThumbnail(string game)
    {
        bool title = false;
        if (game.Contains("Title"))
        {
            title = true;
        }

        string path = "C:\\Fentador\\Fentador\\Launcher\\Icon\\" + game + ".png";
        if (File.Exists(path))
        {
            LoadNetworkThumbnail(path, game, title);
        }
        else
        {
            StartCoroutine(GetNetworkIconRequest(path, game, title));
        }
    }

    private void LoadNetworkThumbnail(string path, string name, bool title)
    {
        Texture2D tex = new Texture2D(2, 2);
        tex.LoadImage(File.ReadAllBytes(path));
        SetNetworkPackageInformation(tex, name, title);
    }

    /// <summary>
    /// Returns the title or master sprite of the base name, after removing (MASTER)/(SLAVE), or
    /// null when no record or image exists.
    /// </summary>
    public Sprite GetNetworkThumnail(string name, bool title)
    {
        name = name.Replace("(MASTER)", "");
        name = name.Replace("(SLAVE)", "");
        Sprite thumbnail = null;

        for (int i = 0; i < listNetPackageInformation.Count; i++)
        {
            if (listNetPackageInformation[i].name.Equals(name))
            {
                if (title)
                {
                    thumbnail = listNetPackageInformation[i].titlesprite;
                }
                else
                {
                    thumbnail = listNetPackageInformation[i].mastersprite;
                }
                break;
            }
        }

        return thumbnail;
    }

    /// <summary>
    /// Type 0 looks up "&lt;key&gt;(MASTER)" and any other type below 2 looks up
    /// "&lt;key&gt;(SLAVE)" in the package records; 2 and above look up key unchanged in the
    /// network records. For example, GetPackage("Race", 0) returns the record named "Race(MASTER)".
    /// The result is null when nothing matches and must be cast by the caller.
    /// </summary>
    public object GetPackage(string key, int type)
    {
        string changeKey = key;
        if (type < 2)
        {
            if (type == 0)
            {
                changeKey = key + "(MASTER)";
            }
            else
            {
                changeKey = key + "(SLAVE)";
            }

            for (int i = 0; i < listPackageInformation.Count; i++)
            {
                if (listPackageInformation[i].name.Equals(changeKey))
                {
                    return listPackageInformation[i];
                }
            }
        }
        else
        {
            for (int i = 0; i < listNetPackageInformation.Count; i++)
            {
                if (listNetPackageInformation[i].name.Equals(changeKey))
                {
                    return listNetPackageInformation[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Runs a game only when its name is in the config's allowed list: basepackage when checkPass
    /// is false, checkpackage when it is true. Otherwise the run-error notice is shown. The config
    /// JSON is parsed again on each call.
    /// </summary>
    public void RunItem(string strName, string package)
    {
        if (!SingletonA<ATSConfig>.Instance.GetValueBool("checkPass"))
        {
            JArray jar = JObject.Parse(SingletonA<ATSConfig>.Instance.m_json.ToString())["basepackage"] as JArray;
            bool bin = false;
            for (int i = 0; i < jar.Count; i++)
            {
                if (strName.Equals( ((JObject)jar[i])["name"].ToString()) )
                {
                    bin = true;
                    break;
                }
            }

            if (bin)
            {
                Run(package);
            }
            else
            {
                Singleton<LauncherUICommandPost>.Instance.SetRunErrorNotice();
            }
        }
        else
        {
            JArray jarpackagename = JObject.Parse(SingletonA<ATSConfig>.Instance.m_json.ToString())["checkpackage"] as JArray;
            bool bin = false;

            for (int i = 0; i < jarpackagename.Count; i++)
            {
                if (strName.Equals(((JObject)jarpackagename[i])["name"].ToString()))
                {
                    bin = true;
                    break;
                }
            }

            if (bin)
            {
                Run(package);
            }
            else
            {
                Singleton<LauncherUICommandPost>.Instance.SetRunErrorNotice();
            }
        }
    }

}

/// <summary>
/// UI record for one game, mirroring a jArrayList entry together with the images loaded for it.
/// </summary>
[Serializable]
public class PackageInformation
{
    /// <summary>
    /// Display name; it is the key shared with the JSON entry, the config lists and the icon file,
    /// and may carry (MASTER) or (SLAVE).
    /// </summary>
    public string name;
    /// <summary>
    /// Executable path from the folder scan, or the value the native plugin reports on Android;
    /// removal derives folders from it.
    /// </summary>
    public string package;
    public string ver;
    public bool book;
    /// <summary>
    /// Copied from the entry's "new" flag; sort mode 0 puts these games first.
    /// </summary>
    public bool newGame;
    /// <summary>
    /// Image and sprite owned by PackageManager, destroyed and reloaded on each rebuild.
    /// </summary>
    public Texture2D texture;
    public Sprite sprite;
}

/// <summary>
/// Images for one network game, keyed by its base name without (MASTER) or (SLAVE).
/// </summary>
[Serializable]
public class NetPackageInformation
{
    public string name;
    /// <summary>
    /// Filled from the "&lt;name&gt; Title" image.
    /// </summary>
    public Texture2D titletexture;
    public Sprite titlesprite;
    /// <summary>
    /// Filled from the "&lt;name&gt; Network" image.
    /// </summary>
    public Texture2D mastertexture;
    public Sprite mastersprite;
}

/// <summary>
/// A game queued for removal: the package path finds its JSON entry and folders, and the name is
/// dropped from the config's checkpackage list.
/// </summary>
public class RemoveItem
{
    public string name;
    public string package;
}
