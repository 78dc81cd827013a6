/*
 * Loads and updates the game's asset bundles through the Loxodon bundle framework and hands each
 * loaded asset to a UI, audio, video or Spine target. Init builds an IResources from the local
 * manifest with a Rijndael decryptor and registers it in the application context. CheckUpdate then
 * fetches the remote manifest and reports the missing size, and DownloadUpdate fetches those
 * bundles; both run as coroutines that hold m_Downloading while they run. Each Load method builds
 * a path under AssetBundles/, loads it asynchronously, writes its progress to the shared
 * m_Progress and passes the result to a callback that fills the target and then runs the caller's
 * action.
 */
using Loxodon.Framework.Bundles;
using Loxodon.Framework.Contexts;
using Loxodon.Framework.Services;
using Loxodon.Framework.Asynchronous;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Events;
using Spine.Unity;

namespace ElneRo
{
    /// <summary>
    /// Kept alive across scene loads by OnAwake, so its resources, manifest, download filter and
    /// progress stay set from one scene to the next.
    /// </summary>
    public class AssetBundleManager : MonoBehaviourSingleton<AssetBundleManager>
	{
        /// <summary>
        /// Receives the summed FileSize of the bundles still missing on the device once the remote
        /// manifest has been read, filtered by the download list when one is set.
        /// </summary>
        public delegate void OnUpdateDelegate(float totalSize);
        /// <summary>
        /// Called as download progress arrives, with completed size, total size and speed all taken
        /// in bytes (UNIT.BYTE).
        /// </summary>
        public delegate void OnProgressDelegate(float completedSize, float totalSize, float speed);
        /// <summary>
        /// True when every requested bundle loaded. False when the load reported an exception, and
        /// in that case none of the bundles are stored.
        /// </summary>
        public delegate void OnPreloadDelegate(bool isSuccess);

        // ファイルのダウンローダー
        private IDownloader m_Downloader;
        // AssetBundleのリソース
        private IResources m_Resources;
        // BundleManifest
        private BundleManifest m_Manifest;

        // 更新中の情報
        private bool m_Downloading = false;
        /// <summary>
        /// Version segment of the CDN address. Init sets it and CheckUpdate reads it, so Init has
        /// to run before CheckUpdate.
        /// </summary>
        private string m_Version;

        // 進捗
        private float m_Progress = 0f;

        /// <summary>
        /// Asset paths join ROOT, a kind folder, the id and a file name: character id "c1" with its
        /// head image gives "AssetBundles/Character/c1/head.png".
        /// </summary>
        private const string ROOT = "AssetBundles/";
        private const string CHARACTER = "Character/";
        private const string GUILD = "Guild/";
        private const string WAR = "War/";
        private const string GUARDIAN = "Guardian/";
        private const string MYTHMONSTER = "Creature/";
        private const string BACKGROUND = "Background/";
        private const string GACHA = "gacha/";
        private const string BGM = "BGM/";
        private const string SOUND = "Sound/";
        /// <summary>
        /// Spine assets put SPINE before the kind folder: guardian id "g1" gives
        /// "AssetBundles/Spine/Guardian/g1/g1_SkeletonData.asset".
        /// </summary>
        private const string SPINE = "Spine/";
        private const string EFFECT = "Effect/";
        private const string UI = "UI/";
        private const string VIDEO = "Video/";
        private const string ATLAS = "Atlas/";
        private const string VOICE = "Voice/";
        private const string FURNITURE = "Furniture/";

        // ダウンロード対象のバンドル名
        private List<string> m_DownloadList = new List<string>();

        // プリロードするバンドル情報
        private Dictionary<string, IBundle> m_Bundles = new Dictionary<string, IBundle>();

        /// <summary>
        /// 取得処理中
        /// </summary>
        public bool IsProcessRunning { get { return this.m_Downloading; } }

        /// <summary>
        /// 現在のローディング
        /// </summary>
        public float CurrentProgress { get { return this.m_Progress; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AssetBundleManager() : base() { }

		/// <summary>
		/// 初期化処理
		/// </summary>
		protected override void OnAwake()
		{
            // シーン遷移で削除されない
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(string iv, string key, string version)
        {
            // Resets everything an earlier Init or CheckUpdate left behind (resources, downloader,
            // manifest, lists) and unregisters the old IResources before the new one is
            // registered, so Init can be called again.
            this.OnDestroy();

            // Building the resources also sets m_Manifest to the manifest found on the device;
            // DownloadManifest later replaces it with the remote one.
            this.m_Resources = this.CreateResources(iv, key, version);
            this.m_Version = version;

            // ApplicationContextにAssetBundleのリソースを登録
            ApplicationContext context = Context.GetApplicationContext();
            // Code that resolves IResources from the application context gets these bundle-backed
            // resources; OnDestroy removes the registration again.
            context.GetContainer().Register<IResources>(this.m_Resources);
        }

        /// <summary>
        /// 差分確認
        /// </summary>
        public void CheckUpdate(OnUpdateDelegate updateDelegate, List<string> downloadList = null)
        {
            // A null list clears the filter, so every missing bundle counts. A non-empty list
            // becomes the filter. An empty but non-null list leaves the filter from an earlier
            // call in place.
            if (downloadList != null)
            {
                if (downloadList.Count > 0 )
                {
                    this.m_DownloadList = downloadList;
                }
            }
            else
            {
                this.m_DownloadList = new List<string>();
            }

            // ダウンロード先
            Uri uri = new Uri(CONST.CDN_DOWNLOAD_PATH + string.Format("AssetBundles/{0}/{1}", GetPlatform(), this.m_Version));
            // A new downloader is made on each call, and DownloadUpdate uses this one, so
            // CheckUpdate has to run first.
            this.m_Downloader = new WWWDownloader(uri, false);
            // The size arrives at updateDelegate later, when the coroutine finishes reading the
            // manifest, not when this method returns.
            base.StartCoroutine(this.DownloadManifest(updateDelegate));
        }

        /// <summary>
        /// ダウンロード処理
        /// </summary>
        public void DownloadUpdate(OnProgressDelegate progressDelegate)
        {
            // Relies on the downloader and manifest left by a finished CheckUpdate and on the
            // download list it set; the progress goes to progressDelegate.
            base.StartCoroutine(this.Download(progressDelegate));
        }

        /// <summary>
        /// 任意のアクセットバンドルをプリロード
        /// </summary>
        public void PreloadBundles(string[] bundleNames, OnPreloadDelegate preloadDelegate)
        {
            // The result reaches preloadDelegate only once all the named bundles have finished
            // loading or failed.
            base.StartCoroutine(this.Preload(bundleNames, preloadDelegate));
        }

        /// <summary>
        /// アセットパスからアセットバンドル名取得
        /// </summary>
        public string GetAssetBundleNameByPath(string path)
        {
            // Maps an asset path to its bundle name through the resources' path parser, which
            // CreateResources builds from the manifest, so Init must have run.
            string bundleName = this.m_Resources.GetAssetBundleNameByPath(path);
            return bundleName;
        }

        /// <summary>
        /// アセットバンドルの状態取得
        /// </summary>
        public bool CheckABState(string bundleName)
		{
            // True when the manifest's bundle of that name is not yet on the device
            // (BundleUtil.Exists is false), meaning it would still have to be downloaded.
            BundleInfo info = this.m_Manifest.GetBundleInfo(bundleName);
            return !BundleUtil.Exists(info);
        }

        /// <summary>
        /// キャッシュからアセットを取得
        /// </summary>
        public UnityEngine.Object LoadAsset(string path, Type type)
        {
            UnityEngine.Object obj = null;

            // Synchronous load straight from the bundle resources. The object is returned as
            // IResources gives it for that path and type.
            obj = this.m_Resources.LoadAsset(path, type);

            return obj;
        }

		/// <summary>
		/// オブジェクト破棄
		/// </summary>
		private void OnDestroy()
        {
            // 情報クリア
            this.m_Resources = null;
            // Unity calls this when the object is destroyed, and Init calls it directly as a
            // reset, so it clears every field that Init and CheckUpdate set.
            this.m_Downloader = null;
            this.m_Manifest = null;
            this.m_Downloading = false;

            // Clear empties the list object itself. A list passed to CheckUpdate is stored by
            // reference, so the caller's own list is emptied too.
            this.m_DownloadList.Clear();
            this.m_Bundles.Clear();

            // ApplicationContextからAssetBundleのリソースを削除
            ApplicationContext context = Context.GetApplicationContext();
            // Pairs with the Register in Init, so the container drops the resources built by the
            // earlier Init.
            context.GetContainer().Unregister<IResources>();
        }

        /// <summary>
        /// プリロード処理
        /// </summary>
        private IEnumerator Preload(string[] bundleNames, OnPreloadDelegate preloadDelegate)
        {
            // All named bundles are loaded as one request. Their progress is not written to
            // m_Progress.
            IProgressResult<float, IBundle[]> result = this.m_Resources.LoadBundle(bundleNames);
            yield return result.WaitForDone();

            // On an exception the delegate gets false and no bundle from this request is kept.
            if (result.Exception != null)
            {
                preloadDelegate(false);
                yield break;
            }

            foreach (IBundle bundle in result.Result)
            {
                // Assigning through the indexer replaces a bundle stored earlier under the same
                // name instead of throwing on the duplicate.
                this.m_Bundles[bundle.Name] = bundle;
            }
            preloadDelegate(true);
        }

        /// <summary>
        /// ダウンロード更新
        /// </summary>
        private IEnumerator Download(OnProgressDelegate progressDelegate)
        {
            // Busy flag read by IsProcessRunning. The finally block clears it when the coroutine
            // ends, whether it runs to the end or leaves by yield break.
            m_Downloading = true;
            try
            {
                // 差分の情報をDownloaderから取得する
                IProgressResult<float, List<BundleInfo>> bundlesResult = this.m_Downloader.GetDownloadList(this.m_Manifest);
                // The downloader compares the manifest from CheckUpdate with what is stored on the
                // device and yields the bundles to fetch.
                yield return bundlesResult.WaitForDone();

                List<BundleInfo> bundles = bundlesResult.Result;

                List<BundleInfo> targetBundles = new List<BundleInfo>();
                // Filter step: with differences A, B and C and the list {B}, only B is kept. With
                // an empty list the loop adds nothing and the full difference list is used below.
                for (int i = 0; i < bundles.Count; ++i)
                {
                    if (this.m_DownloadList.Count > 0)
                    {
                        if (this.m_DownloadList.Contains(bundles[i].Name))
                        {
                            targetBundles.Add(bundles[i]);
                        }
                    }
                }

                // The filtered list replaces the full one only when a filter is set. A filter that
                // names no missing bundle leaves an empty list to download.
                if (this.m_DownloadList.Count > 0)
                {
                    bundles = targetBundles;
                }

                // Downloaderから差分をダウンロードする
                IProgressResult<Progress, bool> downloadResult = this.m_Downloader.DownloadBundles(bundles);
                // Completed size, total size and speed go to the caller in bytes; m_Progress is
                // not touched here.
                downloadResult.Callbackable().OnProgressCallback((p) =>
                {
                    // 進捗情報
                    progressDelegate(p.GetCompletedSize(UNIT.BYTE), p.GetTotalSize(UNIT.BYTE), p.GetSpeed(UNIT.BYTE));
                });
                yield return downloadResult.WaitForDone();

                // On failure the error is only logged and the coroutine ends with no further
                // callback; IsProcessRunning turning false is then the only sign that it is over.
                if (downloadResult.Exception != null)
                {
                    Debug.LogFormat("Downloads AssetBundle failure.Error:{0}", downloadResult.Exception);
                    yield break;
                }
            }
            finally
            {
                // ダウンロードに関する処理終了
                m_Downloading = false;
            }
        }

        /// <summary>
        /// マニフェストダウンロード
        /// </summary>
        private IEnumerator DownloadManifest(OnUpdateDelegate updateDelegate)
        {
            // Same busy flag as Download, set while the manifest is fetched and cleared in
            // finally.
            m_Downloading = true;
            try
            {
                // Fetches the manifest file named by BundleSetting from the base address the
                // downloader got in CheckUpdate.
                IProgressResult<Progress, BundleManifest> manifestResult = this.m_Downloader.DownloadManifest(BundleSetting.ManifestFilename);
                yield return manifestResult.WaitForDone();

                // On failure updateDelegate is not called and m_Manifest keeps the manifest Init
                // loaded from the device.
                if (manifestResult.Exception != null)
                {
                    Debug.LogFormat("Downloads BundleManifest failure.Error:{0}", manifestResult.Exception);
                    yield break;
                }

                // From here the remote manifest is the one Download and CheckABState work from.
                this.m_Manifest = manifestResult.Result;

                // 差分のトータルサイズ取得
                float totalSize = 0f;
                // Example: A (100) and B (50) missing and C (30) present give 150 with no filter
                // and 50 with the filter {B}; bundles already on the device never count.
                foreach (BundleInfo info in this.m_Manifest.GetAll())
                {
                    // 存在チェック
                    if (!BundleUtil.Exists(info))
                    {
                        // 特定のファイルのダウンロードか
                        if (this.m_DownloadList.Count > 0)
                        {
                            totalSize = this.m_DownloadList.Contains(info.Name) ? totalSize + info.FileSize : totalSize;
                        }
                        else
                        {
                            totalSize += info.FileSize;
                        }
                    }
                }

                // アップデートコールバック
                updateDelegate(totalSize);
            }
            finally
            {
                // ダウンロードに関する処理終了
                m_Downloading = false;
            }
        }

        /// <summary>
        /// リソース生成
        /// </summary>
        private IResources CreateResources(string iv, string key, string version)
        {
            IResources resources = null;
            IBundleManifestLoader bundleManifestLoader = new BundleManifestLoader();
            string manifestFileName = BundleSetting.ManifestFilename;
            // A manifest file in the writable storage directory is preferred over the one in the
            // read-only directory.
            string manifestPath = BundleUtil.ExistsInStorableDirectory(manifestFileName) ? BundleUtil.GetStorableDirectory() + manifestFileName : BundleUtil.GetReadOnlyDirectory() + manifestFileName;
            this.m_Manifest = bundleManifestLoader.Load(manifestPath);
            IPathInfoParser pathInfoParser = new AutoMappingPathInfoParser(this.m_Manifest);
            // The key and iv strings are turned into ASCII bytes, one byte per character, for a
            // Rijndael cryptograph created with 128.
            RijndaelCryptograph decryptor = new RijndaelCryptograph(128, Encoding.ASCII.GetBytes(key), Encoding.ASCII.GetBytes(iv));
            Uri uri = new Uri(CONST.CDN_DOWNLOAD_PATH + string.Format("AssetBundles/{0}/{1}", GetPlatform(), version));
            // The loader builder gets the same CDN address CheckUpdate uses, together with the
            // decryptor.
            ILoaderBuilder loaderBuilder = new CustomBundleLoaderBuilder(uri, false, decryptor);
            IBundleManager bundleManager = new BundleManager(this.m_Manifest, loaderBuilder);
            resources = new BundleResources(pathInfoParser, bundleManager);

            return resources;
        }

        /// <summary>
        /// OSによってABのファイル名変える
        /// </summary>
        private string GetPlatform()
        {
            // Any platform other than iOS, the editor and desktops included, reads the Android
            // bundle folder.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                default:
                    return "Android";
            }
        }

        /// <summary>
        /// キャラクター画像読み込み
        /// </summary>
        public void LoadCharacter(string id, RawImage target = null, UnityAction targetAction = null)
        {
            // The pattern shared by the Load methods: a path, here id "c1" giving
            // "AssetBundles/Character/c1/character.png", is loaded asynchronously. Progress writes
            // p * 100 to the shared m_Progress (0.4 becomes 40), so the latest load to report
            // wins. On completion an exception is rethrown into the catch and logged, so neither
            // the target nor targetAction is touched when the load fails.
            string name = ROOT + CHARACTER + id + "/character.png";

            IProgressResult<float, Texture2D> progressResult = this.m_Resources.LoadAssetAsync<Texture2D>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.TextureCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// キャラクター(頭)画像読み込み
        /// </summary>
        public void LoadCharacterHead(string id, RawImage target = null, UnityAction targetAction = null)
        {
            // Same pattern with the head image: id "c1" gives
            // "AssetBundles/Character/c1/head.png".
            string name = ROOT + CHARACTER + id + "/head.png";

            IProgressResult<float, Texture2D> progressResult = this.m_Resources.LoadAssetAsync<Texture2D>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.TextureCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// キャラクター(名前文字)画像読み込み
        /// </summary>
        public void LoadCharacterName(string id, RawImage target = null, UnityAction targetAction = null)
        {
            // Same pattern with the name-text image under the character's folder:
            // "AssetBundles/Character/<id>/name.png".
            string name = ROOT + CHARACTER + id + "/name.png";

            IProgressResult<float, Texture2D> progressResult = this.m_Resources.LoadAssetAsync<Texture2D>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.TextureCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// キャラクター(カード中の左に表示するキャラクター画像)読み込み
        /// </summary>
        public void LoadCharacterCard(string id, RawImage target = null, UnityAction targetAction = null)
        {
            // Same pattern with the card image: "AssetBundles/Character/<id>/card.png".
            string name = ROOT + CHARACTER + id + "/card.png";

            IProgressResult<float, Texture2D> progressResult = this.m_Resources.LoadAssetAsync<Texture2D>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.TextureCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// キャラクター(スキル)画像読み込み
        /// </summary>
        public void LoadCharacterSkill(string id, RawImage target = null, UnityAction targetAction = null)
        {
            // Same pattern with the skill image: "AssetBundles/Character/<id>/skill.png".
            string name = ROOT + CHARACTER + id + "/skill.png";

            IProgressResult<float, Texture2D> progressResult = this.m_Resources.LoadAssetAsync<Texture2D>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.TextureCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// キャラクター画像読み込み
        /// </summary>
        public void LoadCharacterSpine(string id, SkeletonGraphic target = null, UnityAction targetAction = null)
        {
            // The id is both the folder and the file prefix: "c1" gives
            // "AssetBundles/Spine/Character/c1/c1_SkeletonData.asset". The data asset goes to a UI
            // SkeletonGraphic.
            string name = ROOT + SPINE + CHARACTER + id + "/" + id + "_SkeletonData.asset";

            IProgressResult<float, SkeletonDataAsset> progressResult = this.m_Resources.LoadAssetAsync<SkeletonDataAsset>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.SpineCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// キャラクター画像読み込み
        /// </summary>
        public void LoadCharacterSpine(string id, SkeletonAnimation target = null, UnityAction targetAction = null)
        {
            // Same path as the SkeletonGraphic overload; the overload is chosen by the target's
            // type. A call that passes only the id can't choose between the two.
            string name = ROOT + SPINE + CHARACTER + id + "/" + id + "_SkeletonData.asset";

            IProgressResult<float, SkeletonDataAsset> progressResult = this.m_Resources.LoadAssetAsync<SkeletonDataAsset>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.SpineCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// ギルド画像読み込み
        /// </summary>
        public void LoadGuildSpine(string id, SkeletonGraphic target = null, UnityAction targetAction = null)
        {
            // Guild Spine data: "AssetBundles/Spine/Guild/<id>/<id>_SkeletonData.asset".
            string name = ROOT + SPINE + GUILD + id + "/" + id + "_SkeletonData.asset";

            IProgressResult<float, SkeletonDataAsset> progressResult = this.m_Resources.LoadAssetAsync<SkeletonDataAsset>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.SpineCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// ギルド戦画像読み込み
        /// </summary>
        public void LoadGuildWarSpine(string id, SkeletonGraphic target = null, UnityAction targetAction = null)
        {
            // Spine data from the War folder:
            // "AssetBundles/Spine/War/<id>/<id>_SkeletonData.asset".
            string name = ROOT + SPINE + WAR + id + "/" + id + "_SkeletonData.asset";

            IProgressResult<float, SkeletonDataAsset> progressResult = this.m_Resources.LoadAssetAsync<SkeletonDataAsset>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.SpineCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// 守護獣画像読み込み
        /// </summary>
        public void LoadGuardian(string id, RawImage target = null, UnityAction targetAction = null)
        {
            // Guardian image from the Guardian folder, not under Spine:
            // "AssetBundles/Guardian/<id>/guardian.png".
            string name = ROOT + GUARDIAN + id + "/guardian.png";

            IProgressResult<float, Texture2D> progressResult = this.m_Resources.LoadAssetAsync<Texture2D>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.TextureCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// 守護獣(名前文字)画像読み込み
        /// </summary>
        public void LoadGuardianName(string id, RawImage target = null, UnityAction targetAction = null)
        {
            // Guardian name-text image: "AssetBundles/Guardian/<id>/name.png".
            string name = ROOT + GUARDIAN + id + "/name.png";

            IProgressResult<float, Texture2D> progressResult = this.m_Resources.LoadAssetAsync<Texture2D>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.TextureCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// 守護獣画像読み込み
        /// </summary>
        public void LoadGuardianSpine(string id, SkeletonGraphic target = null, UnityAction targetAction = null)
        {
            // Guardian Spine data: "AssetBundles/Spine/Guardian/<id>/<id>_SkeletonData.asset".
            string name = ROOT + SPINE + GUARDIAN + id + "/" + id + "_SkeletonData.asset";

            IProgressResult<float, SkeletonDataAsset> progressResult = this.m_Resources.LoadAssetAsync<SkeletonDataAsset>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.SpineCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// 神獣画像読み込み
        /// </summary>
        public void LoadMythMonsterSpine(string id, SkeletonGraphic target = null, UnityAction targetAction = null)
        {
            // MYTHMONSTER holds the folder name Creature:
            // "AssetBundles/Spine/Creature/<id>/<id>_SkeletonData.asset".
            string name = ROOT + SPINE + MYTHMONSTER + id + "/" + id + "_SkeletonData.asset";

            IProgressResult<float, SkeletonDataAsset> progressResult = this.m_Resources.LoadAssetAsync<SkeletonDataAsset>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.SpineCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// エフェクト画像読み込み
        /// </summary>
        public void LoadSpineEffect(string id, SkeletonGraphic target = null, UnityAction targetAction = null)
        {
            // Effect Spine data: "AssetBundles/Spine/Effect/<id>/<id>_SkeletonData.asset".
            string name = ROOT + SPINE + EFFECT + id + "/" + id + "_SkeletonData.asset";

            IProgressResult<float, SkeletonDataAsset> progressResult = this.m_Resources.LoadAssetAsync<SkeletonDataAsset>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.SpineCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// 特定のアセットをパーティクルエフェクト読み込み
        /// </summary>
        public void LoadEventParticle(string id, GameObject target = null, UnityAction targetAction = null)
        {
            // Prefab path: id "e1" gives "AssetBundles/Effect/e1/e1.prefab".
            string name = ROOT + EFFECT + id + "/" + id + ".prefab";

            IProgressResult<float, GameObject> progressResult = this.m_Resources.LoadAssetAsync<GameObject>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    // Without a target nothing is instantiated, but targetAction still runs.
                    if (target != null)
                    {
                        GameObject particle = GameObject.Instantiate(r.Result);
                        // SetParent keeps the copy's world pose, so unlike LoadParticleEffect it
                        // is not zeroed at the target's origin.
                        particle.transform.SetParent(target.transform);

                        // Materialに分けないと出ない
                        Renderer[] renderers = particle.GetComponentsInChildren<Renderer>();
                        foreach (Renderer renderer in renderers)
                        {
                            // sharedMaterials are the material assets themselves, so reassigning
                            // their shaders changes them for every renderer that uses them.
                            var materials = renderer.sharedMaterials;

                            string[] tmp = new string[materials.Length];
                            if (materials != null)
                            {
                                // ShaderNameのバックアップ
                                for (int i = 0; i < materials.Length; i++)
                                {
                                    // materials[i].shaderがnullだとエラーでるので
                                    if (materials[i] != null)
                                    {
                                        // Only the shader's name is kept; Shader.Find then looks a
                                        // shader of that name up in the running build and the
                                        // material is bound to it.
                                        tmp[i] = materials[i].shader.name;
                                    }
                                }
                                // ShaderをBackupからアサイン
                                for (int i = 0; i < materials.Length; i++)
                                {
                                    // materials[i].shaderがnullだとエラーでるので
                                    if (materials[i] != null)
                                    {
                                        materials[i].shader = Shader.Find(tmp[i]);
                                    }
                                }
                            }
                        }
                        // The copy is switched on only after its shaders are reassigned.
                        particle.SetActive(true);
                    }

                    if (targetAction != null)
                    {
                        targetAction();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// パーティクルエフェクト読み込み
        /// </summary>
        public void LoadParticleEffectByPath(string targetPath, UnityAction<GameObject> targetAction = null)
        {
            // targetPath may hold subfolders: "a/b" gives "AssetBundles/Effect/a/b.prefab".
            string name = ROOT + EFFECT + targetPath + ".prefab";

            IProgressResult<float, GameObject> progressResult = this.m_Resources.LoadAssetAsync<GameObject>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    // Instantiated without a parent, so zeroing the local pose puts it at the
                    // world origin with unit scale; the caller gets the copy through targetAction.
                    GameObject particle = GameObject.Instantiate(r.Result);
                    particle.transform.localPosition = Vector3.zero;
                    particle.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    particle.transform.localScale = new Vector3(1, 1, 1);

                    // Materialに分けないと出ない
                    Renderer[] renderers = particle.GetComponentsInChildren<Renderer>();
                    foreach (Renderer renderer in renderers)
                    {
                        var materials = renderer.sharedMaterials;

                        string[] tmp = new string[materials.Length];
                        if (materials != null)
                        {
                            // ShaderNameのバックアップ
                            for (int i = 0; i < materials.Length; i++)
                            {
                                // materials[i].shaderがnullだとエラーでるので
                                if (materials[i] != null)
                                {
                                    tmp[i] = materials[i].shader.name;
                                }
                            }
                            // ShaderをBackupからアサイン
                            for (int i = 0; i < materials.Length; i++)
                            {
                                // materials[i].shaderがnullだとエラーでるので
                                if (materials[i] != null)
                                {
                                    materials[i].shader = Shader.Find(tmp[i]);
                                }
                            }
                        }
                    }

                    // Unlike the other particle loaders, this one does not call SetActive; the
                    // copy keeps the active state it was instantiated with.
                    if (targetAction != null)
                    {
                        targetAction(particle);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }


        /// <summary>
        /// パーティクルエフェクト読み込み
        /// </summary>
        public void LoadParticleEffect(string id, GameObject target = null, UnityAction targetAction = null)
        {
            // Same path form as LoadEventParticle: "AssetBundles/Effect/<id>/<id>.prefab".
            string name = ROOT + EFFECT + id + "/" + id + ".prefab";

            IProgressResult<float, GameObject> progressResult = this.m_Resources.LoadAssetAsync<GameObject>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    if (target != null)
                    {
                        GameObject particle = GameObject.Instantiate(r.Result);
                        particle.transform.SetParent(target.transform);
                        // Reset after parenting, so the effect sits at the target's origin with no
                        // rotation and unit scale.
                        particle.transform.localPosition = Vector3.zero;
                        particle.transform.localRotation = Quaternion.Euler(Vector3.zero);
                        particle.transform.localScale = new Vector3(1, 1, 1);

                        // Materialに分けないと出ない
                        Renderer[] renderers = particle.GetComponentsInChildren<Renderer>();
                        foreach (Renderer renderer in renderers)
                        {
                            var materials = renderer.sharedMaterials;

                            string[] tmp = new string[materials.Length];
                            if (materials != null)
                            {
                                // ShaderNameのバックアップ
                                for (int i = 0; i < materials.Length; i++)
                                {
                                    // materials[i].shaderがnullだとエラーでるので
                                    if (materials[i] != null)
                                    {
                                        tmp[i] = materials[i].shader.name;
                                    }
                                }
                                // ShaderをBackupからアサイン
                                for (int i = 0; i < materials.Length; i++)
                                {
                                    // materials[i].shaderがnullだとエラーでるので
                                    if (materials[i] != null)
                                    {
                                        materials[i].shader = Shader.Find(tmp[i]);
                                    }
                                }
                            }
                        }
                        particle.SetActive(true);
                    }

                    if (targetAction != null)
                    {
                        targetAction();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// 背景画像読み込み
        /// </summary>
        public void LoadBackground(string id, RawImage target = null, UnityAction targetAction = null)
        {
            // Backgrounds have no id folder: id "b1" gives "AssetBundles/Background/b1.png".
            string name = ROOT + BACKGROUND + id + ".png";

            IProgressResult<float, Texture2D> progressResult = this.m_Resources.LoadAssetAsync<Texture2D>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.TextureCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// アイコン(UI流用)画像読み込み
        /// </summary>
        public void LoadUI(string id, RawImage target = null, UnityAction targetAction = null)
        {
            // UI images also have no id folder: "AssetBundles/UI/<id>.png".
            string name = ROOT + UI + id + ".png";

            IProgressResult<float, Texture2D> progressResult = this.m_Resources.LoadAssetAsync<Texture2D>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.TextureCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// BGM音源読み込み
        /// </summary>
        public void LoadBGM(string id, AudioSource target = null, UnityAction targetAction = null)
        {
            // "AssetBundles/BGM/<id>.mp3". The clip goes through the AudioCallback coroutine, so
            // targetAction runs only once the clip's audio data has loaded.
            string name = ROOT + BGM + id + ".mp3";

            IProgressResult<float, AudioClip> progressResult = this.m_Resources.LoadAssetAsync<AudioClip>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    // Started as a coroutine on this manager, because assigning the clip has to
                    // wait until its data has loaded.
                    this.StartCoroutine(this.AudioCallback(r.Result, target, targetAction));
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// 効果音読み込み
        /// </summary>
        public void LoadSound(string id, AudioSource target = null, UnityAction targetAction = null)
        {
            // Same as LoadBGM with the Sound folder: "AssetBundles/Sound/<id>.mp3".
            string name = ROOT + SOUND + id + ".mp3";

            IProgressResult<float, AudioClip> progressResult = this.m_Resources.LoadAssetAsync<AudioClip>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.StartCoroutine(this.AudioCallback(r.Result, target, targetAction));
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// ボイス音源読み込み
        /// </summary>
        public void LoadVoice(string id, AudioSource target = null, UnityAction targetAction = null)
        {
            // Same as LoadBGM with the Voice folder: "AssetBundles/Voice/<id>.mp3".
            string name = ROOT + VOICE + id + ".mp3";

            IProgressResult<float, AudioClip> progressResult = this.m_Resources.LoadAssetAsync<AudioClip>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.StartCoroutine(this.AudioCallback(r.Result, target, targetAction));
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// 動画読み込み
        /// </summary>
        public void LoadVideo(string id, VideoPlayer target = null, UnityAction targetAction = null)
        {
            // "AssetBundles/Video/<id>.mp4", handed to a VideoPlayer.
            string name = ROOT + VIDEO + id + ".mp4";

            IProgressResult<float, VideoClip> progressResult = this.m_Resources.LoadAssetAsync<VideoClip>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.VideoCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// 神獣アイコン読み込み
        /// </summary>
        public void LoadMythMonsterHead(string id, bool is_child, RawImage target = null, UnityAction targetAction = null)
        {
            // These images are read from the Character folder: id "m1" with is_child true gives
            // "AssetBundles/Character/m1/child.png", otherwise adult.png.
            string name = ROOT + CHARACTER + id + "/";

            string adult_child = is_child ? "child" : "adult";

            var assetPath = name + adult_child + ".png";
            IProgressResult<float, Texture2D> progressResult = this.m_Resources.LoadAssetAsync<Texture2D>(assetPath);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    this.TextureCallback(r.Result, target, targetAction);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// 家具読み込み
        /// </summary>
        public void LoadFurniture(string id, UnityAction<GameObject> targetAction = null)
        {
            // Prefab at "AssetBundles/Furniture/<id>/<id>.prefab".
            string name = ROOT + FURNITURE + id + "/" + id + ".prefab";

            IProgressResult<float, GameObject> progressResult = this.m_Resources.LoadAssetAsync<GameObject>(name);
            progressResult.Callbackable().OnProgressCallback((p) =>
            {
                this.m_Progress = p * 100f;
            });

            progressResult.Callbackable().OnCallback((r) =>
            {
                try
                {
                    if (r.Exception != null)
                        throw r.Exception;

                    // The prefab is instantiated with no parent and handed to targetAction;
                    // without an action the copy stays at the scene root.
                    GameObject particle = GameObject.Instantiate(r.Result);

                    if (targetAction != null)
                    {
                        targetAction(particle);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Load failure.Error:{0}", e);
                }
            });
        }

        /// <summary>
        /// AudioSource情報付与
        /// </summary>
        private IEnumerator AudioCallback(object obj, AudioSource target, UnityAction targetAction)
        {
            // Without a target nothing is waited for and the action runs at once.
            if (target != null)
            {
                AudioClip clip = (AudioClip)obj;
                // LoadAudioData starts loading the sample data; the coroutine checks loadState
                // every frame and gives the clip to the target only once it reads Loaded.
                clip.LoadAudioData();
                yield return new WaitUntil(() => clip.loadState == AudioDataLoadState.Loaded);

                target.clip = clip;
            }

            if (targetAction != null)
            {
                targetAction();
            }
        }

        /// <summary>
        /// TextureのRawImage情報付与
        /// </summary>
        private void TextureCallback(object obj, RawImage target, UnityAction targetAction)
        {
            // The target is made active only once its texture is set, so an image can start
            // inactive and appear when the load ends.
            if (target != null)
            {
                Texture2D texture = (Texture2D)obj;
                target.texture = texture;
                target.gameObject.SetActive(true);
            }

            // Runs after the target is filled, and also when no target was given.
            if (targetAction != null)
            {
                targetAction();
            }
        }

        /// <summary>
        /// SpineのSkeletonGraphic情報付与
        /// </summary>
        private void SpineCallback(object obj, SkeletonGraphic target, UnityAction targetAction)
        {
            // Only the skeletonDataAsset field is set; nothing else on the target is changed here.
            if (target != null)
            {
                SkeletonDataAsset spineData = (SkeletonDataAsset)obj;
                target.skeletonDataAsset = spineData;
            }

            if (targetAction != null)
            {
                targetAction();
            }
        }

        /// <summary>
        /// SpineのSkeletonAnimation情報付与
        /// </summary>
        private void SpineCallback(object obj, SkeletonAnimation target, UnityAction targetAction)
        {
            // Same as the SkeletonGraphic version, for a SkeletonAnimation.
            if (target != null)
            {
                SkeletonDataAsset spineData = (SkeletonDataAsset)obj;
                target.skeletonDataAsset = spineData;
            }

            if (targetAction != null)
            {
                targetAction();
            }
        }

		/// <summary>
		/// 動画情報を付与
		/// </summary>
		private void VideoCallback(object obj, VideoPlayer target, UnityAction targetAction)
        {
            // The clip is set but playback is not started here.
            if (target != null)
            {
                VideoClip videoClip = (VideoClip)obj;
                target.clip = videoClip;
            }

            if (targetAction != null)
            {
                targetAction();
            }
        }
    }
}
