/*
 * Loads one level's board and rules from a text resource into static fields that other code reads
 * after the call. LoadDataFromLocal picks the resource by game mode and by block of ten levels and
 * records whether the screen is wide. It then hands the text to ProcessGameDataFromString. That
 * parser scans to the level's header and reads keyword lines and board rows until the next header.
 * It then reverses the sequence and derives the drawing offsets. Fields the level does not set,
 * such as the star times, GameMode, MoveType, XMax and YMax, keep the values of the last level
 * loaded.
 */
using UnityEngine;

public class LevelData {
    public static int XMax;
    public static int YMax;
    public static int[] MapType;
    public static int[] MapData;
    public static int[] Sequence;
    public static int SequenceLength;
    public static MoveType MoveType;
    public static float XOffset;
    public static float YOffset;
    public static float FruitSize;
    public static int RepeatNumber;
    public static int AddNumber;
    public static int StakeNumber;
    public static int IceNumber;
    public static int HideNumber;
    public static float Time1;
    public static float Time2;
    public static float Time3;
    public static int CurrentLevel;
    public static GameMode GameMode;

    /// <summary>
    /// Set from the screen aspect on each load, separately from the config's iPad flag; only the
    /// vertical offset reads it.
    /// </summary>
    private static bool IsPad;
    private static float UnshrunkFruitSize;

    public static void LoadDataFromLocal(int currentLevel) {
        // Each resource holds ten levels: levels 1-10 give section 1, 11-20 give section 2, and
        // level 23 gives (23+9)/10 = 3.
        int mapSection = (currentLevel+9) / 10;
        CurrentLevel = currentLevel;
        float h = Screen.height;
        float w = Screen.width;
        float ratio = h/w;
        IsPad = false;
        // Height over width below 1.5 counts as pad-shaped, e.g. 1536 wide by 2048 high gives
        // 1.33, while 1080 by 1920 gives 1.78 and does not.
        if(ratio < 1.5f) {
            IsPad = true;
        }
        // A mode other than 1-4 leaves the name empty, so the path is just the folder plus the
        // section number.
        string modeString = string.Empty;
        if(Config.SharedConfig.CurrentMode == 1) {
            modeString = "Easy";
        } else if (Config.SharedConfig.CurrentMode == 2) {
            modeString = "Classic";
        } else if (Config.SharedConfig.CurrentMode == 3) {
            modeString = "Challenge";
        } else if (Config.SharedConfig.CurrentMode == 4) {
            modeString = "Endless";
        }

        // The folder follows the config's iPad flag, not IsPad, e.g. Classic level 15 on a phone
        // loads "Maps/Classic2".
        TextAsset mapText = Resources.Load((Config.SharedConfig.IsIpad ? "MapsHd/" : "Maps/")+ modeString + mapSection) as TextAsset;
        // If that resource is missing, the first Easy section is loaded and level 1 is parsed
        // instead.
        if (mapText == null) {
            mapText = Resources.Load("Maps/Easy1") as TextAsset;
            CurrentLevel = 1;
        }
        ProcessGameDataFromString(mapText.text);
    }

    private static void ProcessGameDataFromString(string mapText)
    {
        // Blank lines are dropped; a CR before each LF stays in the record and is removed later by
        // the Trim calls.
        string[] records = mapText.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);

        int nRow = 0;
        bool haveMapData = false;

        bool findTargetLevel = false;

        // When the level omits their lines, RepeatNumber defaults to 4 and the other counts to 0.
        RepeatNumber = 4;
        StakeNumber = 0;
        IceNumber = 0;
        HideNumber = 0;

        // Running write index into Sequence, shared by every SQ line of the level, so several SQ
        // lines append in order.
        int currentSequence = 0;
        AddNumber = 0;
        // A level with no FS line and no 6-wide board keeps the previous level's size, before
        // its full-screen shrink.
        FruitSize = UnshrunkFruitSize;


        foreach (string rawRecord in records)
        {
            if (!findTargetLevel)
            {
                // The match is a prefix test, so "Level 10" also begins with "Level 1"; the first
                // header that matches in file order is the one parsed.
                if (rawRecord.StartsWith("Level " + CurrentLevel))
                {
                    findTargetLevel = true;
                }
            }
            else
            {
                // 其他Level不管
                if (findTargetLevel && rawRecord.StartsWith("Level "))
                {
                    // The next header ends this level; the rest of the file is not read.
                    break;
                }

                if (rawRecord.StartsWith("Mode"))
                {
                    string subString = rawRecord.Replace("Mode", string.Empty).Trim();
                    GameMode = (GameMode)int.Parse(subString);
                    continue;
                }

                if (rawRecord.StartsWith("FS"))
                {
                    string subString = rawRecord.Replace("FS", string.Empty).Trim();
                    FruitSize = int.Parse(subString);
                    continue;
                }

                if (rawRecord.StartsWith("FN"))
                {
                    string subString = rawRecord.Replace("FN", string.Empty).Trim();
                    RepeatNumber = int.Parse(subString);
                    continue;
                }

                if (rawRecord.StartsWith("MOVE"))
                {
                    string subString = rawRecord.Replace("MOVE", string.Empty).Trim();
                    // Matched case-insensitively against MoveType names. This line must come
                    // before SIZE, which allocates Sequence only when MoveType is already
                    // SequenceAdd.
                    MoveType = (MoveType)System.Enum.Parse(typeof(MoveType), subString, true);
                    continue;
                }

                if (rawRecord.StartsWith("ADD"))
                {
                    string subString = rawRecord.Replace("ADD", string.Empty).Trim();
                    AddNumber = int.Parse(subString);
                    continue;
                }

                if (rawRecord.StartsWith("STAR1"))
                {
                    string subString = rawRecord.Replace("STAR1", string.Empty).Trim();
                    // Only whole numbers parse; int.Parse rejects "12.5" even though the field is
                    // a float.
                    Time1 = int.Parse(subString);
                    continue;
                }

                if (rawRecord.StartsWith("STAR2"))
                {
                    string subString = rawRecord.Replace("STAR2", string.Empty).Trim();
                    Time2 = int.Parse(subString);
                    continue;
                }

                if (rawRecord.StartsWith("STAR3"))
                {
                    string subString = rawRecord.Replace("STAR3", string.Empty).Trim();
                    Time3 = int.Parse(subString);
                    continue;
                }

                if (rawRecord.StartsWith("STAKE"))
                {
                    string subString = rawRecord.Replace("STAKE", string.Empty).Trim();
                    StakeNumber = int.Parse(subString);
                    continue;
                }

                if (rawRecord.StartsWith("SIZE"))
                {
                    string subString = rawRecord.Replace("SIZE", string.Empty).Trim();
                    // The separator is a capital X, e.g. "SIZE 6X9" gives XMax 6, YMax 9 and 54
                    // cells.
                    string[] subRecords = subString.Split(new char[] { 'X' });
                    XMax = int.Parse(subRecords[0]);
                    YMax = int.Parse(subRecords[1]);
                    MapType = new int[XMax * YMax];
                    MapData = new int[XMax * YMax];
                    // Cells default to type 1 with data 0 until a row sets them; SIZE must precede
                    // the rows, which index these arrays through XMax.
                    for (int i = 0; i < MapType.Length; i++)
                    {
                        MapType[i] = 1;
                        MapData[i] = 0;
                    }

                    if (MoveType == MoveType.SequenceAdd)
                    {
                        Sequence = new int[XMax * YMax];
                    }

                    // These sizes replace an FS value read earlier in the level, though an FS line
                    // after SIZE wins. A 6X9 board ends with 168, other 6-wide boards with 180.
                    if (XMax == 6)
                    {
                        FruitSize = 180.0f;
                    }

                    if (XMax == 6 && YMax == 9)
                    {
                        FruitSize = 168.0f;
                    }
                    continue;
                }

                if (rawRecord.StartsWith("SQ"))
                {
                    // Commas are removed and values split on spaces, e.g. "SQ 3, 1, 2" appends 3,
                    // 1, 2. More values in total than XMax * YMax, or an unallocated Sequence,
                    // makes the write throw.
                    string subString = rawRecord.Replace("SQ ", string.Empty).Trim();
                    subString = subString.Replace(",", string.Empty);
                    string[] subRecords = subString.Trim(new char[] { '\r' }).Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries);

                    for (int i = 0; i < subRecords.Length; i++)
                    {
                        Sequence[currentSequence++] = int.Parse(subRecords[i]);
                    }
                    continue;
                }

                if (rawRecord.StartsWith("HIDE"))
                {
                    string subString = rawRecord.Replace("HIDE", string.Empty).Trim();
                    HideNumber = int.Parse(subString);
                    continue;
                }

                if (rawRecord.StartsWith("ICE"))
                {
                    string subString = rawRecord.Replace("ICE", string.Empty).Trim();
                    IceNumber = int.Parse(subString);
                    continue;
                }

                // Any other line is a board row, filled left to right into row nRow, after
                // stripping a trailing CR and the commas at both ends.
                string rowString = rawRecord.Trim(new char[] { '\r' }).Trim(new char[] { ',' });
                string[] eles = rowString.Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < eles.Length; j++)
                {
                    // A "type:data" token sets both arrays, e.g. "4:2" gives type 4 and data 2,
                    // and marks the level as carrying cell data.
                    if (eles[j].Trim().Contains(":"))
                    {
                        string[] subEles = eles[j].Split(new char[] { ':' });
                        MapType[nRow * XMax + j] = int.Parse(subEles[0]);
                        MapData[nRow * XMax + j] = int.Parse(subEles[1]);
                        haveMapData = true;
                    }
                    else
                    {
                        // Trailing dots and underscores are dropped and only the first character
                        // counts. Digits give 0-9 and capital letters continue from 10, e.g. "B"
                        // gives 66-48 = 18, which is at least 10, so 66-65+10 = 11.
                        string realEle = eles[j].TrimEnd(new char[] { '.', '_' });
                        int value = realEle[0] - 48;
                        if (value >= 10)
                        {
                            value = realEle[0] - 65 + 10;
                        }
                        MapType[nRow * XMax + j] = value;
                    }
                }
                nRow++;
            }
        }

        if (!haveMapData)
        {
            // Without any "type:data" token MapData becomes null, so readers must test it before
            // use.
            MapData = null;
        }

        // The loop below reverses only this counted prefix in place, e.g. 3 1 2 becomes 2 1 3.
        // With no SQ lines it runs zero times, so a null Sequence is never read.
        SequenceLength = currentSequence;

        // 这里需要将sequence map倒过来
        for (int i = 0; i < SequenceLength / 2; i++)
        {
            int tmp = Sequence[i];
            Sequence[i] = Sequence[SequenceLength - i - 1];
            Sequence[SequenceLength - i - 1] = tmp;
        }

        UnshrunkFruitSize = FruitSize;
        // The shrink comes after the save, e.g. 180 becomes 158.4 for drawing while 180 is kept.
        if (Config.SharedConfig.IsFullScreen)
        {
            FruitSize *= 0.88f;
        }

        // Centre of the first column, chosen so the board is centred on zero: 6 columns at 180
        // give -540 + 90 = -450, mirrored by -450 + 5 × 180 = +450 for the last column.
        XOffset = XMax / 2f * -FruitSize + FruitSize / 2.0f;
        
        if(IsPad)
        {
            // Pad-shaped screens place the board a further 50 units lower.
            YOffset = YMax / 2f * -FruitSize + FruitSize / 2.0f -50;
        }
        else
        {
            YOffset = YMax / 2f * -FruitSize + FruitSize / 2.0f;
        }
    }
}
