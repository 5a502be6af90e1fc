/*
 * Drives the lucky wheel through a spin, a stop on one of eight prizes chosen from the stop angle,
 * and the prize being collected or the wheel closed. It also checks the failed panel's add-time
 * button. Private wheel fields are read with Game.Field and written with Scenes.SetSerialized,
 * which lets a stop be forced at a chosen angle. Closing the wheel after a spin or without one
 * stores the day under LottoDate.
 */
using UnityEngine;
using Xunit;

public class WheelTests
{
    private static SpinWheel Wheel()
    {
        return GameObject.Find("LuckyWheel").GetComponent<SpinWheel>();
    }

    private static int[] Stock()
    {
        Config c = Config.SharedConfig;
        return new[] { c.MyCoin, c.MyAddTime, c.MyHint, c.MyRefresh, c.MyBomb };
    }

    private static string Today()
    {
        // Uses the same local-date format that LottoDate is compared against.
        return System.DateTime.Now.ToString("yyyy-MM-dd");
    }

    [Fact]
    public void TheWheelSpinsStopsOnAPrizeAndItsPrizeIsCollected()
    {
        // Prize 2 is the retry slot, so the loop spins again until it lands elsewhere. The prize
        // index is round(totalAngle / 45) mod 8: for example 735 degrees gives 16.33, rounds to
        // 16, and 16 mod 8 is 0.
        string output = Session.Play("wheel", "tap:SpinButton", "wait:20");
        while ((int)Game.Field(Wheel(), "prizeIndex") == 2) output = Session.Then("tap:SpinButton", "wait:20");
        float angle = (float)Game.Field(Wheel(), "totalAngle");
        int prize = (int)Game.Field(Wheel(), "prizeIndex");
        Assert.False((bool)Game.Field(Wheel(), "spining"));
        Assert.Equal(Mathf.RoundToInt(angle / 45) % 8, prize);
        string text = Wheel().TextAfterSpin.text;
        Assert.Contains("analytics: event Spinned " + text.Replace("\r\n", " "), output);
        Assert.Equal(0, Wheel().TextAfterSpin.transform.position.x);

        // A further spin tap after a stop leaves the angle unchanged.
        Session.Then("tap:SpinButton", "wait:2");
        Assert.Equal(angle, (float)Game.Field(Wheel(), "totalAngle"));

        // Prize 7 pays nothing, so its screen is closed with Cancel. Any other prize leaves
        // exactly one stock count above 0.
        if (prize != 7) Session.Then("tap:BtnGetPrize", "wait:2");
        else Session.Then("tap:CancelButton", "wait:2");
        Assert.Null(GameObject.Find("LuckyWheel"));
        Assert.Equal(Today(), PlayerPrefs.GetString("LottoDate"));
        Assert.Equal(MainMenu.Page.Main, MainMenu.Instance.currentPage);
        Assert.Equal(prize == 7 ? 0 : 1, System.Array.FindAll(Stock(), n => n > 0).Length);
    }

    [Fact]
    public void ThePrizeIsTakenFromTheStopAngle()
    {
        // Each row follows Stock's order: coins, add-time, hint, refresh, bomb. Row 2 is null for
        // the retry slot, and row 7 is all zero.
        int[][] rewards =
        {
            new[] { 188, 0, 0, 0, 0 }, new[] { 0, 1, 0, 0, 0 }, null, new[] { 88, 0, 0, 0, 0 },
            new[] { 0, 0, 2, 0, 0 }, new[] { 0, 0, 0, 1, 0 }, new[] { 0, 0, 0, 0, 1 }, new[] { 0, 0, 0, 0, 0 },
        };
        for (int i = 0; i < 8; i++)
        {
            Session.Play("wheel");
            // Adding 15 degrees still rounds to slot i. For example, i = 3 gives 510 / 45 = 11.33,
            // which rounds to 11, and 11 mod 8 is 3.
            Scenes.SetSerialized(Wheel(), "totalAngle", 360 + 45 * i + 15f);
            Scenes.SetSerialized(Wheel(), "spined", true);
            Wheel().StartCoroutine(Wheel().Stop());
            Session.Then("wait:3");
            Assert.Equal(i, (int)Game.Field(Wheel(), "prizeIndex"));
            if (i == 2)
            {
                // The retry slot plays RetryShine and clears the spun flag, so a new spin is
                // allowed.
                Assert.Equal("RetryShine", Wheel().Prize3.GetComponent<Animator>().currentState);
                Assert.False((bool)Game.Field(Wheel(), "spined"));
                Session.Then("tap:SpinButton", "wait:1");
                Assert.True((bool)Game.Field(Wheel(), "spined"));
                continue;
            }
            // Only prize 7 moves the collect button to x 15, and the prize won is scaled to 3.
            Assert.Equal(i == 7 ? 15 : 0, Wheel().BtnGetPrize.transform.position.x);
            Assert.Equal(3, Wheel().transform.Find("Wheel").Find("Prize" + (i + 1)).localScale.x);
            // Calling GetPrize twice still credits the reward once.
            Wheel().GetPrize();
            Wheel().GetPrize();
            Assert.Equal(rewards[i], Stock());
        }
    }

    [Fact]
    public void ClosingWithoutASpinEndsTodaysLotto()
    {
        // Cancelling without a spin still ends today's lotto and gives nothing.
        Session.Play("wheel", "tap:CancelButton");
        Assert.Null(GameObject.Find("LuckyWheel"));
        Assert.Equal(Today(), PlayerPrefs.GetString("LottoDate"));
        Assert.Equal(new[] { 0, 0, 0, 0, 0 }, Stock());
    }

    [Fact]
    public void TheFailedPanelsAddTimeButtonFollowsPurchasesAndTallScreensShrinkIt()
    {
        // Without in-app purchase the button shows Time900. With it the button shows Time01 until
        // Bought is set, after which UpdateAddTimeButton switches it to Time3. A 1080x2340 screen
        // shrinks the Buttons group to 0.9.
        Session.Play("failed");
        FailedPanel panel = GameObject.Find("FailedPanel").GetComponent<FailedPanel>();
        Assert.Same(panel.Time900, panel.AddTimeButton.sprite);
        Assert.Equal(1, panel.transform.Find("Buttons").localScale.x);

        Session.Play("iap:on", "failed");
        panel = GameObject.Find("FailedPanel").GetComponent<FailedPanel>();
        Assert.Same(panel.Time01, panel.AddTimeButton.sprite);
        Config.SharedConfig.Bought = true;
        panel.UpdateAddTimeButton();
        Assert.Same(panel.Time3, panel.AddTimeButton.sprite);

        Session.Play("screen:1080x2340", "failed");
        Assert.Equal(0.9f, GameObject.Find("Buttons").transform.localScale.x);
    }
}
