using System.IO;
using UnityEngine;

/// <summary>
/// Where the asset bundles are: StreamingAssets/AssetBundles, which also holds the manifest
/// bundle, named after the folder like Unity's build output.
/// </summary>
public static class PathTools
{
    public const string BULD_PATH = "AssetBundles";

    public static string GetAssetPath(string name)
    {
        return Path.Combine(Application.streamingAssetsPath, BULD_PATH, name);
    }
}
