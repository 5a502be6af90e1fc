/*
 * Runs a scripted play session and describes what is on screen as text. Play resets all shared
 * state, applies a leading screen size, starts the game, then hands each step to Step. Step
 * dispatches on the text before the first colon and, after steps that load scenes or send input,
 * runs frames through Settle until the engine is idle. Start hooks SceneManager.sceneLoaded to
 * Scenes.Build, so every Load ends with that screen's objects built. Report reads live objects,
 * Config.SharedConfig, LevelData and PlayerPrefs to list labels, sprites, stock, boards, panels
 * and leaderboards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using cn.bmob.api;
using GameVanilla.Game.Scenes;
using LeaderBoards;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part for one play session: starts the game as Unity would, runs each step
/// (screens, taps, swipes, keys, game results), runs frames until the screen is still, and tells
/// what a player would see.
/// </summary>
public static class Game
{
    /// <summary>
    /// Help text that Program prints when a step fails IsValid; it lists the same forms the regex
    /// accepts and the switch in Step handles, so a new step needs all three changed together.
    /// </summary>
    public const string StepList = "levels | store | wheel | failed | match3:N | equip:ID,ID... | board:GAME | tap:NAME | swipe:DX | key:escape | wait:S | score:GAME:N | screen:WxH | mode:N | progress:MAX:R1,R2... | iap:on";

    /// <summary>
    /// Anchored to the whole string. match3 takes only 1 to 5 and mode only 1 to 3. progress may
    /// end with an empty record list, as in "progress:12:". tap accepts any text, colons included.
    /// board and score capture the named group game, which IsValid checks further.
    /// </summary>
    private static readonly Regex valid = new Regex(@"^(levels|store|wheel|failed|key:escape|iap:on|match3:[1-5]|equip:\d+(,\d+)*|tap:.+|swipe:-?\d+(\.\d+)?|wait:\d+(\.\d+)?|screen:\d+x\d+|mode:[1-3]|progress:\d+:(\d+(,\d+)*)?|board:(?<game>\w+)|score:(?<game>\w+):\d+)$");

    public static bool IsValid(string step)
    {
        Match m = valid.Match(step);
        // The game group matches only for board and score steps, and then the name must parse as a
        // GameType. Enum.TryParse is case-sensitive here and also accepts numeric text, which \w+
        // lets through.
        return m.Success && (!m.Groups["game"].Success || Enum.TryParse(m.Groups["game"].Value, out GameType _));
    }

    /// <summary>A new session: every object, setting, saved value and cloud table gone.</summary>
    public static void Reset()
    {
        // Each line below clears state that would otherwise carry from one session into the next.
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        BmobUnity.ClearTables();
        // Nulls the private singleton field by reflection, so the next SharedConfig access builds
        // a fresh Config with CurrentMode 1 and all counts zero.
        typeof(Config).GetField("_sharedConfig", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        StorePage.GoCoinPanel = false;
        StorePage.Valid = false;
        GameScene.lastButton = 0;
        UIItemSlot.heldItem = null;
        InvDatabase.list.Clear();
    }

    /// <summary>As the game starts: the persistent Loading object, then MainMenu2 loaded through it.</summary>
    public static void Start()
    {
        // Registered before the first load, so MainMenu2 and every later scene get their objects
        // built as they arrive.
        SceneManager.sceneLoaded += (scene, mode) => Scenes.Build(scene.name);
        // Templates are registered before any scene loads, so screens that fetch them from
        // Resources find them.
        Scenes.Prefabs();
        Scenes.LoadingObject();
        // Lets the new Loading object run a frame before Load goes through Loading.Instance.
        Engine.Frame();
        Load("MainMenu2");
        Settle();
    }

    /// <summary>Reset, a first screen:WxH step, the start, then every step in order.</summary>
    public static void Play(params string[] steps)
    {
        Reset();
        // Only a screen step at index 0 runs before Start, so the first scene is built and its
        // cameras set up under that size. Example: Play("screen:1080x2400", "levels") sets
        // 1080x2400, starts, then loads LevelSelect; 2400/1080 is about 2.22, above 2.1, so
        // Config.IsFullScreen is true.
        int first = steps.Length > 0 && steps[0].StartsWith("screen:") ? 1 : 0;
        if (first == 1) Step(steps[0]);
        Start();
        for (int i = first; i < steps.Length; i++) Step(steps[i]);
    }

    /// <summary>
    /// Hands the async load to the Loading object and advances one frame. Callers still need Settle
    /// for the scene to finish appearing.
    /// </summary>
    public static void Load(string scene)
    {
        Loading.Instance.ShowLoading(SceneManager.LoadSceneAsync(scene));
        Engine.Frame();
    }

    /// <summary>Runs frames until nothing moves or waits (at least one second).</summary>
    public static void Settle()
    {
        // One second of engine time always runs first, so timed animations have started. Then up
        // to 1500 more frames run while Engine.Busy reports work; the cap keeps a screen that
        // never goes still from looping forever.
        Engine.Run(1);
        for (int i = 0; i < 1500 && Engine.Busy(); i++) Engine.Frame();
    }

    public static void Step(string step)
    {
        Console.WriteLine("> " + step);
        // Split on every colon. tap uses Substring(4) instead, so object names that contain colons
        // stay whole.
        string[] part = step.Split(':');
        // The scene is read before the switch, so store, wheel and failed can decide whether to
        // load a host scene first.
        string scene = SceneManager.GetActiveScene().name;
        switch (part[0])
        {
            case "levels": Load("LevelSelect"); break;
            case "store":
                // The store opens directly over MainMenu2, Playground or GameScene; from any other
                // scene, MainMenu2 is loaded first.
                if (scene != "MainMenu2" && scene != "Playground" && scene != "GameScene") Load("MainMenu2");
                Scenes.Store();
                break;
            case "wheel":
                if (scene != "MainMenu2") Load("MainMenu2");
                Scenes.Wheel();
                break;
            case "failed":
                if (scene != "Playground") Load("Playground");
                // The panel is built and its add-time sprite chosen at once, before any frames
                // run.
                Scenes.Failed().UpdateAddTimeButton();
                break;
            case "match3":
                // Set before the load, so the value is already in place when GameScene starts.
                GameScene.lastButton = int.Parse(part[1]);
                Load("GameScene");
                break;
            case "equip":
                Load("Inventory");
                // Set after Load, once Player exists. Example: "equip:1,3" gives itemIDs [1, 3].
                GameObject.Find("Player").GetComponent<EquipItems>().itemIDs = part[1].Split(',').Select(int.Parse).ToArray();
                break;
            case "board":
                Load(part[1]);
                // The scene loaded is the one named by the game type. The same name then opens
                // that game's leaderboard; LeaderBoards() builds the canvas only on its first
                // call.
                Scenes.LeaderBoards().ShowLeaderBoardsPanel((GameType)Enum.Parse(typeof(GameType), part[1]));
                break;
            case "score":
                GameType game = (GameType)Enum.Parse(typeof(GameType), part[1]);
                LeaderBoardsManager manager = Scenes.LeaderBoards();
                // The same score goes to both the local PlayerPrefs record and the online table.
                manager.UpdateLeaderPlayerPrefsInfo(game, int.Parse(part[2]));
                manager.UpdateLeaderOnline(game, int.Parse(part[2]));
                break;
            case "tap": Tap(step.Substring(4)); break;
            case "swipe": Swipe(float.Parse(part[1])); break;
            case "key":
                // The key is held for 0.1 s of engine time, so at least one frame sees it down
                // before it is released.
                Input.SetKey(KeyCode.Escape, true);
                Engine.Run(0.1f);
                Input.SetKey(KeyCode.Escape, false);
                break;
            case "wait": Engine.Run(float.Parse(part[1])); break;
            case "screen":
                string[] size = part[1].Split('x');
                Screen.width = int.Parse(size[0]);
                Screen.height = int.Parse(size[1]);
                // screen, mode, progress and iap only set values and return early: no frames run
                // and there is no Settle.
                return;
            case "mode": Config.SharedConfig.CurrentMode = int.Parse(part[1]); return;
            case "progress":
                int mode = Config.SharedConfig.CurrentMode;
                // The property name is built from the current mode, so progress applies to the
                // mode chosen by an earlier mode step, or mode 1 by default. Example: "mode:2"
                // then "progress:5:3,2" sets MaxLevelMode2 to 5 and RecordMode2 to [3, 2].
                typeof(Config).GetProperty("MaxLevelMode" + mode).SetValue(Config.SharedConfig, int.Parse(part[1]));
                // "progress:5:" leaves part[2] empty, which becomes an empty array; splitting it
                // would hand int.Parse an empty string.
                int[] records = part[2].Length == 0 ? new int[0] : part[2].Split(',').Select(int.Parse).ToArray();
                typeof(Config).GetProperty("RecordMode" + mode).SetValue(Config.SharedConfig, records);
                return;
            case "iap": Config.SharedConfig.SupportIAP = true; return;
        }
        Settle();
    }

    /// <summary>Presses one frame at the object's screen point, releases the next, then sends it OnClick as NGUI does.</summary>
    public static void Tap(string name)
    {
        GameObject target = GameObject.Find(name);
        Camera[] cameras = Camera.allCameras;
        // A missing object or no camera prints a message and presses nothing.
        if (target == null || cameras.Length == 0)
        {
            Console.WriteLine("tap: nothing named " + name + " on the screen");
            return;
        }
        // Only the first camera is used to place the tap.
        Vector3 point = cameras[0].WorldToScreenPoint(target.transform.position);
        // A point outside the screen bounds is reported and not pressed, as a player could not
        // reach it.
        if (point.x < 0 || point.x > Screen.width || point.y < 0 || point.y > Screen.height)
        {
            Console.WriteLine("tap: " + name + " is off the screen, it can't be tapped");
            return;
        }
        // Press and release fall on separate frames. OnClick is sent afterwards, as NGUI does;
        // Wiring components answer it.
        Input.PressMouse(new Vector3(point.x, point.y, 0));
        Engine.Frame();
        Input.ReleaseMouse();
        Engine.Frame();
        if (target != null) Engine.SendMessage(target, "OnClick");
    }

    /// <summary>Drags DX world units across the screen, low down, over ten frames.</summary>
    public static void Swipe(float dx)
    {
        Camera camera = Camera.allCameras[0];
        // The height is 90% of the camera's half-height below its centre, near the bottom edge of
        // the view.
        float y = camera.transform.position.y - 0.9f * camera.orthographicSize;
        // Eleven points from -dx/2 to +dx/2 around world x 0. The first is a press, the rest are
        // moves, with one frame each. Example: dx 6 runs x from -3 to 3 in steps of 0.6.
        for (int i = 0; i <= 10; i++)
        {
            Vector3 point = camera.WorldToScreenPoint(new Vector3(dx * (i / 10f - 0.5f), y, 0));
            if (i == 0) Input.PressMouse(point);
            else Input.MoveMouse(point);
            Engine.Frame();
        }
        Input.ReleaseMouse();
        Engine.Frame();
    }

    /// <summary>What a player would see now.</summary>
    public static string Report()
    {
        StringBuilder s = new StringBuilder();
        s.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        foreach (Camera camera in Camera.allCameras) s.AppendLine("camera " + camera.name + ": size " + camera.orthographicSize);
        // Level buttons are sorted by level. Their labels and sprites are left out of the general
        // lists below and summarised by Levels instead.
        List<LevelElement> levels = Engine.FindAll<LevelElement>().OrderBy(l => l.level).ToList();
        foreach (UILabel label in Engine.FindAll<UILabel>())
        {
            // A label is listed only if enabled and Visible. Line breaks are joined with " / " so
            // each label stays on one report line.
            if (label.enabled && Visible(label.transform) && !levels.Exists(l => l.LevelLabel == label))
                s.AppendLine("label " + label.name + ": " + label.text.Replace("\r\n", " / "));
        }
        if (levels.Count > 0) s.AppendLine(Levels(levels));
        foreach (SpriteRenderer sprite in Engine.FindAll<SpriteRenderer>())
        {
            // Sprites are listed even when disabled, marked "(hidden)". Those with no sprite asset
            // are skipped.
            if (sprite.sprite != null && !levels.Exists(l => l.transform == sprite.transform.parent || l.transform == sprite.transform))
                s.AppendLine("sprite " + sprite.name + ": " + sprite.sprite.name + (sprite.enabled ? string.Empty : " (hidden)"));
        }
        Config c = Config.SharedConfig;
        s.AppendLine("stock: coins " + c.MyCoin + ", hint " + c.MyHint + ", bomb " + c.MyBomb + ", refresh " + c.MyRefresh + ", add-time " + c.MyAddTime
            + "; current level " + c.CurrentLevel + ", mode " + c.CurrentMode + ", max levels " + c.MaxLevelMode1 + "/" + c.MaxLevelMode2 + "/" + c.MaxLevelMode3);
        // The board is printed only in Playground and only once LevelData has a map.
        if (SceneManager.GetActiveScene().name == "Playground" && LevelData.MapType != null) s.Append(Board());
        // The toolbar line also reads Playground.Instance, for the mask and whether the store is
        // showing.
        foreach (ToolBar bar in Engine.FindAll<ToolBar>()) s.AppendLine("toolbar: hint " + bar.HintNumber + ", bomb " + bar.BombNumber + ", refresh " + bar.RefreshNumber
            + "; mask " + (Playground.Instance.Mask.enabled ? "on" : "off") + ", store showing: " + Playground.Instance.IsShowingStorePage);
        foreach (MainMenu menu in Engine.FindAll<MainMenu>()) s.AppendLine("main menu: page " + menu.currentPage + ", lotto done on: " + PlayerPrefs.GetString("LottoDate", "never"));
        GameObject store = GameObject.Find("StoreBack");
        // The two panel positions show which store panel is in view. A SupportNot child under
        // StoreBack is noted.
        if (store != null) s.AppendLine("store: prop panel at " + store.transform.Find("BuyPropPanel").position + ", coin panel at " + store.transform.Find("BuyCoinPanel").position
            + (store.transform.Find("SupportNot") != null ? "; SupportNot shown under StoreBack" : string.Empty));
        foreach (FailedPanel panel in Engine.FindAll<FailedPanel>()) s.AppendLine("failed panel: buttons at scale " + panel.transform.Find("Buttons").localScale.x);
        foreach (SpinWheel wheel in Engine.FindAll<SpinWheel>()) s.AppendLine(Wheel(wheel));
        foreach (UIEquipmentSlot slot in Engine.FindAll<UIEquipmentSlot>())
            s.AppendLine("slot " + slot.slot + ": " + Item(slot.equipment == null ? null : slot.equipment.GetItem(slot.slot)));
        GameObject player = GameObject.Find("Player");
        if (player != null) s.AppendLine("held item: " + Item(UIItemSlot.heldItem) + "; EquipItems on the player: " + (player.GetComponent<EquipItems>() != null ? "yes" : "gone"));
        // UIController and Canvas are the roots Scenes builds for the Jump and Boing scenes.
        foreach (GameObject ui in Engine.AllObjects().FindAll(o => o.name == "UIController" || o.name == "Canvas")) s.AppendLine(ui.name + ": " + (ui.activeSelf ? "shown" : "hidden"));
        // An instance that exists but is inactive means the Close button was used.
        if (LeaderBoardsManager.Instance != null && !LeaderBoardsManager.Instance.gameObject.activeSelf) s.AppendLine("leaderboard: closed");
        foreach (LeaderBoardsManager manager in Engine.FindAll<LeaderBoardsManager>()) s.Append(Leaders(manager));
        return s.ToString();
    }

    /// <summary>On the first camera's screen, and not scaled away.</summary>
    private static bool Visible(Transform t)
    {
        Vector3 p = Camera.allCameras[0].WorldToScreenPoint(t.position);
        // A zero x scale counts as hidden. Screen bounds are inclusive.
        return t.lossyScale.x != 0 && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
    }

    private static string Levels(List<LevelElement> levels)
    {
        List<string> parts = new List<string>();
        for (int i = 0; i < levels.Count; i++)
        {
            LevelElement l = levels[i];
            if (l.LevelLabel.enabled)
            {
                // A star counts as gold only if it is enabled and its sprite is named GoldStar.
                int gold = new[] { l.Star1Sprite, l.Star2Sprite, l.Star3Sprite }.Count(star => star.enabled && star.sprite != null && star.sprite.name == "GoldStar");
                parts.Add(l.LevelLabel.text + " (" + gold + " gold)");
                continue;
            }
            // Runs of consecutive locked levels (label disabled) merge into one entry. Example:
            // levels 1 and 2 open, 3 to 10 locked gives "… , 3-10 locked".
            int j = i;
            while (j + 1 < levels.Count && !levels[j + 1].LevelLabel.enabled && levels[j + 1].level == levels[j].level + 1) j++;
            parts.Add((i == j ? l.level.ToString() : l.level + "-" + levels[j].level) + " locked");
            i = j;
        }
        Camera camera = Camera.allCameras[0];
        // A level counts as on screen if its centre is within the camera's half-width,
        // orthographicSize times the aspect. Example: size 9.6 at 1080x1920 gives 5.4 world units.
        // The list is sorted, so its first and last give the range.
        List<LevelElement> shown = levels.FindAll(l => Math.Abs(l.transform.position.x - camera.transform.position.x) < camera.orthographicSize * Screen.width / Screen.height);
        string onScreen = shown.Count == 0 ? "none" : shown[0].level + "-" + shown[shown.Count - 1].level;
        return "level buttons: " + string.Join(", ", parts) + "\nlevels on screen: " + onScreen;
    }

    private static string Board()
    {
        StringBuilder s = new StringBuilder();
        s.AppendLine("board: level " + LevelData.CurrentLevel + ", mode " + LevelData.GameMode + ", size " + LevelData.XMax + "x" + LevelData.YMax + ", move " + LevelData.MoveType
            + ", star times " + LevelData.Time1 + "/" + LevelData.Time2 + "/" + LevelData.Time3 + ", fruit size " + LevelData.FruitSize + ", offsets " + LevelData.XOffset + "/" + LevelData.YOffset);
        s.AppendLine("board: kinds " + LevelData.RepeatNumber + ", add " + LevelData.AddNumber + ", stake " + LevelData.StakeNumber + ", ice " + LevelData.IceNumber + ", hide " + LevelData.HideNumber
            + ", sequence [" + (LevelData.SequenceLength == 0 ? string.Empty : string.Join(" ", LevelData.Sequence.Take(LevelData.SequenceLength))) + "]");
        // MapType is flat, indexed y*XMax + x. With XMax 6, row 2 covers indices 6 to 11. When
        // MapData exists, each cell prints as type:data.
        for (int y = 0; y < LevelData.YMax; y++)
        {
            IEnumerable<int> row = Enumerable.Range(y * LevelData.XMax, LevelData.XMax);
            s.AppendLine("row " + (y + 1) + ": " + string.Join(" ", row.Select(i => LevelData.MapData == null ? LevelData.MapType[i].ToString() : LevelData.MapType[i] + ":" + LevelData.MapData[i])));
        }
        return s.ToString();
    }

    private static string Wheel(SpinWheel wheel)
    {
        // The wheel's state lives in non-public fields, read through Field by reflection.
        if (!(bool)Field(wheel, "spined") && !(bool)Field(wheel, "spining")) return "wheel: not spun";
        GameObject prize = (GameObject)Field(wheel, "CurrentPrize");
        return "wheel: " + ((bool)Field(wheel, "spining") ? "spinning" : "stopped") + " at " + ((float)Field(wheel, "totalAngle")).ToString("0.#") + " degrees, prize index "
            + Field(wheel, "prizeIndex") + (prize == null ? string.Empty : " (" + prize.name + ")");
    }

    private static string Item(InvGameItem item)
    {
        return item == null ? "none" : item.baseItem.name + " (id " + item.baseItem.id + ", " + item.quality + ", level " + item.itemLevel + ")";
    }

    private static string Leaders(LeaderBoardsManager manager)
    {
        // The Toggle_Online state chooses which panel is read. Rows with an empty Name are
        // skipped.
        bool online = manager.transform.Find("Toggle_Online").GetComponent<Toggle>().isOn;
        Transform panel = manager.transform.Find(online ? "LeaderLayout_OnlinePanel" : "LeaderLayout_LocalPanel");
        StringBuilder s = new StringBuilder("leaderboard " + (online ? "online" : "local") + " (player " + manager.PlayerName + "):\n");
        foreach (Transform item in panel)
        {
            string name = item.Find("Name").GetComponent<Text>().text;
            if (name.Length > 0) s.AppendLine("  " + item.name + ": rank " + item.Find("RankingText").GetComponent<Text>().text + ", " + name + ", " + item.Find("Score").GetComponent<Text>().text);
        }
        return s.ToString();
    }

    public static object Field(object target, string name)
    {
        // Looks up a field by name, public or not, on the object's runtime type.
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }
}
