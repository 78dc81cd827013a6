/*
 * Downloads images and turns them into UI sprites, and downloads encrypted master data, which it
 * decrypts and saves to a file. Each public method only starts a coroutine, so results arrive on
 * later frames through the optional callbacks. The picture coroutines either use this manager's
 * own URL-keyed sprite cache or a dictionary the caller supplies. The master-data coroutine
 * reports progress every frame until the request ends. On success it sets SingleProgress to the
 * expected size, decrypts the text through GameAPI and writes it under the given key.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json;
using MasterClass;
using ENUM;
using ElneRo;

public class DownloadManager : MonoBehaviourSingleton<DownloadManager>
{
    #region Props
    /// <summary>
    /// Only DownloadMasterData writes the backing field, and only after a request succeeds. It then
    /// holds the maxSize the caller passed, not the bytes received, and is never reset between
    /// downloads.
    /// </summary>
    public ulong SingleProgress
    {
        get
        {
            return m_Progress;
        }
    }
    #endregion

    #region Member
    private ulong m_Progress;
    /// <summary>
    /// Filled only by the use_cached path of the first downloadPicture overload and read only by
    /// that path.
    /// </summary>
    private Dictionary<string, Sprite> mSpriteCachedDic = new Dictionary<string, Sprite>();
    #endregion

    #region Life Cycle
    protected override void OnAwake()
    {
        // The object survives scene loads, so coroutines started here keep running after a scene
        // change.
        DontDestroyOnLoad(gameObject);
    }
    #endregion

    #region Pubic Method
    /// <summary>
    /// The callback runs after the sprite is assigned, on a cache hit as well as after a download.
    /// </summary>
    public void DownloadPictureAsSpriteFromUrl(string url, Image displayedImage, bool use_cached, UnityAction action = null)
    {
        StartCoroutine(downloadPicture(url, displayedImage, action, use_cached));
    }
    /// <summary>
    /// When mDic is given, the sprite is stored in it. Otherwise use_cached defaults to false, so
    /// nothing is cached.
    /// </summary>
    public void DownloadPictureAsSpriteFromUrl(string url, Image displayedImage, UnityAction action = null, Dictionary<string, Sprite> mDic = null)
    {
        if (mDic != null)
        {
            StartCoroutine(downloadPicture(url, displayedImage, mDic, action));
        }
        else
        {
            StartCoroutine(downloadPicture(url, displayedImage, action));
        }

    }

    /// <summary>
    /// progress receives (bytes downloaded so far, maxSize) every frame while the request runs.
    /// </summary>
    public void DownLoadMasterDataFromUrl(string url, double maxSize, string key, UnityAction action = null, UnityAction<double, double> progress = null)
    {
        StartCoroutine(DownloadMasterData(url, maxSize, key, action, progress));
    }
    #endregion

    #region Private Method
    private IEnumerator downloadPicture(string url, Image displayedImage, UnityAction action = null, bool use_cached = false)
    {
        // A hit needs the key and a non-null sprite. It assigns the sprite and calls the callback
        // in the coroutine's first step, with no request made.
        if (use_cached && mSpriteCachedDic.ContainsKey(url) && mSpriteCachedDic[url] != null)
        {
            displayedImage.sprite = mSpriteCachedDic[url];
            if (action != null)
            {
                action();
            }

            yield break;
        }
       
        WWW www = new WWW(url);
        yield return www;

        Texture2D sourceTexture = www.texture;
        // A new RGB24 texture without mipmaps is made at the downloaded size, so any alpha channel
        // in the image is dropped. The texture from WWW is destroyed, and the image bytes are
        // decoded again into the new texture.
        Texture2D texture = new Texture2D(sourceTexture.width, sourceTexture.height, TextureFormat.RGB24, false);
        Destroy(sourceTexture);
        www.LoadImageIntoTexture(texture);
        Rect rec = new Rect(0, 0, texture.width, texture.height);
        // The sprite covers the whole texture, with a centered pivot and 100 pixels per unit.
        Sprite spriteToUse = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f), 100);
        displayedImage.sprite = spriteToUse;

        if (use_cached)
        {
            // Overwrites an existing entry, such as a null sprite left under the URL.
            if (mSpriteCachedDic.ContainsKey(url))
            {
                mSpriteCachedDic[url] = spriteToUse;
            }
            else
            {
                mSpriteCachedDic.Add(url, spriteToUse);
            }
        }

        www.Dispose();
        www = null;

        if (action != null)
        {
            action();
        }
    }

    private IEnumerator downloadPicture(string url, Image displayedImage, Dictionary<string, Sprite> mDic, UnityAction action = null)
    {
        WWW www = new WWW(url);
        yield return www;

        Texture2D sourceTexture = www.texture;
        Texture2D texture = new Texture2D(sourceTexture.width, sourceTexture.height, TextureFormat.RGB24, false);
        Destroy(sourceTexture);
        www.LoadImageIntoTexture(texture);
        Rect rec = new Rect(0, 0, texture.width, texture.height);
        Sprite spriteToUse = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f), 100);
        displayedImage.sprite = spriteToUse;

        // Only the first sprite for a URL is kept. Later downloads of the same URL are displayed
        // but do not replace the entry.
        if (!mDic.ContainsKey(url)) mDic.Add(url, spriteToUse);

        www.Dispose();
        www = null;

        if (action != null)
        {
            action();
        }
    }

    private IEnumerator DownloadMasterData(string url, double maxSize, string key, UnityAction action = null, UnityAction<double, double> progress = null)
    {
        UnityWebRequest request = UnityWebRequest.Get(url);
        // The returned operation is not yielded on; the loop below polls isDone instead.
        request.SendWebRequest();

        yield return null;

        while (!request.isDone)
        {

            if (progress != null)
                progress(request.downloadedBytes, maxSize);

            yield return new WaitForEndOfFrame();
        }

        // On failure the error is only logged. The callback is not called, no file is written and
        // m_Progress keeps its old value.
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log(request.error);
            yield break;
        }

        m_Progress = (ulong)maxSize;

        string apiData = request.downloadHandler.text;
        // The response text is decrypted and the result is saved as key + ".txt"; for example, key
        // "abc" is saved as "abc.txt".
        apiData = GameAPI.Instance.AESDecrypt(request.downloadHandler.text);
        GameManager.Instance.SaveFile(apiData, key + ".txt");

        if (action != null)
        {
            action();
        }
    }
    #endregion
}
