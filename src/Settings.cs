/*
 * Keeps the audio, invert-Y and auto-share settings in static properties. The static constructor
 * loads them from PlayerPrefs on first use, and they are written back only when
 * SaveSettingsToPlayerPrefs is called.
 */
using UnityEngine;

public static class Settings
{
    private const string BgmKey = "BGM";
    private const string SfxKey = "SFX";
    private const string InvertKey = "InvertY";
    private const string AutoShareKey = "AutoShare";
    private static float _sfx;
    

    static Settings()
    {
        LoadSettingsFromPlayerPrefs();
    }

    public static float BGM { get; set; }

    public static float SFX
    {
        get { return _sfx; }
        // Setting SFX applies it at once to NGUI sounds and to the global AudioListener volume;
        // BGM is only stored.
        set
        {
            _sfx = value;
            NGUITools.soundVolume = _sfx;
            AudioListener.volume = _sfx;
        }
    }

    public static bool InvertY { get; set; }

    public static bool AutoShare { get; set; }

    public static void LoadSettingsFromPlayerPrefs()
    {
        BGM = PlayerPrefs.GetFloat(BgmKey, 1f);
        SFX = PlayerPrefs.GetFloat(SfxKey, 1f);
        // Booleans are stored as ints, and any nonzero value reads as true. Defaults are full
        // volume and false.
        InvertY = PlayerPrefs.GetInt(InvertKey, 0) != 0;
        AutoShare = PlayerPrefs.GetInt(AutoShareKey, 0) != 0;
    }

    public static void SaveSettingsToPlayerPrefs()
    {
        PlayerPrefs.SetFloat(BgmKey, BGM);
        PlayerPrefs.SetFloat(SfxKey, SFX);
        PlayerPrefs.SetInt(InvertKey, InvertY ? 1 : 0);
        PlayerPrefs.SetInt(AutoShareKey, AutoShare ? 1 : 0);

        PlayerPrefs.Save();
    }
}
