using UnityEngine;

/// <summary>
/// The player's settings, progress and stock, shared by every screen through SharedConfig.
/// </summary>
public class Config {

    private static Config _sharedConfig;
    public static Config SharedConfig {
        get {
            if (_sharedConfig == null) {
                _sharedConfig = new Config();
            }
            return _sharedConfig;
        }
    }

    public bool SupportIAP { get; set; }
    public bool Bought { get; set; }
    public int CurrentMode { get; set; }
    public int CurrentLevel { get; set; }
    public bool Debug { get; set; }

    public int MaxLevelMode1 { get; set; }
    public int MaxLevelMode2 { get; set; }
    public int MaxLevelMode3 { get; set; }
    public int[] RecordMode1 { get; set; }
    public int[] RecordMode2 { get; set; }
    public int[] RecordMode3 { get; set; }

    public int MyCoin { get; set; }
    public int MyHint { get; set; }
    public int MyBomb { get; set; }
    public int MyRefresh { get; set; }
    public int MyAddTime { get; set; }

    private Config() {
        CurrentMode = 1;
    }

    /// <summary>
    /// A height-to-width ratio under 1.5 is a tablet, as LevelData judges it.
    /// </summary>
    public bool IsIpad {
        get { return (float)Screen.height / (float)Screen.width < 1.5f; }
    }

    /// <summary>
    /// Screens taller than 2.1:1, as FailedPanel and InitCamera judge them.
    /// </summary>
    public bool IsFullScreen {
        get { return (float)Screen.height / (float)Screen.width > 2.1f; }
    }

    public bool IsChinese {
        get { return Application.systemLanguage == SystemLanguage.Chinese; }
    }
}
