using UnityEngine;

/// <summary>
/// The props the player holds in a level, on the object "ToolBar" of scene Playground.
/// </summary>
public class ToolBar : MonoBehaviour {

    public int HintNumber = 0;
    public int BombNumber = 0;
    public int RefreshNumber = 0;
}
