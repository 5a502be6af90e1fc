/*
 * Picks the add-time button sprite from the shared config's IAP flags. On very tall screens it
 * also shrinks the button group. UpdateAddTimeButton runs only when something calls it.
 */
using UnityEngine;

public class FailedPanel : MonoBehaviour {

    public SpriteRenderer AddTimeButton;
    public Sprite Time900;
    public Sprite Time01;
    public Sprite Time3;

    #region MonoBehaviour
    // Use this for initialization
    void Start () {
        //自适应全面屏
        if ((float)Screen.height / (float)Screen.width > 2.1f)
        {
            // A height-to-width ratio above 2.1 (for example 2340/1080 ≈ 2.17) scales the
            // "Buttons" child to 90% on X and Y and leaves Z at 1.
            transform.Find("Buttons").localScale = new Vector3(0.9f, 0.9f, 1);
        }
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    #endregion
    public void UpdateAddTimeButton()
    {
        // If IAP is unsupported, that decides the sprite and the bought flag is not checked.
        // Otherwise bought shows Time3 and not bought shows Time01.
        if (!Config.SharedConfig.SupportIAP)
        {
            AddTimeButton.sprite = Time900;
        }
        else if (Config.SharedConfig.Bought)
        {
            AddTimeButton.sprite = Time3;
        }
        else
        {
            AddTimeButton.sprite = Time01;
        }
    }
}
