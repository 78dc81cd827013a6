/*
 * Adds master-data file writing, master-data reset and event-stage lookups to GameManager.
 * SaveFile encrypts text with GameAPI's AES key and IV and writes it under the persistent data
 * folder. ResetMasterData deletes the saved master version and clears the loaded master data. In
 * the event-stage data that the lookups read, stage_data maps area ids to areas whose stage maps
 * hold the stage ids.
 */
using System.IO;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

// The master-data part of GameManager: the files that the download writes are the ones that
// MasterDataManager.GetMaster_Data reads (persistentDataPath + MasterDataManager.DATA, Base64 AES).
public partial class GameManager
{
    /// <summary>
    /// 儲存檔案 (AES加密後寫入 persistentDataPath/Data/)
    /// </summary>
    public void SaveFile(string content, string fileName)
    {
        // MasterDataManager.DATA is joined without a separator, and fileName is appended right
        // after it, so both must already carry any slashes they need.
        string path = Application.persistentDataPath + MasterDataManager.DATA;
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        // WriteAllText replaces an existing file with the same name.
        File.WriteAllText(path + fileName, GameAPI.Instance.AESEncrypt(content, GameAPI.KEY, GameAPI.IV));
    }

    /// <summary>
    /// 清除Master_Data版本, 下次登入重新下載
    /// </summary>
    public void ResetMasterData()
    {
        ObscuredPrefs.DeleteKey("Master_Version");
        MasterDataManager.Instance.ClearMasterData();
    }

    /// <summary>
    /// 是否為活動關卡區域 (Player_Event_Stage)
    /// </summary>
    public bool IsEventArea(string areaId)
    {
        APIClass.Player_Event_Stage eventStage = GameAPI.Instance.GetPlayer_Event_Stage();
        return eventStage != null && eventStage.stage_data != null && eventStage.stage_data.ContainsKey(areaId);
    }

    /// <summary>
    /// 是否為活動關卡 (Player_Event_Stage)
    /// </summary>
    public bool IsEventStage(string stageId)
    {
        APIClass.Player_Event_Stage eventStage = GameAPI.Instance.GetPlayer_Event_Stage();
        if (eventStage == null || eventStage.stage_data == null)
        {
            return false;
        }
        foreach (APIClass.Player_Event_Stage.Stage_Data stageData in eventStage.stage_data.Values)
        {
            if (stageData.stage != null && stageData.stage.ContainsKey(stageId))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 活動關卡區域的星星總數
    /// </summary>
    public int GetEventStageTotalStarCount(string areaId)
    {
        int starCount = 0;
        // Expects the event-stage data to be loaded and areaId to be one of its areas, which
        // IsEventArea can check first.
        foreach (string stageId in GameAPI.Instance.GetPlayer_Event_Stage().stage_data[areaId].stage.Keys)
        {
            starCount += DataManager.Instance.GetStageStarCount(stageId);
        }
        return starCount;
    }
}
