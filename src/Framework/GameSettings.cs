using System;
using UnityEngine;
using ElneRo;
using Newtonsoft.Json;

/// <summary>
/// The game's settings, read from the settings file shipped with the game (Resources/GameSettings).
/// The environment variables GAME_SERVER_URL and GAME_PLATFORM_ID, when set, override URL and PlatformID for a run.
/// </summary>
public class GameSettings : MonoBehaviourSingleton<GameSettings>
{
    public class BuildVersionInfo
    {
        public string niceplayAppName;
    }

    private const string SETTINGS_PATH = "GameSettings";
    private const string URL_VARIABLE = "GAME_SERVER_URL";
    private const string PLATFORM_ID_VARIABLE = "GAME_PLATFORM_ID";

    [JsonProperty] public string URL;
    // 沒有平台帳號時(非行動裝置)使用的平台ID
    [JsonProperty] public string PlatformID;
    [JsonProperty] public bool DisableTutorial;
    [JsonProperty] public bool DisableStageChar;
    [JsonProperty] public BuildVersionInfo BuildVersion = new BuildVersionInfo();

    protected override void OnAwake()
    {
        TextAsset asset = Resources.Load<TextAsset>(SETTINGS_PATH);
        if (asset != null)
        {
            JsonConvert.PopulateObject(asset.text, this);
        }
        else
        {
            Debug.LogError("GameSettings not found at : Resources/" + SETTINGS_PATH);
        }

        string url = Environment.GetEnvironmentVariable(URL_VARIABLE);
        if (!string.IsNullOrEmpty(url))
        {
            URL = url;
        }

        string platformID = Environment.GetEnvironmentVariable(PLATFORM_ID_VARIABLE);
        if (!string.IsNullOrEmpty(platformID))
        {
            PlatformID = platformID;
        }
    }
}
