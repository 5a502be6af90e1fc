/*
 * Loads level maps directly through LevelData.LoadDataFromLocal after a session sets the screen
 * size and mode. It then checks the grid size, times, tile types, the optional tags, and the fruit
 * size and offsets worked out from the board and screen.
 */
using UnityEngine;
using Xunit;

public class MapTests
{
    /// <summary>
    /// Sets MoveType to None before each load so every check starts from the same value, and
    /// defaults to a 1080x1920 screen.
    /// </summary>
    private static void Load(int mode, int level, string screen = "screen:1080x1920")
    {
        Session.Play(screen, "mode:" + mode);
        LevelData.MoveType = MoveType.None;
        LevelData.LoadDataFromLocal(level);
    }

    [Fact]
    public void ALevelsMapIsReadFromItsModesFile()
    {
        // The easy level 1 map is 4 by 4 with fruit size 190, so MapType has 16 entries. The
        // offsets are -(4 / 2) * 190 + 190 / 2 = -380 + 95 = -285 on both axes.
        Load(1, 1);
        Assert.Equal(1, LevelData.CurrentLevel);
        Assert.Equal(GameMode.Easy, LevelData.GameMode);
        Assert.Equal(4, LevelData.XMax);
        Assert.Equal(4, LevelData.YMax);
        Assert.Equal(190, LevelData.FruitSize);
        Assert.Equal(5, LevelData.RepeatNumber);
        Assert.Equal(new float[] { 165, 110, 55 }, new[] { LevelData.Time1, LevelData.Time2, LevelData.Time3 });
        Assert.Equal(new[] { 2, 2, 1, 1, 0, 0, 0, 10, 2, 1, 1, 0, 0, 10, 2, 2 }, LevelData.MapType);
        Assert.Null(LevelData.MapData);
        Assert.Equal(0, LevelData.SequenceLength);
        Assert.Equal(-285, LevelData.XOffset);
        Assert.Equal(-285, LevelData.YOffset);
    }

    [Fact]
    public void EachTagOfAMapIsRead()
    {
        // Level 2 carries a sequence-add move with 3 adds and the sequence 5, 4, 3, 2, 1. Level 3
        // has 4 stakes and no ice.
        Load(1, 2);
        Assert.Equal(MoveType.SequenceAdd, LevelData.MoveType);
        Assert.Equal(3, LevelData.AddNumber);
        Assert.Equal(new[] { 5, 4, 3, 2, 1 }, LevelData.Sequence[..LevelData.SequenceLength]);

        Load(1, 3);
        Assert.Equal(4, LevelData.StakeNumber);
        Assert.Equal(0, LevelData.IceNumber);

        // Level 9 has ice, hidden tiles and MapData, and its add count is back to 0 after level 2.
        Load(1, 9);
        Assert.Equal(4, LevelData.IceNumber);
        Assert.Equal(2, LevelData.HideNumber);
        Assert.Equal(0, LevelData.AddNumber);
        Assert.Equal(new[] { 4, 0, 2, 2, 2, 1 }, LevelData.MapType[..6]);
        Assert.Equal(new[] { 0, 0, 0, 0, 1, 0 }, LevelData.MapData[..6]);

        Load(2, 1);
        Assert.Equal(GameMode.Classic, LevelData.GameMode);
        Assert.Null(LevelData.MapData);
    }

    [Fact]
    public void BoardWidthAndScreenShapeOverrideTheFruitSizeAndOffsets()
    {
        // Some board widths set their own size: 180 for easy level 9 and 168 for classic level 3.
        // Easy level 8 keeps 190.
        Load(1, 9);
        Assert.Equal(180, LevelData.FruitSize);
        Load(2, 3);
        Assert.Equal(168, LevelData.FruitSize);
        // A 1080x2340 screen scales the size by 0.88, and XOffset keeps the same centring formula
        // with the scaled size.
        Load(2, 3, "screen:1080x2340");
        Assert.Equal(168 * 0.88f, LevelData.FruitSize);
        Assert.Equal(LevelData.XMax / 2f * -LevelData.FruitSize + LevelData.FruitSize / 2, LevelData.XOffset);
        Load(1, 8);
        Assert.Equal(190, LevelData.FruitSize);

        // On 1536x2048 the 9-row classic level 3 gets YOffset 9 / 2 * -168 + 84 - 50 = -722, which
        // is the centred value moved down 50.
        Load(2, 3, "screen:1536x2048");
        Assert.Equal(3, LevelData.CurrentLevel);
        Assert.Equal(9 / 2f * -168 + 168 / 2f - 50, LevelData.YOffset);
    }

    [Fact]
    public void AMissingMapFileFallsBackToEasyLevelOne()
    {
        // Classic level 11 has no map file, so loading falls back to easy level 1 and its 4
        // columns.
        Load(2, 11);
        Assert.Equal(1, LevelData.CurrentLevel);
        Assert.Equal(GameMode.Easy, LevelData.GameMode);
        Assert.Equal(4, LevelData.XMax);
    }
}
