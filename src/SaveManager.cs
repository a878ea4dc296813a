/*
 * Keeps one persistent SaveManager alive across scenes and moves game save, achievement progress
 * and options data between memory and JSON files under the persistent data folder. Awake registers
 * the singleton, locates or creates the sound manager, and then loads save data, options and
 * achievements in that order; every later scene load reloads the save data. initialSave holds the
 * data read from disk and currentSave holds a clone of it, refreshed after each load and save. The
 * save and progress files are compressed JSON, AES-encrypted and stored as base64 text, while
 * options stay readable JSON.
 */
using FullSerializer;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class SaveManager : MonoBehaviour
{
    // Base Vars
    private GameDataContainer _initialSave;
    private GameDataContainer _currentSave;
    public OptionsContainer gameOptions;
    public AchievementsContainer gameAchievements;
    public bool enableSave = true;
    private float cooldownForSaveAgain = 1f;
    private string optionspath;


    private string savepath;
    private float lastGameSavedAt;
    private static SaveManager _instance;
    public IVolumeController volumeController;
    private bool dontRunAwake = false;
    /// <summary>
    /// Key for Encrypt and Decrypt. Its UTF-8 bytes become the AES key, so their count must be a
    /// valid AES key length, and changing it makes every existing encrypted file unreadable.
    /// </summary>
    readonly string key = "KEY_PLACEHOLDER_0123456789ABCDEF";
    /// <summary>
    /// Shared by both Deserialize overloads; Serialize replaces it with a new instance on each
    /// call.
    /// </summary>
    private static fsSerializer _serializer = new fsSerializer();
    private static readonly string saveName = "game save.json";

    // Container
    public GameDataContainer initialSave
    {
        get
        {
            // A null backing field is replaced by a new empty container on read, so this getter
            // never returns null; LoadData relies on this after resetting the field.
            if (_initialSave == null)
            {
                _initialSave = new GameDataContainer();
            }
            return _initialSave;
        }
        // Assigning a save has side effects: the stored player data is loaded into Global.player
        // and the skill book is reinitialised, the latter even when the value is null.
        set
        {
            _initialSave = value;
            if (value != null && value.GetPlayerData != null)
            {
                Global.player = value.GetPlayerData.LoadCharacter(Global.player, false) as Player;
            }
            SkillBook.inst.InitialSkillBook();
        }
    }
    public GameDataContainer currentSave
    {
        get
        {
            if (_currentSave == null)
            {
                _currentSave = new GameDataContainer();
            }
            return _currentSave;
        }
        set { _currentSave = value; }
    }
    // Properties

    public bool CheckPartySave
    {
        get
        {
            // Reports only whether the file exists, not whether it can be decrypted or read.
            // savepath is filled in Awake, so the answer is meaningful only after that has run.
            if (File.Exists(savepath + saveName))
            {
                return true;
            }
            return false;
        }
    }

    public static SaveManager inst
    {
        get
        {
            if (SaveManager._instance == null)
            {
                // When this is read before any Awake has run, the first SaveManager found in the
                // scene is adopted and made persistent across scene loads.
                SaveManager._instance = FindObjectOfType(typeof(SaveManager)) as SaveManager;
                if (SaveManager._instance != null)
                {
                    DontDestroyOnLoad(SaveManager._instance.gameObject);
                }
            }

            return SaveManager._instance;
        }
    }

    // Functions
    public void Awake()
    {
        // The first instance becomes the singleton and survives scene changes; any later copy
        // destroys its GameObject and sets dontRunAwake so that it skips all the loading below.
        if (SaveManager._instance == null)
        {
            SaveManager._instance = this;
            DontDestroyOnLoad(this);
        }
        else if (this != SaveManager._instance)
        {
            Destroy(gameObject);
            dontRunAwake = true;
        }


        if (!dontRunAwake)
        {

            optionspath = Application.persistentDataPath + "/Options/";
            savepath = Application.persistentDataPath + "/Save/";
            if (volumeController == null)
            {
                // Reuses a scene object named SoundManager or instantiates the prefab; the rename
                // drops the "(Clone)" suffix Unity gives instances, so later lookups by name find
                // it.
                GameObject soundManager = GameObject.Find("SoundManager") ?? (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/SoundManager"));
                soundManager.name = "SoundManager";
                volumeController = soundManager.GetComponent(typeof(IVolumeController)) as IVolumeController;
                Global.musicManager.PlayMenuMusic(false);
                // FireSource is looked up by name and must exist, since GetComponent is called on
                // the result without a check.
                soundManager = GameObject.Find("FireSource");
                Global.inviromentalSound.tavernFire = soundManager.GetComponent(typeof(AudioSource)) as AudioSource;
            }

            // Save data
            LoadData();
            // Options data
            LoadOptions();
            LoadAchievements();
        }
    }

    /// <summary>
    /// Reads the encrypted save file into initialSave, which also loads the player and skill book
    /// through the setter, and then clones it into currentSave. If the save folder is missing,
    /// nothing is loaded. If the folder exists but the file does not, currentSave is not replaced.
    /// Runs from Awake and again on every scene load, so whenever the file exists, currentSave is
    /// reset to the file's contents.
    /// </summary>
    public void LoadData()
    {
        Debug.Log("Data load");
        DirectoryInfo dirInfo = new DirectoryInfo(savepath);
        if (!dirInfo.Exists)
        {
            return;
        }
        FileInfo[] info = dirInfo.GetFiles();
        if (!new DirectoryInfo(savepath).Exists)
        {
            Directory.CreateDirectory(savepath);
        }
        if (File.Exists(savepath + "game save.json"))
        {
            try
            {
                initialSave = Deserialize<GameDataContainer>(savepath, "game save.json");
            }
            catch (System.Exception)
            {
                // A file that fails to decrypt or deserialize is kept as a copy with a _broken
                // suffix, overwriting any older copy. Setting initialSave to null makes the getter
                // supply a new empty container, so Serialize writes a default save and the clone
                // below copies that container.
                File.Copy(savepath + saveName, savepath + saveName + "_broken", true);
                currentSave = initialSave = null;
                Serialize(initialSave, savepath, saveName);
            }
            currentSave = initialSave.Clone();
        }
        // Rejects data holding fewer than seven player entries, whether it came from the file or
        // from the default container.
        if (initialSave.players.Count < 7)
        {
            throw new System.Exception("wrong save data");
        }

    }

    /// <summary>
    /// Tries to open the file for reading with no sharing allowed; an IOException, such as when
    /// another process holds the file open, counts as locked. A missing file raises an IOException
    /// subclass and so also reports true. Any opened stream is closed at once in finally.
    /// </summary>
    bool IsFileLocked(FileInfo file)
    {
        FileStream stream = null;

        try
        {
            stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
        }
        catch (IOException)
        {
            return true;
        }
        finally
        {
            if (stream != null)
                stream.Close();
        }

        return false;
    }

    /// <summary>
    /// Clears the save through the container's own DeleteSave, then refreshes currentSave and
    /// writes the result immediately.
    /// </summary>
    public void DeleteAllSaveData(bool disband = false)
    {
        initialSave.DeleteSave(disband);
        currentSave = initialSave.Clone();
        Serialize(initialSave, savepath, saveName);
    }

    /// <summary>
    /// The save time is recorded when the request is made, not when the delayed write happens. The
    /// work runs as a coroutine on this object, so it stops if the GameObject is deactivated or
    /// destroyed before the delay ends.
    /// </summary>
    public void SaveGame(float delay = 0)
    {
        lastGameSavedAt = Time.time;
        StartCoroutine(SaveGameCoroutine(delay));
    }
    IEnumerator SaveGameCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Achievements are written first. SaveData is then called on initialSave before it is
        // cloned and written, so currentSave and the file hold the same data.
        SaveAchievements();
        initialSave.SaveData();
        currentSave = initialSave.Clone();

        Serialize(initialSave, savepath, saveName);
        Debug.Log("Game saved");
        yield return null;
    }

    // Use when loagind the game
    public CharacterContainer GetPlayerData(CharactersEnums playerEnum)
    {
        // Returns the first player entry whose characterEnum matches, or null when none does.
        for (int j = 0; j < initialSave.players.Count; j++)
        {
            if (playerEnum == initialSave.players[j].characterEnum)
            {
                return initialSave.players[j];
            }
        }
        return null;
    }

    // Options
    public void SaveOptions()
    {
        // Options are written as pretty-printed JSON without encryption, which is why LoadOptions
        // reads them with decrypt set to false.
        string a = optionspath;
        Serialize(gameOptions, a, "options.json", false, false);
    }

    public void LoadOptions()
    {
        if (!new DirectoryInfo(optionspath).Exists)
        {
            Directory.CreateDirectory(optionspath);
        }

        if (File.Exists(optionspath + "options.json"))
        {
            // Loaded options are applied at once, and game speed is reset to Normal on every load.
            gameOptions = Deserialize<OptionsContainer>(optionspath, "options.json", false);
            gameOptions.ApplySettings();
            Global.gameSpeed = GameSpeedType.Normal;
        }
        else
        {
            // Without a file, the defaults take the current screen size with a 60 Hz refresh rate;
            // nothing is written until SaveOptions is called.
            gameOptions = new OptionsContainer();
            gameOptions.resolution.width = Screen.currentResolution.width;
            gameOptions.resolution.height = Screen.currentResolution.height;
            gameOptions.resolution.refreshRate = 60;
        }
    }

    // World quests/achievements
    public void SaveAchievements()
    {
        string a = savepath;
        // Progress goes in the save folder, in the default compressed, encrypted format.
        Serialize(gameAchievements, a, "progress.json");
    }

    public void LoadAchievements()
    {
        if (!new DirectoryInfo(savepath).Exists)
        {
            Directory.CreateDirectory(savepath);
        }

        if (File.Exists(savepath + "progress.json"))
        {
            gameAchievements = Deserialize<AchievementsContainer>(savepath, "progress.json");
        }
        else
        {
            // A missing file yields a new, empty container, which is written only by
            // SaveAchievements.
            gameAchievements = new AchievementsContainer();
        }
    }

    // Utility
    public void Serialize<T>(T value, string filePath, string fileName, bool compressedFormat = true, bool incrypt = true)
    {
        if (!new DirectoryInfo(filePath).Exists)
        {
            Directory.CreateDirectory(filePath);
        }
        fsData data;
        // A new serializer is created for every write and stored in the shared static field, so
        // Deserialize then uses this fresh instance. AssertSuccessWithoutWarnings throws on
        // failure or on any warning, and in that case no file is written.
        _serializer = new fsSerializer();
        fsResult result = _serializer.TrySerialize(typeof(T), value, out data);
        result.AssertSuccessWithoutWarnings();
        // File.CreateText replaces any existing file. WriteLine adds a trailing line break, which
        // base64 decoding skips as whitespace when the file is read back with decryption.
        using (StreamWriter writer = File.CreateText(filePath + fileName))
        {
            if (incrypt)
            {
                writer.WriteLine(Encrypt(compressedFormat ? fsJsonPrinter.CompressedJson(data) : fsJsonPrinter.PrettyJson(data)));
            }
            else
            {
                writer.WriteLine(compressedFormat ? fsJsonPrinter.CompressedJson(data) : fsJsonPrinter.PrettyJson(data));
            }
        }
    }

    /// <summary>
    /// Decryption happens only when asked, and the flag must match how Serialize wrote the file.
    /// Returns default(T) when the file is missing, and creates the folder as a side effect. Parse,
    /// decryption and serializer failures throw, which LoadData catches; a failed cast returns
    /// default(T) instead.
    /// </summary>
    public T Deserialize<T>(string filePath, string fileName, bool decrypt = true)
    {
        if (!new DirectoryInfo(filePath).Exists)
        {
            Directory.CreateDirectory(filePath);
        }

        if (File.Exists(filePath + fileName))
        {
            object deserialized = null;
            fsData data = null;

            using (StreamReader reader = new StreamReader(filePath + fileName))
            {
                if (decrypt)
                {
                    data = fsJsonParser.Parse(Decrypt(reader.ReadToEnd()));
                }
                else
                {
                    data = fsJsonParser.Parse(reader.ReadToEnd());
                }
            }
            fsResult result = _serializer.TryDeserialize(data, typeof(T), ref deserialized);
            result.AssertSuccessWithoutWarnings();
            try
            {
                return (T)deserialized;
            }
            catch (System.Exception)
            {
                return default(T);
            }
        }
        return default(T);
    }
    /// <summary>
    /// Parses plain, unencrypted JSON from an asset; unlike the file overload, a failed cast here
    /// throws.
    /// </summary>
    public T Deserialize<T>(TextAsset textAsset)
    {
        object deserialized = null;
        fsData data = fsJsonParser.Parse(textAsset.text);
        fsResult result = _serializer.TryDeserialize(data, typeof(T), ref deserialized);
        result.AssertSuccessWithoutWarnings();
        return (T)deserialized;
    }


    private void OnEnable()
    {
        // A copy that destroyed itself in Awake has no save path and does not answer scene loads.
        if (!dontRunAwake)
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    /// <summary>
    /// Every scene load rereads the save file and then refreshes the action bar, so ActionBar.inst
    /// must exist in each scene that is loaded.
    /// </summary>
    public void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        LoadData();
        ActionBar.inst.UpdateActionBar(true, false);
    }

    /// <summary>
    /// Uses AES through RijndaelManaged with its default 128-bit block, ECB mode and PKCS7 padding,
    /// and returns the cipher bytes as base64 so they can be written as text. Decrypt reverses this
    /// and must use the same key, mode and padding.
    /// </summary>
    string Encrypt(string toEncrypt)
    {
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key);
        // 256-AES key
        byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        // http://msdn.microsoft.com/en-us/library/system.security.cryptography.ciphermode.aspx

        rDel.Padding = PaddingMode.PKCS7;
        // http://msdn.microsoft.com/en-us/library/system.security.cryptography.paddingmode.aspx
        ICryptoTransform cTransform = rDel.CreateEncryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return System.Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    /// <summary>
    /// Malformed base64 throws a FormatException here; data encrypted under a different key
    /// generally fails the padding check and throws as well.
    /// </summary>
    string Decrypt(string toDecrypt)
    {
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key);
        // AES-256 key
        byte[] toEncryptArray = System.Convert.FromBase64String(toDecrypt);
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        // http://msdn.microsoft.com/en-us/library/system.security.cryptography.ciphermode.aspx

        rDel.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = rDel.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return UTF8Encoding.UTF8.GetString(resultArray);
    }
    #region Monitor
    /// <summary>
    /// Starts the display switch as a coroutine because it has to span two frames.
    /// </summary>
    public void StartCor(int targetDisplay, bool isFullScreen, int width, int height)
    {
        StartCoroutine(TargetDisplaySwap(targetDisplay, isFullScreen, width, height));
    }

    /// <summary>
    /// Stores the chosen display index under the UnitySelectMonitor preference and sets a temporary
    /// 800x600 resolution. It then waits one frame and applies the requested size with the same
    /// full-screen flag.
    /// </summary>
    IEnumerator TargetDisplaySwap(int targetDisplay, bool isFullScreen, int width, int height)
    {
        int screenWidth = width;
        int screenHeight = height;
        PlayerPrefs.SetInt("UnitySelectMonitor", targetDisplay);
        Screen.SetResolution(800, 600, isFullScreen);
        yield return null;
        Screen.SetResolution(screenWidth, screenHeight, isFullScreen);
    }
    #endregion
}
