/*
 * Drives the leaderboard panel through Session steps and checks two things: the local boards
 * stored in PlayerPrefs and the text the panel rows show. Each game's local board is one string of
 * "name,score" entries joined by '|', read back with Leader_Local.ParseLeader. The online cases
 * first seed other players' rows through the manager's bmobUnity client and only then reopen the
 * online toggle, so the order of Play, OtherPlayer and Then calls matters. The last case checks
 * the UI that the panel hides and restores, and that a second manager copy keeps the player's
 * name.
 */
using System.Collections.Generic;
using LeaderBoards;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LeaderBoardTests
{
    /// <summary>
    /// Walks the manager's transform to the panel, then to the row, and returns the RankingText,
    /// Name and Score texts in that order, which is the order every assertion compares against.
    /// </summary>
    private static string[] Row(string panel, string item)
    {
        Transform t = LeaderBoardsManager.Instance.transform.Find(panel).Find(item);
        return new[] { t.Find("RankingText").GetComponent<Text>().text, t.Find("Name").GetComponent<Text>().text, t.Find("Score").GetComponent<Text>().text };
    }

    private static string Player()
    {
        return LeaderBoardsManager.Instance.PlayerName;
    }

    /// <summary>
    /// The callback is empty, so nothing waits on or checks the create. The row is only there for
    /// the next online refresh to read.
    /// </summary>
    private static void OtherPlayer(string table, string name, int score)
    {
        LeaderBoardsManager.Instance.bmobUnity.Create(table, new Leader_Online(name, score), (r, e) => { });
    }

    [Fact]
    public void ALocalScoreEntersItsGamesStoredBoard()
    {
        // The zero is not stored here, and the PopStar score goes to its own key, so the Tetris
        // string holds just 120 and 80. Item3 is an empty slot that still shows rank "3" and score
        // "0".
        Session.Play("score:Tetris:120", "score:Tetris:80", "score:Tetris:0", "score:PopStar:50", "board:Tetris");
        Assert.Equal(Player() + ",120|" + Player() + ",80", PlayerPrefs.GetString("Game_TetrisLeaderBoards"));
        Assert.Equal(new[] { "1", Player(), "120" }, Row("LeaderLayout_LocalPanel", "Item1"));
        Assert.Equal(new[] { "2", Player(), "80" }, Row("LeaderLayout_LocalPanel", "Item2"));
        Assert.Equal(new[] { "3", "", "0" }, Row("LeaderLayout_LocalPanel", "Item3"));
        Assert.True(GameObject.Find("Toggle_Local").GetComponent<Toggle>().isOn);
    }

    [Fact]
    public void TheLocalBoardKeepsTheTopNineInOrder()
    {
        // A zero on an empty board is stored, unlike the zero in the first case, which came after
        // 120 and 80.
        Session.Play("score:GravityBall:0");
        Assert.Equal(Player() + ",0", PlayerPrefs.GetString("Game_GravityBallLeaderBoards"));

        // One seeded name contains a comma, and ParseLeader keeps "a,b" as the name, so the score
        // is taken after the last comma.
        PlayerPrefs.SetString("Game_1010LeaderBoards", "a,b,70|c,30");
        Assert.Equal("a,b", Leader_Local.ParseLeader("a,b,70").PlayerName);
        // These seven scores plus the seeded 70 and 30 make nine entries, which must come back
        // sorted 90 down to 10, with "a,b" at 70 landing third, index 2.
        int[] scores = { 50, 90, 10, 60, 20, 80, 40 };
        foreach (int score in scores) Session.Then("score:Game_1010:" + score);
        List<Leader_Local> board = new List<string>(PlayerPrefs.GetString("Game_1010LeaderBoards").Split('|')).ConvertAll(Leader_Local.ParseLeader);
        Assert.Equal(new[] { 90, 80, 70, 60, 50, 40, 30, 20, 10 }, board.ConvertAll(l => l.Score));
        Assert.Equal("a,b", board[2].PlayerName);

        // The board is full with 10 lowest, so 5, 0 and -3 are all dropped and the count stays 9.
        // Appending "|" lets a trailing ",5" entry still match the search.
        Session.Then("score:Game_1010:5", "score:Game_1010:0", "score:Game_1010:-3");
        Assert.Equal(9, PlayerPrefs.GetString("Game_1010LeaderBoards").Split('|').Length);
        Assert.DoesNotContain(",5|", PlayerPrefs.GetString("Game_1010LeaderBoards") + "|");
        // 85 slots in between the player's 90 and 80. It pushes the lowest entry, 10, off the
        // board, so the string now ends with ",20".
        Session.Then("score:Game_1010:85");
        Assert.StartsWith(Player() + ",90|" + Player() + ",85|", PlayerPrefs.GetString("Game_1010LeaderBoards"));
        Assert.EndsWith(",20", PlayerPrefs.GetString("Game_1010LeaderBoards"));
    }

    [Fact]
    public void AnOnlineScoreCreatesThePlayersRowAndOnlyAHigherOneUpdatesIt()
    {
        // Opening online after scores of 120 and 80 shows only the best, 120, as rank 1. NinthItem
        // repeats the player's own row, and Item2 stays empty because only one row exists.
        Session.Play("score:Tetris:120", "score:Tetris:80", "board:Tetris", "tap:Toggle_Online");
        Assert.Equal(new[] { "1", Player(), "120" }, Row("LeaderLayout_OnlinePanel", "Item1"));
        Assert.Equal(new[] { "1", Player(), "120" }, Row("LeaderLayout_OnlinePanel", "NinthItem"));
        Assert.Equal("", Row("LeaderLayout_OnlinePanel", "Item2")[1]);

        // A higher score, 150, updates the same row rather than adding one.
        Session.Then("score:Tetris:150", "tap:Toggle_Online");
        Assert.Equal(new[] { "1", Player(), "150" }, Row("LeaderLayout_OnlinePanel", "Item1"));
        Assert.Equal(1, PlayerPrefs.GetInt("Game_TetrisID"));

        // Each game keeps its own stored object id, so a Jump score leaves Tetris's id alone and
        // gets a different one.
        string objectId = PlayerPrefs.GetString("Game_TetrisObjectID");
        Session.Then("score:Jump:30");
        Assert.Equal(objectId, PlayerPrefs.GetString("Game_TetrisObjectID"));
        Assert.NotEqual(objectId, PlayerPrefs.GetString("Game_JumpObjectID"));
        Assert.Equal(1, PlayerPrefs.GetInt("Game_JumpID"));
        OtherPlayer("Jump", "Ann", 10);
        // With the stored Jump id set to "-1", the next score is sent again after Ann's row
        // exists, and the stored Jump ID goes from 1 to 3.
        PlayerPrefs.SetString("Game_JumpObjectID", "-1");
        Session.Then("score:Jump:20");
        Assert.Equal(3, PlayerPrefs.GetInt("Game_JumpID"));
    }

    [Fact]
    public void TheOnlineBoardShowsTheTopEightAndThePlayersRank()
    {
        Session.Play("board:PopStar", "tap:Toggle_Online");
        // An empty table still fills NinthItem with rank "9" and empty name and score.
        Assert.Equal(new[] { "9", "", "" }, Row("LeaderLayout_OnlinePanel", "NinthItem"));

        // Others score 100 to 900 and the player 500, so the top eight are 900, 800, 700, 600,
        // 500, 500, 400, 300, with P3 last. The player's rank is the number of strictly higher
        // scores plus one: four above gives 5. After 100 more rows at 1000 there are 104 above,
        // giving 105.
        for (int i = 1; i <= 9; i++) OtherPlayer("PopStar", "P" + i, i * 100);
        Session.Then("score:PopStar:500", "tap:Toggle_Online");
        Assert.Equal(new[] { "1", "P9", "900" }, Row("LeaderLayout_OnlinePanel", "Item1"));
        Assert.Equal(new[] { "8", "P3", "300" }, Row("LeaderLayout_OnlinePanel", "Item8"));
        Assert.Equal(new[] { "5", Player(), "500" }, Row("LeaderLayout_OnlinePanel", "NinthItem"));
        for (int i = 1; i <= 100; i++) OtherPlayer("PopStar", "Q" + i, 1000);
        Session.Then("tap:Toggle_Online");
        Assert.Equal(new[] { "105", Player(), "500" }, Row("LeaderLayout_OnlinePanel", "NinthItem"));

        // Boing's table has no rows, so after switching games the online rows from PopStar must be
        // gone.
        Session.Then("tap:Close", "board:Boing", "tap:Toggle_Online");
        Assert.Equal("", Row("LeaderLayout_OnlinePanel", "Item1")[1]);
    }

    [Fact]
    public void ThePanelHidesTheGamesUiUntilClosedAndKeepsThePlayersName()
    {
        // Opening a board creates the player name and stores it under PlayerNameInfo. The name is
        // the device model followed by a number from 1000 to 99999.
        Session.Play("board:Jump");
        string name = Player();
        Assert.Equal(name, PlayerPrefs.GetString("PlayerNameInfo"));
        Assert.StartsWith(SystemInfo.deviceModel, name);
        Assert.InRange(int.Parse(name.Substring(SystemInfo.deviceModel.Length)), 1000, 99999);
        // While the panel is open the game's own UIController is hidden. Close brings it back and
        // removes the panel's toggles.
        Assert.Null(GameObject.Find("UIController"));
        Session.Then("tap:Close");
        Assert.NotNull(GameObject.Find("UIController"));
        Assert.False(GameObject.Find("Toggle_Local"));

        // For Boing the object hidden and restored is "Canvas" instead.
        Session.Then("board:Boing");
        Assert.Null(GameObject.Find("Canvas"));
        Session.Then("tap:Close");
        Assert.NotNull(GameObject.Find("Canvas"));

        LeaderBoardsManager first = LeaderBoardsManager.Instance;
        // A second manager copy leaves Instance on the first one. The copy gets no bmobUnity
        // client, reads the same stored name and is deactivated.
        LeaderBoardsManager second = Object.Instantiate(first.gameObject).GetComponent<LeaderBoardsManager>();
        Assert.Same(first, LeaderBoardsManager.Instance);
        Assert.Null(second.bmobUnity);
        Assert.Equal(name, second.PlayerName);
        Assert.False(second.gameObject.activeSelf);
    }
}
