/*
 * Splits master data JSON into one file per table and loads those tables back into an in-memory
 * cache keyed by the MasterData enum. The split methods read one or more concatenated JSON objects
 * and write each top-level property as its own file; two of them decrypt first. GetMaster_Data
 * returns the cached object or loads it, preferring a downloaded file under persistentDataPath
 * over the bundled streaming-assets copy. LoadData base64-decodes and decrypts with Rijndael,
 * using MD5 hashes of GameAPI's key and IV, then deserializes. A failed load resets master data
 * and shows a restart message. The reset methods evict cache entries so later calls reload them.
 */
using ENUM;
using MasterClass;
using Newtonsoft.Json;
using ElneRo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

public class MasterDataManager : MonoBehaviourSingleton<MasterDataManager>
{
    /// <summary>
    /// Prefix for entries in m_KeyList and for file names written by SplitMasterData and
    /// SplitDataByPath. SplitData writes files without it.
    /// </summary>
    public const string NAME = "MasterDataManager_";
    public const string DATA = "/Data/";

    /// <summary>
    /// Only ever appended to, so splitting the same data twice records each name twice.
    /// </summary>
    private List<string> m_KeyList = new List<string>();

    /// <summary>
    /// Values are stored as object and cast back to the caller's type in GetMaster_Data.
    /// </summary>
    private Dictionary<ENUM.MasterData, object> m_CachedList = new Dictionary<ENUM.MasterData, object>();

    protected override void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void ResetTransData()
    {
        // After the entry is removed, the next GetMaster_Data for trans_data reloads it from disk.
        // A full collection is forced to free it.
        if (m_CachedList.ContainsKey(ENUM.MasterData.trans_data))
        {
            m_CachedList[ENUM.MasterData.trans_data] = null;
            m_CachedList.Remove(ENUM.MasterData.trans_data);
            GC.Collect();
        }
    }

    public static Stream GenerateStreamFromString(string s)
    {
        // The writer is left undisposed because disposing it would also close the returned stream.
        // The position is rewound so readers start at the first byte.
        MemoryStream stream = new MemoryStream();
        StreamWriter writer = new StreamWriter(stream);
        writer.Write(s);
        writer.Flush();
        stream.Position = 0;
        return stream;
    }

    public void SplitData(string data)
    {
        using (var stream = GenerateStreamFromString(data))
        using (var streamReader = new StreamReader(stream))
        using (var reader = new JsonTextReader(streamReader))
        {
            // Lets the reader walk several root JSON values in a row. Each Read moves to the next
            // root, and Deserialize consumes that whole root.
            reader.SupportMultipleContent = true;
            var serializer = new JsonSerializer();
            while (reader.Read())
            {
                // Each root must be a JSON object. Every top-level property value is serialized
                // back to JSON and saved as its own file.
                var value = serializer.Deserialize<Hashtable>(reader);

                foreach (var key in value.Keys)
                {
                    m_KeyList.Add(NAME + key);
                    GameManager.Instance.SaveFile(JsonConvert.SerializeObject(value[key]), key + ".txt");
                }
            }
        }
    }

    public void SplitMasterData(string data)
    {
        // Decrypts through GameAPI first, then splits exactly like SplitData, except that file
        // names carry the NAME prefix.
        string jsonData = GameAPI.Instance.AESDecrypt(data);
        using (var stream = GenerateStreamFromString(jsonData))
        using (var streamReader = new StreamReader(stream))
        using (var reader = new JsonTextReader(streamReader))
        {
            reader.SupportMultipleContent = true;
            var serializer = new JsonSerializer();
            while (reader.Read())
            {
                var value = serializer.Deserialize<Hashtable>(reader);

                foreach (var key in value.Keys)
                {
                    m_KeyList.Add(NAME + key);
                    GameManager.Instance.SaveFile(JsonConvert.SerializeObject(value[key]), NAME + key + ".txt");
                }
            }
        }
    }

    public void SplitDataByPath(string path, bool isDownload)
    {
        try
        {
            // isDownload selects a plain file path; otherwise the path is read through
            // BetterStreamingAssets.
            using (var fileStream = isDownload ? new StreamReader(path) : BetterStreamingAssets.OpenText(path))
            {
                // The whole file is expected to be base64 text of the ciphertext.
                byte[] cipherBytes = Convert.FromBase64String(fileStream.ReadToEnd());
                byte[] keyBytes = Encoding.UTF8.GetBytes(GameAPI.KEY);
                byte[] ivBytes = Encoding.UTF8.GetBytes(GameAPI.IV);

                MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
                // MD5 turns each string into 16 bytes, so Rijndael runs with a 128-bit key and IV
                // in its default CBC mode with PKCS7 padding.
                keyBytes = provider.ComputeHash(keyBytes);
                ivBytes = provider.ComputeHash(ivBytes);

                RijndaelManaged rijndaelManaged = new RijndaelManaged();
                ICryptoTransform decrypter = rijndaelManaged.CreateDecryptor(keyBytes, ivBytes);

                using (MemoryStream memoryStream = new MemoryStream(cipherBytes))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decrypter, CryptoStreamMode.Read))
                    {
                        using (var streamReader = new StreamReader(cryptoStream))
                        using (var reader = new JsonTextReader(streamReader))
                        {
                            reader.SupportMultipleContent = true;
                            var serializer = new JsonSerializer();
                            while (reader.Read())
                            {
                                var value = serializer.Deserialize<Hashtable>(reader);

                                foreach (var key in value.Keys)
                                {
                                    m_KeyList.Add(NAME + key);
                                    GameManager.Instance.SaveFile(JsonConvert.SerializeObject(value[key]), NAME + key + ".txt");
                                }
                            }
                        }
                    }

                }
            }
        }
        catch (Exception e)
        {
            // Errors are only logged and OnComplete is not called. Files saved before the failure
            // stay on disk.
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Only failure acts: it resets master data through GameManager and shows a restart message.
    /// Success does nothing.
    /// </summary>
    private void OnComplete(bool isSuccess)
    {
        if (!isSuccess)
        {
            GameManager.Instance.ResetMasterData();
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("040000010"), MessageType.RestartGame);
        }
    }

    /// <summary>
    /// Evicts each listed type from the cache, then empties the list so it can collect types again
    /// through GetMaster_Data.
    /// </summary>
    public void ResetMasterData(List<MasterData> targetList)
    {
        foreach (var item in targetList)
        {
            if (m_CachedList.ContainsKey(item))
            {
                m_CachedList[item] = null;
                m_CachedList.Remove(item);
            }
        }
        targetList.Clear();
    }

    /// <summary>
    /// Each root value is deserialized in turn, and only the last one is returned. An empty file
    /// returns null but still reports success.
    /// </summary>
    public object LoadData<T>(string path, bool isDownload)
    {
        object data = null;

        try
        {
            using (var fileStream = isDownload ? new StreamReader(path) : BetterStreamingAssets.OpenText(path))
            {
                byte[] cipherBytes = Convert.FromBase64String(fileStream.ReadToEnd());
                byte[] keyBytes = Encoding.UTF8.GetBytes(GameAPI.KEY);
                byte[] ivBytes = Encoding.UTF8.GetBytes(GameAPI.IV);

                MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
                keyBytes = provider.ComputeHash(keyBytes);
                ivBytes = provider.ComputeHash(ivBytes);

                RijndaelManaged rijndaelManaged = new RijndaelManaged();
                ICryptoTransform decrypter = rijndaelManaged.CreateDecryptor(keyBytes, ivBytes);

                using (MemoryStream memoryStream = new MemoryStream(cipherBytes))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decrypter, CryptoStreamMode.Read))
                    {
                        using (var streamReader = new StreamReader(cryptoStream))
                        using (var reader = new JsonTextReader(streamReader))
                        {
                            reader.SupportMultipleContent = true;
                            var serializer = new JsonSerializer();
                            while (reader.Read())
                            {
                                data = serializer.Deserialize<T>(reader);
                            }
                        }
                    }

                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            // Any failure in reading, base64 decoding, decryption or parsing ends here.
            OnComplete(false);
            return null;
        }

        OnComplete(true);
        return data;
    }

    public T GetMaster_Data<T>(MasterData dataType, List<MasterData> resetList = null) where T : class
    {
        try
        {
            // A null entry left by a failed load does not count as a hit, so it triggers a new
            // load.
            if (m_CachedList.ContainsKey(dataType) && m_CachedList[dataType] != null)
            {
                return m_CachedList[dataType] as T;
            }

            string fileName = dataType.ToString() + ".txt";
            // Example: for trans_data the file persistentDataPath + "/Data/trans_data.txt" is used
            // if it exists; otherwise "/Data/trans_data.txt" is read from streaming assets.
            bool isDownload = File.Exists(Application.persistentDataPath + DATA + fileName);
            string path = isDownload ? Application.persistentDataPath + DATA : MasterDataManager.DATA;
            // Stored even when LoadData returns null, so the final cast then returns null.
            m_CachedList[dataType] = LoadData<T>(path + fileName, isDownload);

            // Records the type only when it was loaded here, not on a cache hit, so
            // ResetMasterData(list) can evict it later.
            if (resetList != null)
            {
                if (!resetList.Contains(dataType))
                {
                    resetList.Add(dataType);
                }
            }

        }
        catch (Exception e)
        {
            Debug.LogError(e);
            throw;
        }
        // A direct cast throws if the stored object is not a T, unlike the cache-hit path above,
        // whose "as" returns null instead.
        return (T)m_CachedList[dataType];
    }

    public void ClearMasterData()
    {
        m_CachedList.Clear();
    }
}
