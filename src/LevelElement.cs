/*
 * Shows one level tile on the select screen: UpdateLevelElement reads locked, star and level,
 * which the caller sets first, and swaps sprites and visibility to match.
 */
using UnityEngine;

public class LevelElement : MonoBehaviour {

    public SpriteRenderer BackSprite;
    public UILabel LevelLabel;
    public SpriteRenderer Star1Sprite;
    public SpriteRenderer Star2Sprite;
    public SpriteRenderer Star3Sprite;
    public SpriteRenderer LockFixed;
    public SpriteRenderer Lock;

    public bool locked = false;
    public int star = 0;
    public int level = 0;

	void Start() {
    }
	
	void Update() {
	}

    public void UpdateLevelElement() {
        if (!locked) {
            // Star k turns gold when star is at least k, so star 0 gives three grey stars.
            Star1Sprite.sprite = Resources.Load<Sprite>((star > 0) ? "LevelSelect/GoldStar" : "LevelSelect/GreyStar");
            Star2Sprite.sprite = Resources.Load<Sprite>((star > 1) ? "LevelSelect/GoldStar" : "LevelSelect/GreyStar");
            Star3Sprite.sprite = Resources.Load<Sprite>((star > 2) ? "LevelSelect/GoldStar" : "LevelSelect/GreyStar");

            Lock.enabled = false;
            LockFixed.enabled = false;
        } else {
            // Locked backgrounds alternate in a checkerboard over rows of four: level 1 compares 1
            // with 0 (bunny), level 2 compares 0 with 0 (cat), and level 5 compares 1 with 1
            // (cat).
            BackSprite.sprite = Resources.Load<Sprite>((level % 2 == ((level - 1) / 4 % 2)) ? "LevelSelect/CatLevel" : "LevelSelect/BunnyLevel");
            BackSprite.transform.localScale = new Vector3(88, 88, 88);
        }

        LevelLabel.text = level.ToString();
        LevelLabel.enabled = !locked;
        Star1Sprite.enabled = !locked;
        Star2Sprite.enabled = !locked;
        Star3Sprite.enabled = !locked;


    }
}
