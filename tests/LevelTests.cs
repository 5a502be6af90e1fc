/*
 * Checks the level-select scene: the head text and page indicator, which levels are locked, star
 * sprites taken from the stored records, page turns by arrows and swipes, taps that open a level
 * or leave, and a six-tap unlock. The "progress" and "mode" steps set the player's state, so they
 * come before "levels" in each Play call. Pages hold 20 levels out of five pages. Level 21 only
 * exists once page 2 is shown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Only levels on the page being shown exist, so a level from another page returns no object
    /// here.
    /// </summary>
    private static LevelElement Level(int n)
    {
        return GameObject.Find("level" + n).GetComponent<LevelElement>();
    }

    private static string Label(string name)
    {
        return GameObject.Find(name).GetComponent<UILabel>().text;
    }

    /// <summary>
    /// Returns the three star sprite names in order, "GoldStar" or "GreyStar" in the assertions.
    /// </summary>
    private static string[] Stars(int n)
    {
        LevelElement l = Level(n);
        return new[] { l.Star1Sprite.sprite.name, l.Star2Sprite.sprite.name, l.Star3Sprite.sprite.name };
    }

    [Fact]
    public void LevelSelectShowsTheModesLevels()
    {
        // With no progress, only level 1 is unlocked and shows its number, and levels 2 to 20 hide
        // it. On the first page the left page-back sprite is hidden and the left arrow sits at
        // half alpha.
        Session.Play("levels");
        Assert.Equal("简单模式", Label("Head"));
        Assert.Equal("1/5", Label("PageIndicator"));
        Assert.False(Level(1).locked);
        Assert.True(Level(1).LevelLabel.enabled);
        for (int n = 2; n <= 20; n++) Assert.False(Level(n).LevelLabel.enabled);
        Assert.Null(GameObject.Find("level21"));
        Assert.False(GameObject.Find("PageLeftBack").GetComponent<SpriteRenderer>().enabled);
        Assert.True(GameObject.Find("PageRightBack").GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(0.5f, GameObject.Find("PageLeft").GetComponent<SpriteRenderer>().color.a);
        Assert.Equal("ActiveLevelIdle", Level(1).GetComponent<Animator>().currentState);
    }

    [Fact]
    public void LevelSelectOpensOnThePageOfTheHighestLevelWithStarsFromTheRecords()
    {
        // Level 23 lies on page 2, which holds levels 21 to 40, so the scene opens at "2/5". The
        // current level becomes 23, and 24 stays locked.
        Session.Play("progress:23:3000000,2031500,1000000", "levels");
        Assert.Equal("2/5", Label("PageIndicator"));
        Assert.False(Level(23).locked);
        Assert.True(Level(24).locked);
        Assert.Equal(23, Config.SharedConfig.CurrentLevel);

        // The three records give levels 1 to 3 three, two and one gold stars. Level 4 has no
        // record and shows only grey.
        Session.Then("tap:PageLeft");
        Assert.Equal("1/5", Label("PageIndicator"));
        Assert.Equal(new[] { "GoldStar", "GoldStar", "GoldStar" }, Stars(1));
        Assert.Equal(new[] { "GoldStar", "GoldStar", "GreyStar" }, Stars(2));
        Assert.Equal(new[] { "GoldStar", "GreyStar", "GreyStar" }, Stars(3));
        Assert.Equal(new[] { "GreyStar", "GreyStar", "GreyStar" }, Stars(4));

        // Progress 120 is past the last page, so the indicator stops at "5/5". In mode 2, progress
        // 20 is still the last level of page 1, and the head shows that mode's text.
        Session.Play("progress:120:", "levels");
        Assert.Equal("5/5", Label("PageIndicator"));
        Session.Play("mode:2", "progress:20:", "levels");
        Assert.Equal("普通模式", Label("Head"));
        Assert.Equal("1/5", Label("PageIndicator"));
        Assert.False(Level(20).locked);
    }

    [Fact]
    public void LockedBacksAlternateCatAndBunnyEveryFourLevels()
    {
        Session.Play("levels");
        string[] backs = new string[8];
        // Level 1 is unlocked and has no locked back to check. Levels 2 to 4 expect Cat, Bunny,
        // Cat and levels 5 to 8 expect Cat, Bunny, Cat, Bunny. Even levels are Cat in the first
        // group of four and odd levels are Cat in the next.
        for (int n = 1; n <= 8; n++) backs[n - 1] = n == 1 ? null : Level(n).BackSprite.sprite.name;
        Assert.Equal(new[] { null, "CatLevel", "BunnyLevel", "CatLevel", "CatLevel", "BunnyLevel", "CatLevel", "BunnyLevel" }, backs);
        // A locked level shows its lock and hides its stars.
        Assert.False(Level(1).Lock.enabled);
        Assert.True(Level(2).Lock.enabled);
        Assert.False(Level(2).Star1Sprite.enabled);
    }

    [Fact]
    public void PagesTurnByArrowsAndBySwipeWithinTheBounds()
    {
        // PageLeft on page 1 does nothing. PageRight turns to page 2 and slides LevelsBack to x
        // -13, compared to 3 decimals.
        Session.Play("levels", "tap:PageLeft");
        Assert.Equal("1/5", Label("PageIndicator"));
        Session.Then("tap:PageRight");
        Assert.Equal("2/5", Label("PageIndicator"));
        Assert.Equal(-13, GameObject.Find("LevelsBack").transform.position.x, 3);
        Assert.True(Level(21).locked);

        // A swipe of -6 turns forward. A swipe of -3 is too short, and the back settles at -13
        // again. A swipe of +6 turns back.
        Session.Play("levels", "swipe:-6");
        Assert.Equal("2/5", Label("PageIndicator"));
        Session.Then("swipe:-3");
        Assert.Equal("2/5", Label("PageIndicator"));
        Assert.Equal(-13, GameObject.Find("LevelsBack").transform.position.x, 3);
        Session.Then("swipe:6");
        Assert.Equal("1/5", Label("PageIndicator"));

        // Starting on page 5, neither PageRight nor a forward swipe can go past "5/5".
        Session.Play("progress:100:", "levels", "tap:PageRight", "swipe:-6");
        Assert.Equal("5/5", Label("PageIndicator"));

        Session.Play("progress:21:", "levels");
        // A press on level 21 dragged to level 23 before release opens no level. It counts as a
        // swipe back to page 1 instead.
        Input.PressMouse(Camera.allCameras[0].WorldToScreenPoint(Level(21).transform.position));
        Engine.Run(0.2f);
        Input.MoveMouse(Camera.allCameras[0].WorldToScreenPoint(Level(23).transform.position));
        Engine.Run(0.2f);
        Input.ReleaseMouse();
        Session.Then("wait:1");
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
        Assert.Equal("1/5", Label("PageIndicator"));
    }

    [Fact]
    public void TappingAnUnlockedLevelOpensItsMapAndALockedOneDoesNothing()
    {
        // A locked level neither loads a scene nor plays the click sound.
        string output = Session.Play("levels", "tap:level2");
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain("sound: Click", output);

        // An unlocked level plays the click, loads Playground and sets both the config and map
        // level and the mode.
        output = Session.Then("tap:level1");
        Assert.Contains("sound: Click", output);
        Assert.Equal("Playground", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Config.SharedConfig.CurrentLevel);
        Assert.Equal(1, LevelData.CurrentLevel);
        Assert.Equal(GameMode.Easy, LevelData.GameMode);

        // Mode 3 becomes GameMode.Challenge.
        Session.Play("mode:3", "progress:3:", "levels", "tap:level3");
        Assert.Equal(3, LevelData.CurrentLevel);
        Assert.Equal(GameMode.Challenge, LevelData.GameMode);
    }

    [Fact]
    public void BackButtonAndEscapeReturnToTheMainMenu()
    {
        // The back button loads MainMenu2 and logs the page-end analytics event. Escape leads to
        // the same scene.
        string output = Session.Play("levels", "tap:btnBack");
        Assert.Equal("MainMenu2", SceneManager.GetActiveScene().name);
        Assert.Contains("analytics: page end LLK", output);

        Session.Play("levels", "key:escape");
        Assert.Equal("MainMenu2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SixTapsOnTheBirdUnlockEverythingAndTellTheAndroidSide()
    {
        // Five taps change nothing and make no Android call.
        string output = Session.Play("levels", "tap:BirdBody", "tap:BirdBody", "tap:BirdBody", "tap:BirdBody", "tap:BirdBody");
        Assert.Equal(0, Config.SharedConfig.MyCoin);
        Assert.DoesNotContain("SetDebug", output);

        // The sixth tap sets 38880 coins, max level 99 in all three modes and the debug flag. It
        // calls SetDebug(1) on the Android activity and moves the bird to (-15, -15, 0).
        output = Session.Then("tap:BirdBody");
        Assert.Equal(38880, Config.SharedConfig.MyCoin);
        Assert.Equal(99, Config.SharedConfig.MaxLevelMode1);
        Assert.Equal(99, Config.SharedConfig.MaxLevelMode2);
        Assert.Equal(99, Config.SharedConfig.MaxLevelMode3);
        Assert.True(Config.SharedConfig.Debug);
        Assert.Contains("currentActivity.SetDebug(1)", output);
        Assert.Equal(new Vector3(-15, -15, 0), GameObject.Find("bird").transform.position);
    }
}
