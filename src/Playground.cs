using UnityEngine;

/// <summary>
/// The level being played, in scene Playground.
/// </summary>
public class Playground : MonoBehaviour {

    private static Playground _instance;
    public static Playground Instance { get { return _instance; } }

    public bool IsShowingStorePage = false;
    public SpriteRenderer Mask;

    void Awake () {
        _instance = this;
    }

    void Start () {
        LevelData.LoadDataFromLocal(Config.SharedConfig.CurrentLevel);
    }
}
