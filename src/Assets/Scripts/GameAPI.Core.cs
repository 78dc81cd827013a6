/*
 * Sends requests to the game server, decrypts and parses each reply, and routes the result to the
 * caller. OnHttpRequestReceive is a coroutine: it waits on a UnityWebRequest, decrypts the body
 * with AESDecrypt, checks "status", and passes "data" to the pack's receiveback before calling its
 * callback. Queued requests run one at a time. SetQueue and SetActionQueue must be called in
 * pairs, because NextActionQueue dequeues one item from each. After a successful action, player/me
 * and query_quartz are fetched again. IsBookedByCallback decides whether that refetch runs before
 * or after the callback.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using ElneRo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// GameAPI 網路核心: 請求的發送與接收, 佇列, 加解密, Session
/// 請求 : GET|POST m_URL + BASE + "/" + action, POST 內容為 AESEncrypt(Json), Header 帶 session
/// 回應 : AESEncrypt({"status":0,"message":"","data":{...}}), data 即 DataPack.apiText
/// </summary>
public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    public delegate void OnReceive(DataPack pack);

    /// <summary>
    /// isSuccess is true only when the server status equals ERROR_CODE_NONE, and errorCode carries
    /// that status; network and format failures never reach this delegate.
    /// </summary>
    public delegate void OnCallback(bool isSuccess, int errorCode, object userData);

    public delegate void OnError(int errorCode, string errorMessage);

    public delegate void NotificationDelegate(string message);

    public enum RequestType
    {
        GET,
        POST,
    }

    /// <summary>
    /// Pairs the handler that parses "data" (receiveback) with the caller's callback; userData is
    /// handed back to the callback as it was given.
    /// </summary>
    public class ListenPack
    {
        public int packID;
        public OnReceive receiveback;
        public OnCallback callback;
        public object userData;
    }

    public class DataPack
    {
        /// <summary>
        /// Compact JSON of the reply's "data" field, or an empty string when that field is missing
        /// or JSON null.
        /// </summary>
        public string apiText;
    }

    private static readonly string KEY_DATA = "data";
    private static readonly string HEADER_SESSION = "session";
    private static readonly string HEADER_VERSION = "version";
    private static readonly string HEADER_TRANS_VERSION = "trans_version";
    private static readonly string HEADER_AB_VERSION = "ab_version";
    private static readonly string HEADER_LANGUAGE = "language";
    private static readonly string HEADER_DEVICE = "device";

    public void SetSession(string session)
    {
        session_Key = session;
    }

    public void SetTransVersion(string version)
    {
        trans_Version = version;
    }

    public void SetAssetBundleVersion(int version)
    {
        assetbunde_version = version;
    }

    private string GenerateURL(string action)
    {
        // TrimEnd strips every trailing slash, so an m_URL of "X//" with BASE "B" and action "a"
        // gives "X/B/a" with no doubled slash.
        return m_URL.TrimEnd('/') + "/" + BASE + "/" + action;
    }

    #region Queue

    private void SetQueue(string key)
    {
        m_QueueKey.Enqueue(key);
        // The entry starts at 0 because the coroutine only writes progress for keys already in the
        // dictionary.
        m_ProgressDict[key] = 0f;
    }

    private void SetActionQueue(UnityAction action)
    {
        m_QueueInfo.Enqueue(new CLASS.QueueInfo(action));
    }

    /// <summary>
    /// 依序執行佇列中的請求, 前一個完成後才執行下一個
    /// </summary>
    private void NextActionQueue()
    {
        // Runs at most one queued action at a time; the coroutine clears m_CurrentQueueInfo when
        // that action's reply arrives.
        if (m_Start || m_CurrentQueueInfo != null)
            return;

        if (m_QueueInfo.Count <= 0)
        {
            // With nothing left to run, the shared queue state is reset for the next batch.
            m_CurrentQueueKey = string.Empty;
            m_RequestCount = 0;
            m_ProgressDict.Clear();
            return;
        }

        // m_QueueKey is dequeued without a count check, so an action queued without its key throws
        // here.
        m_CurrentQueueKey = m_QueueKey.Dequeue();
        m_CurrentQueueInfo = m_QueueInfo.Dequeue();
        m_CurrentQueueInfo.action();
    }

    #endregion

    private IEnumerator OnHttpRequestReceive(string url, string msg, RequestType type, ListenPack pack, string action, string timestamp, bool queued)
    {
        // Must equal the key given to SetQueue: it indexes m_ProgressDict and is compared with
        // m_CurrentQueueKey to find the reply of the running queued action.
        string key = action + "_" + timestamp;

        UnityWebRequest request = new UnityWebRequest(url, type.ToString());
        if (type == RequestType.POST)
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(msg));
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader(HEADER_SESSION, session_Key);
        request.SetRequestHeader(HEADER_VERSION, APPVERSION);
        request.SetRequestHeader(HEADER_TRANS_VERSION, trans_Version);
        request.SetRequestHeader(HEADER_AB_VERSION, assetbunde_version.ToString());
        request.SetRequestHeader(HEADER_LANGUAGE, language);
        request.SetRequestHeader(HEADER_DEVICE, device.ToString());
        request.timeout = TIME_OUT;
        request.SendWebRequest();

        while (!request.isDone)
        {
            // m_Progress is shared by every request in flight, so it shows whichever request
            // updated it last.
            m_Progress = request.downloadProgress;
            if (queued && m_ProgressDict.ContainsKey(key))
                m_ProgressDict[key] = m_Progress;
            yield return null;
        }

        m_Progress = 1f;
        if (m_ProgressDict.ContainsKey(key))
            m_ProgressDict[key] = 1f;

        // On a transport failure only onError runs; neither receiveback nor callback is called.
        if (request.isNetworkError || request.isHttpError)
        {
            int errorCode = request.isNetworkError ? ERROR_CODE_NETWORK_NOT_REACHABLE : ERROR_CODE_HTTP_FAILED;
            string error = request.error;
            request.Dispose();
            Utility.DebugLog("<color=red>API Error : </color>" + action + " " + error);
            m_IsQuerying = false;
            if (onError != null)
                onError(errorCode, error);
            yield break;
        }

        // ReadAnswer returns null on bad Base64, a failed decrypt, or invalid JSON, which the next
        // check reports as a format error.
        JObject answer = ReadAnswer(request.downloadHandler.text);
        request.Dispose();
        if (answer == null || answer[KEY_STATUS] == null)
        {
            Utility.DebugLog("<color=red>API Error : </color>" + action + " incorrect format");
            m_IsQuerying = false;
            if (onError != null)
                onError(ERROR_CODE_INCORRECTFORMAT, action);
            yield break;
        }

        int status = (int)answer[KEY_STATUS];
        string message = (string)answer[KEY_MESSAGE];
        Utility.DebugLog("<color=orange>API Receive : </color>" + action + " status : " + status);

        if (status == ERROR_CODE_NONE)
        {
            JToken data = answer[KEY_DATA];
            DataPack dataPack = new DataPack();
            dataPack.apiText = data == null || data.Type == JTokenType.Null ? string.Empty : data.ToString(Formatting.None);
            if (pack.receiveback != null)
                pack.receiveback(dataPack);

        }

        // The server message is forwarded for every status, failures included.
        if (onNotification != null && !string.IsNullOrEmpty(message))
            onNotification(message);

        // 動作可能改變玩家持有的數值 (金幣, 花晶, 體力, 經驗...): 更新 player/me 與 query_quartz, 讓回呼 (商店的貨幣...),
        // 各介面 (GameManager.onGoldRefresh...) 與客戶端的檢查看到伺服器的數值; 回呼自己把數值記入快取的動作則在回呼之後更新
        bool readPlayer = status == ERROR_CODE_NONE && mPlayer_Me != null && action != ACTION_PLAYER_ME && action != ACTION_PLAYER_QUERY_QUARTZ;
        bool booked = IsBookedByCallback(action);
        if (readPlayer && !booked)
            yield return ReadPlayerValues(timestamp);

        // 佇列中的請求完成: 先讓出佇列, 回呼之後再執行下一個 (回呼中可再加入新的佇列)
        bool current = m_CurrentQueueInfo != null && key == m_CurrentQueueKey;
        // The queue slot is released before the callback, so an action queued from inside the
        // callback can be started by the NextActionQueue call below.
        if (current)
            m_CurrentQueueInfo = null;
        // The querying flag stays set while any queued work remains.
        if (m_CurrentQueueInfo == null && m_QueueInfo.Count <= 0)
            m_IsQuerying = false;

        if (pack.callback != null)
            pack.callback(status == ERROR_CODE_NONE, status, pack.userData);

        if (readPlayer && booked)
            yield return ReadPlayerValues(timestamp);

        if (current)
            NextActionQueue();
    }

    private IEnumerator ReadPlayerValues(string timestamp)
    {
        // The nested requests pass queued=false and reuse the outer timestamp. Their actions are
        // excluded from readPlayer, so they never trigger another refresh.
        yield return OnHttpRequestReceive(GenerateURL(ACTION_PLAYER_ME), string.Empty, RequestType.GET, createListenPack(OnPlayer_Me, null), ACTION_PLAYER_ME, timestamp, false);
        yield return OnHttpRequestReceive(GenerateURL(ACTION_PLAYER_QUERY_QUARTZ), string.Empty, RequestType.GET, createListenPack(OnPlayer_Query_Quartz, null), ACTION_PLAYER_QUERY_QUARTZ, timestamp, false);
    }

    /// <summary>
    /// 回呼自己把所得/花費加進快取玩家的動作 (Popup_ItemInfo 的 AP, 技能升級的技能點, 守護者升級的金幣):
    /// 回呼前就更新會讓它們算兩次
    /// </summary>
    private bool IsBookedByCallback(string action)
    {
        // Lists the actions whose callbacks add their gain or cost to the cached player
        // themselves.
        return action == ACTION_PLAYER_ITEM_USE || action == ACTION_PLAYER_UNIT_SKILL_UP || action == ACTION_PLAYER_GUARDIAN_LV_UP;
    }

    private JObject ReadAnswer(string text)
    {
        try
        {
            // Any exception from decoding, decrypting or parsing is logged and turned into null.
            return JObject.Parse(AESDecrypt(text));
        }
        catch (Exception e)
        {
            Utility.DebugLog(e.Message);
            return null;
        }
    }

    #region AES

    public string AESEncrypt(string text, string key, string iv)
    {
        byte[] sourceBytes = Encoding.UTF8.GetBytes(text);

        using (ICryptoTransform encrypter = CreateRijndael(key, iv).CreateEncryptor())
        {
            return Convert.ToBase64String(encrypter.TransformFinalBlock(sourceBytes, 0, sourceBytes.Length));
        }
    }

    public string AESDecrypt(string text)
    {
        // FormatException on non-Base64 text propagates to ReadAnswer's catch.
        byte[] cipherBytes = Convert.FromBase64String(text);

        // Always uses the KEY and IV fields, whereas AESEncrypt takes the key and IV as arguments.
        using (ICryptoTransform decrypter = CreateRijndael(KEY, IV).CreateDecryptor())
        using (MemoryStream memoryStream = new MemoryStream(cipherBytes))
        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decrypter, CryptoStreamMode.Read))
        using (StreamReader streamReader = new StreamReader(cryptoStream, Encoding.UTF8))
        {
            return streamReader.ReadToEnd();
        }
    }

    /// <summary>
    /// 與 MasterDataManager 相同: Key 與 IV 取 MD5
    /// </summary>
    private RijndaelManaged CreateRijndael(string key, string iv)
    {
        MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();

        RijndaelManaged rijndaelManaged = new RijndaelManaged();
        // MD5 yields 16 bytes, so the key is 128-bit and the IV matches the 128-bit block size.
        rijndaelManaged.Key = provider.ComputeHash(Encoding.UTF8.GetBytes(key));
        rijndaelManaged.IV = provider.ComputeHash(Encoding.UTF8.GetBytes(iv));
        return rijndaelManaged;
    }

    #endregion
}
