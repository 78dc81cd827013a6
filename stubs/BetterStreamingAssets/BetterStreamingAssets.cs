// Stand-in for BetterStreamingAssets: reads files shipped with the game in its streaming-assets folder
// (Application.streamingAssetsPath), paths given relative to that folder.
using System.IO;
using UnityEngine;

public static class BetterStreamingAssets
{
    public static StreamReader OpenText(string path)
    {
        return new StreamReader(System.IO.Path.Combine(Application.streamingAssetsPath, path.TrimStart('/')));
    }
}
