// Stand-in for the Loxodon Framework's bundle plug-in (namespace Loxodon.Framework.Bundles): the asset bundle loader
// behind ElneRo.AssetBundleManager. Nothing is downloaded and nothing is decrypted: every bundle counts as present,
// and an asset path ("AssetBundles/Character/1/character.png") is loaded from the engine's Resources by that path
// without its extension. The bundle manifest is read from a JSON file if one is shipped, else it is empty.
using System;
using System.Collections.Generic;
using System.IO;
using Loxodon.Framework.Asynchronous;
using Newtonsoft.Json;
using UnityEngine;

namespace Loxodon.Framework.Bundles
{
    public enum UNIT
    {
        BYTE,
        KB,
        MB,
        GB
    }

    public static class BundleSetting
    {
        public static string ManifestFilename = "manifest.dat";
    }

    public class BundleInfo
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("fileSize")]
        public long FileSize { get; set; }
    }

    public class BundleManifest
    {
        [JsonProperty("bundles")]
        private List<BundleInfo> m_Bundles = new List<BundleInfo>();

        public BundleInfo GetBundleInfo(string bundleName)
        {
            return m_Bundles.Find(b => b.Name == bundleName);
        }

        public BundleInfo[] GetAll()
        {
            return m_Bundles.ToArray();
        }
    }

    public interface IBundleManifestLoader
    {
        BundleManifest Load(string path);
    }

    /// <summary>Reads a manifest written as JSON ({"bundles":[{"name":..,"fileSize":..}]}); a missing file gives an empty one.</summary>
    public class BundleManifestLoader : IBundleManifestLoader
    {
        public BundleManifest Load(string path)
        {
            if (!File.Exists(path))
            {
                return new BundleManifest();
            }
            return JsonConvert.DeserializeObject<BundleManifest>(File.ReadAllText(path)) ?? new BundleManifest();
        }
    }

    public static class BundleUtil
    {
        /// <summary>Every bundle is at hand: its assets are in the game's Resources.</summary>
        public static bool Exists(BundleInfo bundleInfo)
        {
            return bundleInfo != null;
        }

        public static bool ExistsInStorableDirectory(string relativePath)
        {
            return File.Exists(GetStorableDirectory() + relativePath);
        }

        public static string GetStorableDirectory()
        {
            return Application.persistentDataPath + "/bundles/";
        }

        public static string GetReadOnlyDirectory()
        {
            return Application.streamingAssetsPath + "/bundles/";
        }
    }

    public interface IBundle
    {
        string Name { get; }
    }

    internal sealed class Bundle : IBundle
    {
        public string Name { get; set; }
    }

    public interface IPathInfoParser
    {
        string GetBundleName(string assetPath);
    }

    /// <summary>An asset's bundle is named after the asset's folder (lower case).</summary>
    public class AutoMappingPathInfoParser : IPathInfoParser
    {
        /// <summary>
        /// The manifest is ignored here, so the bundle name comes from the asset path alone; the
        /// library's parser instead maps each asset to its bundle from the manifest's asset lists.
        /// </summary>
        public AutoMappingPathInfoParser(BundleManifest manifest)
        {
        }

        public string GetBundleName(string assetPath)
        {
            int slash = assetPath.LastIndexOf('/');
            return (slash < 0 ? string.Empty : assetPath.Substring(0, slash)).ToLowerInvariant();
        }
    }

    public class RijndaelCryptograph
    {
        public RijndaelCryptograph(int keySize, byte[] key, byte[] iv)
        {
        }
    }

    public interface ILoaderBuilder
    {
    }

    public class CustomBundleLoaderBuilder : ILoaderBuilder
    {
        public CustomBundleLoaderBuilder(Uri baseUri, bool useCache, RijndaelCryptograph decryptor)
        {
        }
    }

    public interface IBundleManager
    {
    }

    public class BundleManager : IBundleManager
    {
        public BundleManager(BundleManifest manifest, ILoaderBuilder builder)
        {
        }
    }

    public interface IResources
    {
        IProgressResult<float, T> LoadAssetAsync<T>(string path) where T : UnityEngine.Object;

        UnityEngine.Object LoadAsset(string path, Type type);

        IProgressResult<float, IBundle[]> LoadBundle(params string[] bundleNames);

        string GetAssetBundleNameByPath(string path);
    }

    public class BundleResources : IResources
    {
        private readonly IPathInfoParser m_PathInfoParser;

        public BundleResources(IPathInfoParser pathInfoParser, IBundleManager manager)
        {
            m_PathInfoParser = pathInfoParser;
        }

        private static string ResourcePath(string path)
        {
            string extension = System.IO.Path.GetExtension(path);
            return string.IsNullOrEmpty(extension) ? path : path.Substring(0, path.Length - extension.Length);
        }

        public UnityEngine.Object LoadAsset(string path, Type type)
        {
            return Resources.Load(ResourcePath(path), type);
        }

        public IProgressResult<float, T> LoadAssetAsync<T>(string path) where T : UnityEngine.Object
        {
            ProgressResult<float, T> result = new ProgressResult<float, T>();
            T asset = Resources.Load(ResourcePath(path), typeof(T)) as T;
            result.UpdateProgress(1f);
            if (asset != null)
            {
                result.SetResult(asset);
            }
            else
            {
                result.SetException(new FileNotFoundException("Not found the asset '" + path + "'."));
            }
            return result;
        }

        public IProgressResult<float, IBundle[]> LoadBundle(params string[] bundleNames)
        {
            ProgressResult<float, IBundle[]> result = new ProgressResult<float, IBundle[]>();
            IBundle[] bundles = new IBundle[bundleNames.Length];
            for (int i = 0; i < bundleNames.Length; i++)
            {
                bundles[i] = new Bundle { Name = bundleNames[i] };
            }
            result.UpdateProgress(1f);
            result.SetResult(bundles);
            return result;
        }

        public string GetAssetBundleNameByPath(string path)
        {
            return m_PathInfoParser.GetBundleName(path);
        }
    }

    /// <summary>Download progress: sizes in bytes, given in the unit asked for.</summary>
    public class Progress
    {
        private readonly long m_TotalSize;
        private readonly long m_CompletedSize;

        public Progress(long totalSize, long completedSize)
        {
            m_TotalSize = totalSize;
            m_CompletedSize = completedSize;
        }

        private static float In(long bytes, UNIT unit)
        {
            return (float)(bytes / Math.Pow(1024, (int)unit));
        }

        public float GetTotalSize(UNIT unit)
        {
            return In(m_TotalSize, unit);
        }

        public float GetCompletedSize(UNIT unit)
        {
            return In(m_CompletedSize, unit);
        }

        public float GetSpeed(UNIT unit)
        {
            // This stub always returns 0, unlike the library's Progress, which reports the
            // measured download speed.
            return 0f;
        }
    }

    public interface IDownloader
    {
        IProgressResult<Progress, BundleManifest> DownloadManifest(string relativePath);

        IProgressResult<float, List<BundleInfo>> GetDownloadList(BundleManifest manifest);

        IProgressResult<Progress, bool> DownloadBundles(List<BundleInfo> bundles);
    }

    /// <summary>Downloads nothing: the manifest is the one shipped with the game, and no bundle is missing.</summary>
    public class WWWDownloader : IDownloader
    {
        /// <summary>
        /// Both arguments are ignored here, while the library's downloader fetches the manifest and
        /// bundles from baseUri.
        /// </summary>
        public WWWDownloader(Uri baseUri, bool useCache)
        {
        }

        public IProgressResult<Progress, BundleManifest> DownloadManifest(string relativePath)
        {
            ProgressResult<Progress, BundleManifest> result = new ProgressResult<Progress, BundleManifest>();
            result.UpdateProgress(new Progress(0, 0));
            result.SetResult(new BundleManifestLoader().Load(BundleUtil.GetReadOnlyDirectory() + relativePath));
            return result;
        }

        public IProgressResult<float, List<BundleInfo>> GetDownloadList(BundleManifest manifest)
        {
            ProgressResult<float, List<BundleInfo>> result = new ProgressResult<float, List<BundleInfo>>();
            List<BundleInfo> missing = new List<BundleInfo>();
            foreach (BundleInfo info in manifest.GetAll())
            {
                if (!BundleUtil.Exists(info))
                {
                    missing.Add(info);
                }
            }
            result.UpdateProgress(1f);
            result.SetResult(missing);
            return result;
        }

        public IProgressResult<Progress, bool> DownloadBundles(List<BundleInfo> bundles)
        {
            ProgressResult<Progress, bool> result = new ProgressResult<Progress, bool>();
            long total = 0;
            foreach (BundleInfo info in bundles)
            {
                total += info.FileSize;
            }
            if (total > 0)
            {
                result.SetException(new InvalidOperationException("No bundle can be downloaded here."));
                return result;
            }
            result.UpdateProgress(new Progress(0, 0));
            result.SetResult(true);
            return result;
        }
    }
}
