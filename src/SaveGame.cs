using System;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Settings and progress, kept in one JSON file in Application.persistentDataPath. Read on first
/// use; a missing or unreadable file gives a new save that matches the current display.
/// </summary>
public class SaveGame
{
    public bool IAPFullVersion;

    public int ScreenResolutionX;
    public int ScreenResolutionY;
    public bool Fullscreen;
    /// <summary>
    /// Mixer attenuation in dB; 0 is full volume.
    /// </summary>
    public float Volume;
    public int QualityLevel;

    public string PlayerName;
    public bool FingerShown;
    public bool HideExplain;

    public int BallWin;
    public int FootballWin;

    public int BallDiffiulty;
    public int FootballDiffiulty;
    public int BombDiffiulty;
    public int BallDiffiultyAnimated;
    public int FootballDiffiultyAnimated;
    public int BombDiffiultyAnimated;

    private static SaveGame _instance;

    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "savegame.json"); }
    }

    public static SaveGame Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Load();
            }
            return _instance;
        }
    }

    public static void Save()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(Instance, Options));
    }

    /// <summary>
    /// Forgets the loaded save, so the next Instance reads the file again.
    /// </summary>
    internal static void Reload()
    {
        _instance = null;
    }

    private static SaveGame Load()
    {
        try
        {
            if (File.Exists(FilePath))
            {
                SaveGame save = JsonSerializer.Deserialize<SaveGame>(File.ReadAllText(FilePath), Options);
                if (save != null)
                {
                    return save;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Save game could not be read: " + e.Message);
        }

        // The new save matches the current display, so ApplySavedSettings changes nothing on a
        // first start.
        return new SaveGame
        {
            ScreenResolutionX = Screen.currentResolution.width,
            ScreenResolutionY = Screen.currentResolution.height,
            Fullscreen = Screen.fullScreen,
            QualityLevel = QualitySettings.GetQualityLevel(),
            Volume = 0f,
            PlayerName = "Player"
        };
    }
}
