/*
 * Shows a paged grid of level tiles for the current mode and turns touch or mouse input into page
 * swipes, arrow taps and level picks. InitLevels sets the grid geometry, finds the highest
 * unlocked level and opens on its page. LoadMorePage then creates tiles for the current page only,
 * keeping tiles of pages already seen. FixedUpdate turns raw input into begin, move and end calls
 * that share the drag start and the isTouchDraging flag. A tap on an unlocked tile stores its
 * level in the config and starts a scene change through the async operation that GoBack also uses.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;

public class LevelSelect : MonoBehaviour
{
    public GameObject LevelsBack;
    public GameObject BtnBack;
    public UILabel PageIndicator;

    private AsyncOperation async = null;

    /// <summary>
    /// 100 levels over 5 rows of 4 gives 20 per page and 5 pages; tile placement and
    /// HandleClickLevel both use these counts.
    /// </summary>
    private int nLevel = 100;
    private int nRow = 5;
    private int nCol = 4;

    /// <summary>
    /// Grid origin and steps in world units for a page; InitLevels overrides them for iPad and
    /// full-screen layouts, and HandleClickLevel inverts the same values.
    /// </summary>
    float x0 = -4.125f;
    float dx = 2.75f;
    float y0 = 6.8f;
    float dy = -2.75f;

    private LevelElement[] levels;

    private int nPage;
    private int currentPage;
    /// <summary>
    /// One-based page holding the highest unlocked level, as set by InitLevels.
    /// </summary>
    private int loadedPage = 1;
    /// <summary>
    /// Horizontal distance between pages; LevelsBack rests at -currentPage * pageWidth.
    /// </summary>
    private float pageWidth = 13;

    private int maxLevelForThisMode = 1;
    
    public GameObject PageLeft;
    public GameObject PageRight;
    public GameObject PageLeftBack;
    public GameObject PageRightBack;

    private int lastTouchCount = 0;
    private bool lastMouseOn = false;

    private Vector2 lastPos = Vector2.zero;

    private int BirdBodyClickNumber = 0;

    /// <summary>
    /// Set by TouchBegun and cleared by TouchEnded; move and end calls do nothing without it.
    /// </summary>
    private bool isTouchDraging = false;
    private bool clickCleared = true;

    private float touchScale = 0.025f;
    private float lastXPos = -1;
    private float lastYPos = -1;

    private float touchBeginTime = 0.0f;

    private float maxY = 65.0f;

    // Use this for initialization
	void Start()
    {
        async = null;

        UILabel head = GameObject.Find("Head").GetComponent<UILabel>();

        // Any other mode leaves the label text as it is.
        if (Config.SharedConfig.CurrentMode == 1)
        {
            head.text = "简单模式";
        }
        else if (Config.SharedConfig.CurrentMode == 2)
        {
            head.text = "普通模式";
        }
        else if (Config.SharedConfig.CurrentMode == 3)
        {
            head.text = "困难模式";
        }
		InitLevels ();

        if (Config.SharedConfig.IsFullScreen)
        {
            iTween.MoveTo(BtnBack, iTween.Hash("position", new Vector3(-4.0f, -6.66f, 0), "time", 0.5f, "delay", 0.3f));
        }
        else
        {
            iTween.MoveTo(BtnBack, iTween.Hash("position", new Vector3(-4.44f, -6.66f, 0), "time", 0.5f, "delay", 0.3f));
        }

        if (Config.SharedConfig.Debug)
        {
            GameObject.Find("bird").transform.position = new Vector3(-15, -15, 0);
        }

        if (Config.SharedConfig.IsIpad)
        {
            // iPad screens stretch the whole selector 10% horizontally.
            gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x * 1.1f, gameObject.transform.localScale.y, 1);
        }

        SoundEffect.Instance.Init();
	}

    public void InitLevels() {
        Config.SharedConfig.Debug = false;

        if (Config.SharedConfig.IsIpad)
        {
            x0 = -4.5f;
            dx = 3.0f;
            dy = -2.7f;
            pageWidth = 15;
        }
        else if (Config.SharedConfig.IsFullScreen)
        {
            dx = 2.5f;
            x0 = -3.75f;
            y0 = 6.8f;
            dy = -2.75f;
        }

        currentPage = 0;
        // Integer division: 100 / 20 = 5 pages.
        nPage = nLevel / (nRow * nCol);

        // Modes other than 1-3 keep the field's current value.
        if (Config.SharedConfig.CurrentMode == 1)
        {
            maxLevelForThisMode = Config.SharedConfig.MaxLevelMode1;
        }
        else if (Config.SharedConfig.CurrentMode == 2)
        {
            maxLevelForThisMode = Config.SharedConfig.MaxLevelMode2;
        }
        
        if(Config.SharedConfig.CurrentMode == 3)
        {
            maxLevelForThisMode = Config.SharedConfig.MaxLevelMode3;
        }
		
        // A zero or negative record still unlocks level 1.
        if(maxLevelForThisMode <= 0) {
            maxLevelForThisMode = 1;
        }

        levels = new LevelElement[nLevel];
        // Opens on the page of the highest unlocked level: 45 gives 1 + 44/20 = 3, and anything
        // past level 100 is clamped to the last page.
        loadedPage = 1 + (maxLevelForThisMode - 1) / (nRow * nCol);
        if (loadedPage > nPage)
        {
            loadedPage = nPage;
        }

        // Preselects the highest unlocked level in the shared config.
        Config.SharedConfig.CurrentLevel = maxLevelForThisMode;
        currentPage = loadedPage - 1;

        LoadMorePage();
        LevelsBack.transform.position = new Vector3(-pageWidth * currentPage, 0, 0);
        if(currentPage + 1 <= nPage) {
            PageIndicator.text = string.Empty + (currentPage + 1) + "/" + nPage;
        } else {
            PageIndicator.text = string.Empty + (nPage) + "/" + nPage;
        }

        // The arrow pointing past the first or last page is greyed to half alpha, and its backing
        // is hidden.
        PageLeft.GetComponent<SpriteRenderer>().color = currentPage == 0 ? new Color(0.5f, 0.5f, 0.5f, 0.5f) : new Color(1, 1, 1, 1);
        PageRight.GetComponent<SpriteRenderer>().color = currentPage == nPage - 1 ? new Color(0.5f, 0.5f, 0.5f, 0.5f) : new Color(1, 1, 1, 1);
        PageLeftBack.GetComponent<SpriteRenderer>().enabled = !(currentPage == 0);
        PageRightBack.GetComponent<SpriteRenderer>().enabled = !(currentPage == nPage - 1);

    }

    public void LoadMorePage()
    {
        // Only tiles on currentPage that do not exist yet are made, so each page is built once and
        // kept when the player pages away.
        for (int i = 0; i < nLevel; i++)
        {
            int page = i / (nRow * nCol);
            int row = i % (nRow * nCol) / nCol;
            int col = i % nCol;

            if (levels[i] != null) continue;

            if (page != currentPage) continue;


            GameObject go = Instantiate(Resources.Load("Prefabs/LevelElement")) as GameObject;
            go.name = "level" + (i + 1);
            LevelElement levelElement = go.GetComponent<LevelElement>();

            // Levels above the highest unlocked one are locked and skip the star lookup, so star
            // stays 0.
            bool locked = i + 1 > maxLevelForThisMode;
            levelElement.locked = locked;
            levelElement.level = i + 1;
            if (!locked) {
                if (Config.SharedConfig.CurrentMode == 1 && Config.SharedConfig.RecordMode1 != null)
                {
                    if (Config.SharedConfig.RecordMode1.Length > i)
                    {
                        // Stars are the record divided by 1,000,000 in integer steps, e.g.
                        // 2,345,678 gives 2; a record array shorter than the index leaves 0 stars.
                        levelElement.star = (Config.SharedConfig.RecordMode1[i] / 100 / 100) / 100;
                    }
                }
                else if (Config.SharedConfig.CurrentMode == 2 && Config.SharedConfig.RecordMode2 != null)
                {
                    if (Config.SharedConfig.RecordMode2.Length > i)
                    {
                        levelElement.star = (Config.SharedConfig.RecordMode2[i] / 100 / 100) / 100;
                    }
                }
                else if (Config.SharedConfig.CurrentMode == 3 && Config.SharedConfig.RecordMode3 != null && Config.SharedConfig.RecordMode3.Length > i)
                {
                    levelElement.star = (Config.SharedConfig.RecordMode3[i] / 100 / 100) / 100;
                }              
            }
            
            levelElement.UpdateLevelElement();

            go.transform.parent = LevelsBack.transform;
            go.transform.localScale = new Vector3(0.013f, 0.013f, 0.01f);
            // Local position is 100 times the world-unit grid, e.g. index 30 (page 1, row 2,
            // column 2) with default values gives 100 × (13 + 5.5 - 4.125, 6.8 - 5.5) = (1437.5,
            // 130).
            go.transform.localPosition = 100 * new Vector3(page * pageWidth + col * dx + x0, y0 + dy * row, 0);

            levels[i] = levelElement;
        }

        // Replays the idle animation on the highest unlocked tile after every build; that tile
        // exists because its page is the one built first. Above level 100 nothing is played.
        if (maxLevelForThisMode <= levels.Length)
        {
            levels[maxLevelForThisMode - 1].gameObject.GetComponent<Animator>().Play("ActiveLevelIdle");
        }

    }

    void FixedUpdate()
    {
        Vector2 screenPos = Vector2.zero;

        // Begin fires on the step a touch appears or the left button goes down, judged against
        // last step's state stored near the end of this method.
        if (lastTouchCount == 0 && Input.touchCount > 0) {
            Touch touch = Input.GetTouch(0);
            screenPos = touch.position;

            TouchBegun(screenPos);
            lastPos = screenPos;
        } else if (Input.GetMouseButton(0) && lastMouseOn == false) {
            screenPos = Input.mousePosition;
            TouchBegun(screenPos);

            lastPos = screenPos;
        }

        // Move runs only from the step after begin, because lastTouchCount and lastMouseOn still
        // hold the old values on the begin step.
        if (lastTouchCount != 0 && Input.touchCount > 0) {
            screenPos = Input.GetTouch(0).position;
            TouchMoved(screenPos);
            lastPos = screenPos;
        } else if (Input.GetMouseButton(0) && lastMouseOn == true) {
            screenPos = Input.mousePosition;
            TouchMoved(screenPos);

            lastPos = screenPos;

        }

        // A lifted touch has no position, so end uses lastPos, the last point seen while held.
        if (lastTouchCount != 0 && Input.touchCount == 0) {
            TouchEnded(lastPos);

        } else if (Input.GetMouseButton(0) == false && lastMouseOn == true) {
            TouchEnded(lastPos);

        }


        lastTouchCount = Input.touchCount;
        lastMouseOn = Input.GetMouseButton(0);

        // Runs on every fixed step while the key is held; GoBack creates the scene load only once
        // because it checks async.
        if(Input.GetKey(KeyCode.Escape)) {
            StartCoroutine(GoBack());
        }
    }

    public void TouchBegun(Vector2 screenPos) {

        Vector3 pos = Camera.allCameras[0].ScreenToWorldPoint(screenPos);
        // A zero-direction ray hits only a collider containing the point itself.
        RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);

        // The back button returns before the drag state is set, so no swipe or tap follows this
        // press.
        if(hit && hit.transform.gameObject.name == "btnBack") {
            SoundEffect.Instance.PlaySound(SoundEffect.Click, 0);
            BtnBack.GetComponent<Animator>().Play("BtnClicked");
            StartCoroutine(GoBack());
            return;
        }

        // Arrow taps build the new page, then fall through to start a drag, so TouchEnded updates
        // the indicator and tweens LevelsBack there. At the first or last page, the early return
        // skips the drag entirely.
        if(hit && hit.transform.gameObject == PageRight) {
            if (currentPage == nPage - 1)
            {
                return;
            }
            else if (currentPage < nPage - 1)
            {
                currentPage++;
                LoadMorePage();
            }
        }
        else if(hit && hit.transform.gameObject == PageLeft) {
            if (currentPage == 0)
            {
                return;
            }
            else if (currentPage > 0)
            {
                currentPage--;
                LoadMorePage();
            }
        }
        else if (hit && hit.transform.gameObject.name == "BirdBody")
        {
            BirdBodyClickNumber++;
            // Only the sixth tap acts. It raises every mode's highest level to 99, adds coins,
            // moves the bird away and calls SetDebug on the Android activity.
            if (BirdBodyClickNumber == 6)
            {
                Config.SharedConfig.Debug = true;
                Config.SharedConfig.MaxLevelMode1 = 99;
                Config.SharedConfig.MaxLevelMode2 = 99;
                Config.SharedConfig.MaxLevelMode3 = 99;
                Config.SharedConfig.MyCoin += 38880;
                
                GameObject.Find("bird").transform.position = new Vector3(-15, -15, 0);

                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        jo.Call("SetDebug", new object[1] { 1 });
                    }
                }
            }
        }

        lastXPos = pos.x;
        lastYPos = pos.y;

        isTouchDraging = true;
        touchBeginTime = Time.time;
    }

    public void TouchMoved(Vector2 screenPos) {
        Vector3 pos = Camera.allCameras[0].ScreenToWorldPoint(screenPos);

        if(!isTouchDraging) {
            return;
        }

        // The page follows the finger only when the drag is mostly sideways: a horizontal change
        // of 1 with a vertical change of 1.5 moves it, since 1.5 < 2.
        if(Math.Abs(lastYPos - pos.y) < Math.Abs(lastXPos - pos.x) * 2)
        {
            LevelsBack.transform.position = new Vector3(-currentPage * pageWidth + pos.x - lastXPos, 0, 0);
        }
        
    }

    public void TouchEnded(Vector2 screenPos) {
        Vector3 pos = Camera.allCameras[0].ScreenToWorldPoint(screenPos);

        if(!isTouchDraging) {
            return;
        }

        isTouchDraging = false;
        // A drag longer than a third of a page width (13/3 ≈ 4.3 units by default) turns the page.
        // Rightward goes back and leftward goes forward, clamped at both ends.
        if (pos.x - lastXPos > pageWidth / 3 && currentPage > 0)
        {
            currentPage--;
           
            LoadMorePage();
        }
        else if (pos.x - lastXPos < -pageWidth/3 && currentPage < nPage - 1) {
            currentPage++;
            LoadMorePage();
        }

        PageIndicator.text = string.Empty + (currentPage + 1) + "/" + nPage;

        PageLeft.GetComponent<SpriteRenderer>().color = currentPage == 0 ? new Color(0.5f, 0.5f, 0.5f, 0.5f) : new Color(1, 1, 1, 1);
        PageRight.GetComponent<SpriteRenderer>().color = currentPage == nPage - 1 ? new Color(0.5f, 0.5f, 0.5f, 0.5f) : new Color(1, 1, 1, 1);
        PageLeftBack.GetComponent<SpriteRenderer>().enabled = !(currentPage == 0);
        PageRightBack.GetComponent<SpriteRenderer>().enabled = !(currentPage == nPage - 1);

        iTween.MoveTo(LevelsBack, new Vector3(-currentPage * pageWidth, 0, 0), 0.8f);

        // Short or near-stationary touches count as taps; the distance is in world units, so 0.2
        // allows a drift of 20 pixels on a 1920-pixel-high screen, far less than a page turn.
        if(Time.time - touchBeginTime < 0.1f || (pos.y - lastYPos) * (pos.y - lastYPos)+((pos.x - lastXPos)*(pos.x-lastXPos))< 0.2f * 0.2f) {
            // Under 0.1 s any distance counts as a tap, so a fast swipe that turns the page also
            // checks the grid, using the new currentPage.
            HandleClickLevel(pos);
            
        }
       
    }

    private void HandleClickLevel(Vector2 pos) {
        float x = pos.x;
        float y = pos.y;
        // Rounds to the nearest cell: x 1.4 and y 1.3 on page 1 give column (1.4+4.125)/2.75 ≈ 2
        // and row (1.3-6.8)/-2.75 = 2, so index 2 + 8 + 20 = 30, level 31.
        int col = (int)Mathf.Round((x - x0)/dx);
        int row = (int)Mathf.Round((y - y0) / dy);
        // Points outside the 4 by 5 grid are ignored, and locked tiles ignore taps.
        if (col >= 0 && col < nCol && row >= 0 && row < nRow)
        {
            int index = col + row * nCol + currentPage * nCol * nRow;
            LevelElement levelElement = levels[index];
            if (!levelElement.locked)
            {
                levelElement.gameObject.GetComponent<Animator>().Play("Clicked");
                Config.SharedConfig.CurrentLevel = index + 1;
                
                SoundEffect.Instance.PlaySound(SoundEffect.Click, 0);
                StartCoroutine(GoPlayground());
            }
        }

    }

    public IEnumerator GoBack()
    {

        // Both coroutines share async: whichever scene was requested first is the one activated,
        // and later calls only activate that same load.
        if (async == null)
        {
            async = SceneManager.LoadSceneAsync("MainMenu2");
            // The scene loads in the background but stays inactive until the 0.15 s wait below
            // ends.
            async.allowSceneActivation = false;
        }
        yield return new WaitForSeconds(0.15f);

        Umeng.Analytics.PageEnd("LLK");

        async.allowSceneActivation = true;
    }
    public IEnumerator GoPlayground()
    {
        if (async == null)
        {
            async = SceneManager.LoadSceneAsync("Playground");
            async.allowSceneActivation = false;
        }
        yield return new WaitForSeconds(0.15f);

        async.allowSceneActivation = true;
    }
}
