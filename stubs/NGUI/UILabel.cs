// Stand-in for NGUI's label and NGUITools (a Unity UI plug-in): the text a player reads, and
// NGUITools.RandomRange. Not NGUI; only what the game's scripts call.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text { get; set; } = string.Empty;
}

public static class NGUITools
{
    /// <summary>A random int from min to max, both included.</summary>
    public static int RandomRange(int min, int max)
    {
        return Random.Range(min, max + 1);
    }
}
