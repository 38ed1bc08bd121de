using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Serializable so the whole record can be saved and restored.
/// </summary>
[System.Serializable]
public class PlayerSaveData
{
    public bool FinishEnding1;
    public float Money;
    public bool IsWarnetRivalDestroyed;
    public bool IsPotatoOn;
    public bool IsPoliceCaught;
    public bool IsInJail;
    public List<WarnetObjectData> WarnetObjects = new List<WarnetObjectData>();
    public List<QuestData> QuestDatas = new List<QuestData>();
    public List<string> ListSkills = new List<string>();
    public List<string> ListPosters = new List<string>();
    /// <summary>
    /// Defaults apply to a new save: durations of 300 and 600, time 9.
    /// </summary>
    public float SatpamDuration = 300f;
    public float TukangListrikDuration = 600f;
    public bool IsBGMOn = true;
    public bool IsSFXOn = true;
    public float CameraSensitivity = 1;
    public Language LanguageUsed = Language.Indonesia;
    public List<string> ListUpdates = new List<string>();//For adding new data to existing save file
    public List<string> ListPaintCans = new List<string>();
    public List<SavedWallPaintData> ListSavedWallPaintData = new List<SavedWallPaintData>();
    public float CurrentTime = 9;
    /// <summary>
    /// The quests, skills and posters are copied, so progress made on the copy leaves the source as
    /// it was; the objects list is only ever replaced, never changed in place. Fields not assigned
    /// here keep their initializer defaults.
    /// </summary>
    public PlayerSaveData(PlayerSaveData playerSaveData){
        WarnetObjects = playerSaveData.WarnetObjects;
        QuestDatas = playerSaveData.QuestDatas.ConvertAll(q => new QuestData { QuestID = q.QuestID, CurrentProgress = q.CurrentProgress, isClaimed = q.isClaimed });
        ListSkills = new List<string>(playerSaveData.ListSkills);
        ListPosters = new List<string>(playerSaveData.ListPosters);
        FinishEnding1 = playerSaveData.FinishEnding1;
        Money = playerSaveData.Money;
        SatpamDuration = playerSaveData.SatpamDuration;
        TukangListrikDuration = playerSaveData.TukangListrikDuration;
        IsBGMOn = playerSaveData.IsBGMOn;
        IsSFXOn = playerSaveData.IsSFXOn;
        IsPotatoOn = playerSaveData.IsPotatoOn;
        CameraSensitivity = playerSaveData.CameraSensitivity;
        CurrentTime = playerSaveData.CurrentTime;
        LanguageUsed = playerSaveData.LanguageUsed;
    }
}


//For placing warnet object
[System.Serializable]
public class WarnetObjectData
{
    /// <summary>
    /// One placed object, found again by its ID and restored at this position and rotation.
    /// </summary>
    public string ObjectID;
    public Vector3 ObjectPos;
    public Quaternion ObjectRot;

    public WarnetObjectData(string id, Vector3 pos, Quaternion rot)
    {
        ObjectID = id;
        ObjectPos = pos;
        ObjectRot = rot;
    }
}


[System.Serializable]
public class SavedWallPaintData
{
    public string wallID;
    public string appliedPaintID;

    /// <summary>
    /// wallId is the wall and paintId the paint applied to it.
    /// </summary>
    public SavedWallPaintData(string wallId, string paintId)
    {
        wallID = wallId;
        appliedPaintID = paintId;
    }
}
