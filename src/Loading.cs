/*
 * Keeps the first instance as a shared instance that survives scene loads, with its canvas group
 * starting fully transparent. ShowLoading lets the given async scene load activate once it
 * finishes.
 */
using UnityEngine;

public class Loading : MonoBehaviour {

    private static Loading _instance;
    public static Loading Instance { get { return _instance; } }
    private CanvasGroup canvasGroup;
	// Use this for initialization
	void Start () {
        canvasGroup = GetComponent<CanvasGroup>();
        // Later copies neither replace the shared instance nor persist across scene loads.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
            canvasGroup.alpha = 0;
        }
	}
	
	public void ShowLoading(AsyncOperation async)
    {
        async.allowSceneActivation = true;
    }

    public void HideLoading()
    {

    }
}
