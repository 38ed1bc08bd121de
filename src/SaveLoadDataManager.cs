/*
 * Holds the player's save record and is where game code reads and changes it. On Start it loads
 * the file named by PLAYER_FILE_NAME through SaveSystem. If a PlayerSaveData comes back, it is
 * adopted, the audio flags are copied into their properties, and lists added to the defaults later
 * are patched in. OnInitializeDone then fires whether or not anything was loaded. The setter-style
 * methods change the record and write to disk only when their flag asks, except IsBGMOn and
 * IsSFXOn, which always save.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SaveLoadDataManager : Singleton<SaveLoadDataManager>
{
    [SerializeField] public UnityEvent OnInitializeDone = new UnityEvent();
    [SerializeField] bool _done = false;
    public bool Done { get { return _done; } }
    
    // Bool variable to make sure the level waits until the
    // initial data has been loaded.
    [SerializeField] bool _waitUntilDone = false;
    public bool WaitUntilDone { get { return _waitUntilDone; } }

    /// <summary>
    /// The cached Instance result. Unity's overloaded null check treats a destroyed object as null,
    /// which triggers a fresh lookup.
    /// </summary>
    static SaveLoadDataManager _instance;

    /// <summary>
    /// Template copied whenever a fresh record is needed, and the reference list that
    /// CheckQuestData patches from.
    /// </summary>
    [SerializeField] private PlayerSaveData _defaultSaveData;
    [SerializeField] private PlayerSaveData _playerSaveData;
    public const string PLAYER_FILE_NAME = "WarnetKW";

    public static SaveLoadDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Lookup order: first an existing component in the scene, then one inside a
                // GameManager prefab loaded from Resources, and only then a new bare GameObject.
                _instance = FindObjectOfType(typeof(SaveLoadDataManager)) as SaveLoadDataManager;

                if (_instance == null)
                {
                    GameManager resource = Resources.Load<GameManager>("Managers/GameManager");

                    if (resource != null)
                    {
                        _instance = Instantiate(resource.gameObject).GetComponentInChildren<SaveLoadDataManager>();
                    }
                }

                // Oh well, nothing was found 
                // then we create one
                // 
                // Also there will be times when different managers
                // are created accidentaly when they call this class
                // and the instance is not yet loaded, so we also want
                // to make sure that we do not have dupliate managers.
                if (_instance == null)
                {
                    GameObject singleton = new GameObject();
                    _instance = singleton.AddComponent<SaveLoadDataManager>();
                    singleton.name = typeof(SaveLoadDataManager).ToString() + " (Singleton)";

                    Singleton<DontDestroy>.Instance.AttachObject(singleton);
                }
            }
            return _instance;
        }
    }

    public PlayerSaveData PlayerSaveData
    {
        get
        {
            return _playerSaveData;
        }
        set
        {
            _playerSaveData = value;
        }
    }

    /// <summary>
    /// Data is only loaded here, so code that needs it should wait on OnInitializeDone.
    /// </summary>
    private void Start()
    {
        // Load initial data
        Load();
    }

    public void Save()
    {
        SaveSystem.Save(PLAYER_FILE_NAME, _playerSaveData);
    }
    public void Load()
    {
        // A missing file or a result of another type skips the whole block and leaves the current
        // record as it is.
        if (SaveSystem.Load(PLAYER_FILE_NAME) is PlayerSaveData saveData)
        {
            // The record must be assigned before the two flag assignments, because their setters
            // write into it and call Save. A load therefore rewrites the file twice, before the
            // patch calls below run.
            PlayerSaveData = saveData;
            IsSFXOn = PlayerSaveData.IsSFXOn;
            IsBGMOn = PlayerSaveData.IsBGMOn;
            CheckQuestData();
            CheckUpdateData();
            CheckPaintData();
        }

        
        // Raised after every Load, including a Load that found nothing to adopt.
        OnInitializeDone?.Invoke();
    }

    private bool _isBGMOn = true;
    public bool IsBGMOn
    {
        get
        {
            return _isBGMOn;
        }
        set
        {
            // Listeners are notified first, then the value is written into PlayerSaveData and
            // saved at once. This needs PlayerSaveData to be non-null.
            _isBGMOn = value;

            onBGMValueChanged?.Invoke(_isBGMOn);

            PlayerSaveData.IsBGMOn = _isBGMOn;
            Save();
        }
    }

    private bool _isSFXOn = true;
    public bool IsSFXOn
    {
        get
        {
            return _isSFXOn;
        }
        set
        {
            _isSFXOn = value;

            OnSFXValueChanged?.Invoke(_isSFXOn);

            PlayerSaveData.IsSFXOn = _isSFXOn;
            Save();
        }
    }
    public UnityEvent<bool> OnSFXValueChanged;
    public UnityEvent<bool> onBGMValueChanged;

    [SerializeField] public UnityEventLanguage onLanguagedChanged = new UnityEventLanguage();

    #region Language
    public Language GetLanguage
    {
        get
        {
            return _playerSaveData.LanguageUsed;
        }
    }

    public void SetLanguage(Language lang, bool saved = false)
    {
        // Setting the same language does nothing: no event is fired and nothing is saved.
        if (GetLanguage == lang)
            return;

        _playerSaveData.LanguageUsed = lang;
        onLanguagedChanged?.Invoke(lang);

        if (saved)
            Save();
    }
    #endregion

    public void SaveWarnetObjects(List<GameObject> warnetObjects, bool isSaved = false)
    {
        List<WarnetObjectData> warnetObjectsData = new List<WarnetObjectData>();

        // Get all workstation objects and save the location and rotation.
        foreach (GameObject warnetObj in warnetObjects)
        {
            bool isAdded = true;

            var entityEnum = warnetObj.GetComponent<EntityEnumFlag>();
            // Objects flagged NoSave are left out, and so is the rest of their data.
            if (entityEnum && entityEnum.EntityEnum.HasFlag(EntityEnum.NoSave))
                isAdded = false;

            if (isAdded)
            {
                PickablesScript pickablesScript = warnetObj.GetComponent<PickablesScript>();
                // Stores the name of itemToPlace rather than a reference, together with the world
                // position and rotation.
                warnetObjectsData.Add(new WarnetObjectData(pickablesScript.itemToPlace.name, warnetObj.transform.position, warnetObj.transform.rotation));
            }
        }

        // Unlike SetMoney, SavePoster and SavePaintCan, this creates a record from the defaults
        // first when none exists.
        if (PlayerSaveData == null)
            PlayerSaveData = new PlayerSaveData(_defaultSaveData);

        PlayerSaveData.WarnetObjects = warnetObjectsData;

        if (isSaved)
            Save();
    }
    public void SetMoney(float val, bool isSaved)
    {
        PlayerSaveData.Money = val;
    
        if (isSaved)
            Save();
    }
    public void SavePoster(List<string> listPosters, bool isSaved = false)
    {
        // Assigns the caller's list itself, so later changes to that list also appear in the
        // record.
        PlayerSaveData.ListPosters = listPosters;
    
        if (isSaved)
            Save();
    }

    public void SaveQuestDatas(List<QuestData> questData, bool isSaved = false)
    {
        if (PlayerSaveData == null)
            PlayerSaveData = new PlayerSaveData(_defaultSaveData);

        PlayerSaveData.QuestDatas = questData;

        if (isSaved)
            Save();
    }
    
    public void SaveNPCTimer(float satpamDur, float listrikDur, bool isSaved = false)
    {
        if (PlayerSaveData == null)
            PlayerSaveData = new PlayerSaveData(_defaultSaveData);
    
        PlayerSaveData.SatpamDuration = satpamDur;
        PlayerSaveData.TukangListrikDuration = listrikDur;

        if (isSaved)
            Save();
    }
    
    #region Paint System
    
    public void SavePaintCan(List<string> listPaintCans, bool isSaved = false)
    {
        PlayerSaveData.ListPaintCans = listPaintCans;
    
        if (isSaved)
            Save();
    }

    public void SavePaintWall(List<SavedWallPaintData> savedWallPaintDatas, bool isSaved = false)
    {
        if (PlayerSaveData == null)
            PlayerSaveData = new PlayerSaveData(_defaultSaveData);
    
        PlayerSaveData.ListSavedWallPaintData = savedWallPaintDatas;
    
        if (isSaved)
            Save();
    }
    #endregion

    #region Skill
    public bool IsItemOwned(string itemID)
    {
        return _playerSaveData.ListSkills.Contains(itemID);
    }
	
    public void AddItemOwned(string itemID, bool saved = false)
    {
        // Duplicates are ignored, and in that case nothing is saved even when saved is true.
        if (IsItemOwned(itemID))
            return;
	
        _playerSaveData.ListSkills.Add(itemID);
        if (saved)
            Save();
    }
    #endregion

    #region Update
    
    public void DeleteCurrentData()
    {
        // Replaces the record in memory only. The file keeps the old data until the next Save, and
        // the cached BGM and SFX flags are not reset.
        PlayerSaveData = new PlayerSaveData(_defaultSaveData);
    }
    
    /// <summary>
    /// Appends every default quest missing from the player's list, matched by exact id.
    /// </summary>
    public void CheckQuestData()
    {
        // Sometime there are additional quest id added, but the player save data
        // does not contain the new quest, so we need to manually set the quest again...

        List<QuestData> missingDatas = new List<QuestData>();
        foreach (QuestData questData in _defaultSaveData.QuestDatas)
        {
            // Matching is by QuestID. Example: defaults Q1, Q2 and Q3 against saved Q1 and Q3
            // append Q2 at the end of the list.
            if (PlayerSaveData.QuestDatas.Find(x => x.QuestID == questData.QuestID) == null)
                missingDatas.Add(questData);
        }

        foreach (QuestData questData in missingDatas)
        {
            PlayerSaveData.QuestDatas.Add(questData);
        }
    }

    public void CheckUpdateData()
    {
        // I added some missing value in the save data, so for existing save data I will add them manually
        
        if (PlayerSaveData.ListUpdates == null)
        {
            // An older save without this list would load it as null, and IsUpdateCompleted would
            // then fail. This leaves an empty list instead.
            PlayerSaveData.ListUpdates = new List<string>();
        }
    }

    public void CheckPaintData()
    {
        // I added some missing value in the save data, so for existing save data I will add them manually
        
        if (PlayerSaveData.ListSavedWallPaintData == null)
        {
            PlayerSaveData.ListSavedWallPaintData = new List<SavedWallPaintData>();
        }
    }
    #endregion
    public bool IsUpdateCompleted(string ID)
    {
        // Relies on CheckUpdateData having given ListUpdates a value after a load.
        return _playerSaveData.ListUpdates.Contains(ID);
    }
	
    public void AddUpdateCompleted(string ID, bool saved = false)
    {
        if (IsUpdateCompleted(ID))
            return;
	
        _playerSaveData.ListUpdates.Add(ID);
        if (saved)
            Save();
    }
}
