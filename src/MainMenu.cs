using UnityEngine;

/// <summary>
/// The main menu, on the object "bg" of scene MainMenu2.
/// </summary>
public class MainMenu : MonoBehaviour {

    public enum Page { Main }

    private static MainMenu _instance;
    public static MainMenu Instance { get { return _instance; } }

    public Page currentPage = Page.Main;

    void Awake () {
        _instance = this;
    }

    /// <summary>
    /// Stores today's date: the lucky wheel has been used today.
    /// </summary>
    public void SetLottoDone() {
        PlayerPrefs.SetString("LottoDate", System.DateTime.Now.ToString("yyyy-MM-dd"));
    }

    public void BackToHome() {
        currentPage = Page.Main;
    }
}
