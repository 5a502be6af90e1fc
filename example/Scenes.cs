/*
 * Builds each screen's objects in code as its scene loads: the names, the world-unit layout and
 * the fields the game's components read. Root objects start inactive and collect in a shared list.
 * Show activates them together, so components wake with the whole screen present. Build runs from
 * the sceneLoaded hook. Store, Wheel, Failed and LeaderBoards are called directly to open overlays
 * on the current scene. Buttons get a SpriteRenderer and a square BoxCollider2D, and clicks reach
 * Wiring actions through OnClick messages.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using cn.bmob.api;
using GameVanilla.Game.Scenes;
using LeaderBoards;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each screen's objects in code, as Unity's scene and prefab files would (those files are
/// not written): the names, the layout in world units, and the wiring of every field.
/// </summary>
public static class Scenes
{
    /// <summary>The scene camera's own size, and the size InitCamera gives screens taller than 2.1:1.</summary>
    public const float CameraSize = 9.6f;
    /// <summary>
    /// Written into every InitCamera's serialized size field by Camera.
    /// </summary>
    public const float TallCameraSize = 11.7f;

    /// <summary>
    /// Roots made by Root wait here, inactive, until Show activates and clears them. This is shared
    /// across all builders.
    /// </summary>
    private static readonly List<GameObject> building = new List<GameObject>();

    /// <summary>Builds the scene that SceneManager just loaded.</summary>
    public static void Build(string scene)
    {
        // A scene with no builder of its own gets only a camera.
        if (scene == "MainMenu2") MainMenu2();
        else if (scene == "Playground") Playground();
        else if (scene == "LevelSelect") LevelSelect();
        else if (scene == "GameScene") Match3();
        else if (scene == "Inventory") Inventory();
        else Camera("Main Camera");
        // The Jump and Boing scenes also get the root that Report lists as shown or hidden.
        if (scene == "Jump") Root("UIController");
        if (scene == "Boing") Root("Canvas");
        Show();
    }

    public static void Prefabs()
    {
        // Level button template: a back sprite, a label, three stars at x -30, 0 and 30 and y -40,
        // and two lock sprites.
        GameObject level = Root("LevelElement");
        LevelElement element = level.AddComponent<LevelElement>();
        level.AddComponent<Animator>();
        element.BackSprite = Make("Back", level, 0, 0).AddComponent<SpriteRenderer>();
        element.LevelLabel = Make("Label", level, 0, 0).AddComponent<UILabel>();
        element.Star1Sprite = Make("Star1", level, -30, -40).AddComponent<SpriteRenderer>();
        element.Star2Sprite = Make("Star2", level, 0, -40).AddComponent<SpriteRenderer>();
        element.Star3Sprite = Make("Star3", level, 30, -40).AddComponent<SpriteRenderer>();
        element.LockFixed = Make("LockFixed", level, 0, 0).AddComponent<SpriteRenderer>();
        element.Lock = Make("Lock", level, 0, 0).AddComponent<SpriteRenderer>();
        Resources.Register("Prefabs/LevelElement", level);

        GameObject functionNot = Button("FunctionNot", null, 0, 0, 6);
        Resources.Register("Prefabs/FunctionNot", functionNot);
        // Cleared without Show, so the template roots stay inactive and never wake themselves.
        building.Clear();
    }

    public static void LoadingObject()
    {
        GameObject loading = Root("Loading");
        loading.AddComponent<CanvasGroup>();
        loading.AddComponent<Loading>();
        Show();
    }

    private static void MainMenu2()
    {
        Camera("Main Camera");
        Root("bg").AddComponent<MainMenu>();
    }

    private static void Playground()
    {
        Camera("Main Camera");
        GameObject playground = Root("Playground");
        Playground component = playground.AddComponent<Playground>();
        component.Mask = Make("Mask", playground, 0, 0).AddComponent<SpriteRenderer>();
        // The mask starts off; Store turns it on when the store opens over the level.
        component.Mask.enabled = false;
        Root("ToolBar", 0, -8).AddComponent<ToolBar>();
        // The label text is taken from MyAddTime when the scene is built.
        Label("AddTimeLabel", null, 3, -8, Config.SharedConfig.MyAddTime.ToString());
    }

    private static void LevelSelect()
    {
        Camera("Main Camera");
        LevelSelect select = Root("LevelSelect").AddComponent<LevelSelect>();
        Label("Head", null, 0, 8.6f, string.Empty);
        select.LevelsBack = Root("LevelsBack");
        select.LevelsBack.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        select.BtnBack = Button("btnBack", null, -8, -6.66f, 1.2f);
        select.BtnBack.AddComponent<Animator>();
        select.PageIndicator = Label("PageIndicator", null, 0, -6.66f, string.Empty);
        select.PageLeftBack = Root("PageLeftBack", -1.8f, -6.66f);
        select.PageLeftBack.AddComponent<SpriteRenderer>();
        select.PageLeft = Button("PageLeft", null, -1.8f, -6.66f, 1);
        select.PageRightBack = Root("PageRightBack", 1.8f, -6.66f);
        select.PageRightBack.AddComponent<SpriteRenderer>();
        select.PageRight = Button("PageRight", null, 1.8f, -6.66f, 1);
        Button("BirdBody", Root("bird", 4.2f, 8.4f), 0, 0, 1.2f);
    }

    /// <summary>The store over the current scene, as the level, the main menu or a booster opens it.</summary>
    public static void Store()
    {
        StorePage page = Root("StoreUIRoot").AddComponent<StorePage>();
        // One camera serves as both the page's main camera and its UI camera.
        page.MainCamera = page.UICamera = Camera("StorePageCamera");
        GameObject back = Root("StoreBack");
        back.AddComponent<SpriteRenderer>();
        page.BuyPropPanel = Make("BuyPropPanel", back, 0, 0);
        Button("btnBuyHint", page.BuyPropPanel, -2.5f, 2.5f, 2);
        Button("btnBuyBomb", page.BuyPropPanel, 2.5f, 2.5f, 2);
        Button("btnBuyRefresh", page.BuyPropPanel, -2.5f, -1, 2);
        Button("btnBuyTime", page.BuyPropPanel, 2.5f, -1, 2);
        Button("storeBar", page.BuyPropPanel, 0, -4.5f, 2);
        Button("BuyCoinText", page.BuyPropPanel, 0, 5.5f, 2).transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        page.HintLabel = Label("HintLabel", page.BuyPropPanel, -2.5f, 1, string.Empty);
        page.BombLabel = Label("BombLabel", page.BuyPropPanel, 2.5f, 1, string.Empty);
        page.RefreshLabel = Label("RefreshLabel", page.BuyPropPanel, -2.5f, -2.5f, string.Empty);
        page.TimeLabel = Label("TimeLabel", page.BuyPropPanel, 2.5f, -2.5f, string.Empty);
        // The coin panel sits 12 units right of the prop panel. At size 9.6 on 1080x1920 the
        // view's half-width is 5.4, so it starts outside the view; Report prints both positions.
        page.BuyCoinPanel = Make("BuyCoinPanel", back, 12, 0);
        Button("buy3", page.BuyCoinPanel, -2.5f, 2.5f, 2);
        Button("buy6", page.BuyCoinPanel, 2.5f, 2.5f, 2);
        Button("buy15", page.BuyCoinPanel, -2.5f, -1, 2);
        Button("buy20", page.BuyCoinPanel, 2.5f, -1, 2);
        Button("btnCloseBuyCoin", page.BuyCoinPanel, 4, 6.5f, 1).transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        page.CoinLabel1 = Label("CoinLabel1", page.BuyCoinPanel, 0, 5, string.Empty);
        page.CoinLabel = Label("CoinLabel", page.gameObject, 0, 8, string.Empty);
        Button("btnHomeStore", page.gameObject, -4, -8, 1.2f);
        page.Mask = Make("Mask", page.gameObject, 0, 0).AddComponent<SpriteRenderer>();
        page.Mask.enabled = false;
        // Opening over a level marks the store as showing and turns on the level's mask.
        if (global::Playground.Instance != null)
        {
            global::Playground.Instance.IsShowingStorePage = true;
            global::Playground.Instance.Mask.enabled = true;
        }
        // Over the match-3 scene, the piece pools and background tiles are hidden.
        GameObject match3 = GameObject.Find("GameScene");
        if (match3 != null)
        {
            match3.GetComponent<GameScene>().gamePools.gameObject.SetActive(false);
            match3.GetComponent<GameScene>().backgroundTiles.SetActive(false);
        }
        Show();
    }

    private static void Match3()
    {
        Camera("Main Camera");
        GameScene scene = Root("GameScene").AddComponent<GameScene>();
        scene.gamePools = Make("GamePools", scene.gameObject, 0, 0).transform;
        scene.backgroundTiles = Make("BackgroundTiles", scene.gameObject, 0, 0);
    }

    /// <summary>The lucky wheel over the main menu.</summary>
    public static void Wheel()
    {
        GameObject root = Root("LuckyWheel");
        SpinWheel wheel = root.AddComponent<SpinWheel>();
        root.AddComponent<Animator>();
        wheel.Wheel = Make("Wheel", root, 0, 2);
        GameObject[] prizes = new GameObject[8];
        for (int i = 0; i < 8; i++)
        {
            // Eight prizes 45° apart on a circle of radius 3, going clockwise from the top. Prize1
            // is at (0, 3) and Prize3 at (3, 0).
            double angle = i * Math.PI / 4;
            prizes[i] = Make("Prize" + (i + 1), wheel.Wheel, (float)(3 * Math.Sin(angle)), (float)(3 * Math.Cos(angle)));
            prizes[i].AddComponent<SpriteRenderer>();
        }
        prizes[2].AddComponent<Animator>();
        wheel.Prize1 = prizes[0]; wheel.Prize2 = prizes[1]; wheel.Prize3 = prizes[2]; wheel.Prize4 = prizes[3];
        wheel.Prize5 = prizes[4]; wheel.Prize6 = prizes[5]; wheel.Prize7 = prizes[6]; wheel.Prize8 = prizes[7];
        Label("LabelPrize", root, 0, 6.5f, "幸运大转盘");
        Make("PrizeArrowPNG", root, 0, 5.3f).AddComponent<SpriteRenderer>();
        Make("PrizeArrowShadow", root, 0, 5.2f).AddComponent<SpriteRenderer>();
        wheel.SpinButton = Button("SpinButton", root, 0, 2, 1.5f);
        wheel.SpinButton.AddComponent<Animator>();
        // A tap on the spin button starts the StartSpin coroutine on the wheel.
        OnClick(wheel.SpinButton, () => wheel.StartCoroutine(wheel.StartSpin()));
        wheel.CancelButton = Button("CancelButton", root, 0, -6, 1.5f);
        wheel.CancelButton.AddComponent<Animator>();
        Label("GiveUp", wheel.CancelButton, 0, 0, "关闭");
        OnClick(wheel.CancelButton, wheel.DoClose);
        // The prize controls and texts are placed at x 15, to the right of the view.
        wheel.BtnGetPrize = Button("BtnGetPrize", root, 15, -4, 1.5f);
        wheel.BtnGetPrize.AddComponent<Animator>();
        OnClick(wheel.BtnGetPrize, wheel.GetPrize);
        wheel.BtnGetPrizeByVideo = Button("BtnGetPrizeByVideo", root, 15, -5.5f, 1.5f);
        wheel.TextAfterSpin = Label("TextAfterSpin", root, 15, -1.5f, string.Empty);
        wheel.TextGetPriceDone = Label("TextGetPriceDone", root, 15, -2.5f, "奖励已领取");
        Show();
    }

    /// <summary>The failed panel over the level.</summary>
    public static FailedPanel Failed()
    {
        GameObject root = Root("FailedPanel");
        FailedPanel panel = root.AddComponent<FailedPanel>();
        GameObject buttons = Make("Buttons", root, 0, -3);
        // The field holds the button's own SpriteRenderer.
        panel.AddTimeButton = Button("AddTimeButton", buttons, 0, 0, 2).GetComponent<SpriteRenderer>();
        panel.Time900 = Art<Sprite>("Time900");
        panel.Time01 = Art<Sprite>("Time01");
        panel.Time3 = Art<Sprite>("Time3");
        Show();
        return panel;
    }

    private static void Inventory()
    {
        Camera("Main Camera");
        InvDatabase database = Root("Database").AddComponent<InvDatabase>();
        // Four base items with ids 1 to 4, each with a minimum and maximum item level.
        database.items.Add(Item(1, "Sword", InvBaseItem.Slot.Weapon, 1, 10));
        database.items.Add(Item(2, "Shield", InvBaseItem.Slot.Shield, 5, 15));
        database.items.Add(Item(3, "Armor", InvBaseItem.Slot.Body, 10, 20));
        database.items.Add(Item(4, "Helmet", InvBaseItem.Slot.Head, 1, 5));
        GameObject player = Root("Player");
        InvEquipment equipment = player.AddComponent<InvEquipment>();
        player.AddComponent<EquipItems>();
        Button("RandomButton", null, 0, -6, 2).AddComponent<EquipRandomItem>().equipment = equipment;
        float x = -4.5f;
        foreach (InvBaseItem.Slot slot in new[] { InvBaseItem.Slot.Weapon, InvBaseItem.Slot.Shield, InvBaseItem.Slot.Body, InvBaseItem.Slot.Head })
        {
            // x is advanced before use, so the four slots sit at x -2.7, -0.9, 0.9 and 2.7.
            UIEquipmentSlot equipmentSlot = Button("Slot" + slot, null, x += 1.8f, 0, 1.6f).AddComponent<UIEquipmentSlot>();
            equipmentSlot.equipment = equipment;
            equipmentSlot.slot = slot;
            equipmentSlot.label = Label("Label", equipmentSlot.gameObject, 0, -1, string.Empty);
        }
    }

    private static InvBaseItem Item(int id, string name, InvBaseItem.Slot slot, int min, int max)
    {
        return new InvBaseItem { id = id, name = name, slot = slot, minItemLevel = min, maxItemLevel = max };
    }

    /// <summary>The leaderboard canvas, made once and kept across scenes by the manager.</summary>
    public static LeaderBoardsManager LeaderBoards()
    {
        // Returns the existing manager if there is one, so the canvas is built only once.
        if (LeaderBoardsManager.Instance != null) return LeaderBoardsManager.Instance;
        Root("EventSystem");
        GameObject canvas = Root("LeaderBoardsCanvas");
        canvas.AddComponent<BmobUnity>();
        GameObject panel = Make("LeaderBoards", canvas, 0, 0);
        LeaderBoardsManager manager = panel.AddComponent<LeaderBoardsManager>();
        Toggle local = Button("Toggle_Local", panel, -2, 8, 1.5f).AddComponent<Toggle>();
        Toggle online = Button("Toggle_Online", panel, 2, 8, 1.5f).AddComponent<Toggle>();
        // The two toggles are kept exclusive by hand, and each redraws its own panel.
        OnClick(local.gameObject, () => { local.isOn = true; online.isOn = false; manager.UpdateLeaderLayout_LocalPanel(); });
        OnClick(online.gameObject, () => { online.isOn = true; local.isOn = false; manager.UpdateLeaderLayout_OnlinePanel(); });
        // Close switches off online and deactivates the manager; Report then shows "leaderboard:
        // closed".
        OnClick(Button("Close", panel, 4.5f, 8.6f, 1), () => { online.isOn = false; manager.gameObject.SetActive(false); });
        GameObject localPanel = Make("LeaderLayout_LocalPanel", panel, 0, 0);
        localPanel.AddComponent<LeaderLayout_LocalPanel>();
        GameObject onlinePanel = Make("LeaderLayout_OnlinePanel", panel, 0, 0);
        onlinePanel.AddComponent<LeaderLayout_OnlinePanel>();
        for (int i = 1; i <= 9; i++)
        {
            LeaderItem(localPanel, "Item" + i, i);
            // The ninth online row is named NinthItem.
            LeaderItem(onlinePanel, i == 9 ? "NinthItem" : "Item" + i, i);
        }
        Show();
        return manager;
    }

    private static void LeaderItem(GameObject panel, string name, int rank)
    {
        // Rows step down 1.5 units: rank 1 at y 5.5, rank 9 at y -6.5.
        GameObject item = Make(name, panel, 0, 7 - 1.5f * rank);
        item.AddComponent<LeaderItem>();
        Make("RankingText", item, -4, 0).AddComponent<Text>().text = rank.ToString();
        Make("Name", item, 0, 0).AddComponent<Text>();
        Make("Score", item, 4, 0).AddComponent<Text>();
    }

    /// <summary>A scene camera; like every camera of the game it carries InitCamera.</summary>
    private static Camera Camera(string name)
    {
        GameObject go = Root(name, 0, 0);
        // z -10 keeps the camera in front of the objects built at z 0.
        go.transform.localPosition = new Vector3(0, 0, -10);
        Camera camera = go.AddComponent<Camera>();
        camera.orthographicSize = CameraSize;
        SetSerialized(go.AddComponent<InitCamera>(), "size", TallCameraSize);
        return camera;
    }

    /// <summary>Sets a [SerializeField] private field, as Unity's scene loading does.</summary>
    public static void SetSerialized(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    private static T Art<T>(string name) where T : UnityEngine.Object, new()
    {
        // Needs a parameterless constructor. Only the name is set.
        T art = new T();
        art.name = name;
        return art;
    }

    /// <summary>A root object, kept inactive until the whole screen is built (then Awake runs).</summary>
    private static GameObject Root(string name, float x = 0, float y = 0)
    {
        GameObject go = Make(name, null, x, y);
        go.SetActive(false);
        building.Add(go);
        return go;
    }

    private static void Show()
    {
        foreach (GameObject go in building) go.SetActive(true);
        building.Clear();
    }

    private static GameObject Make(string name, GameObject parent, float x, float y)
    {
        GameObject go = new GameObject(name);
        // The position is local, so children are placed relative to their parent.
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    private static GameObject Button(string name, GameObject parent, float x, float y, float size)
    {
        // With no parent, the button is a root and stays inactive until Show.
        GameObject go = parent == null ? Root(name, x, y) : Make(name, parent, x, y);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
        return go;
    }

    private static UILabel Label(string name, GameObject parent, float x, float y, string text)
    {
        GameObject go = parent == null ? Root(name, x, y) : Make(name, parent, x, y);
        UILabel label = go.AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    private static void OnClick(GameObject go, Action action)
    {
        go.AddComponent<Wiring>().action = action;
    }
}

/// <summary>Scene wiring: answers OnClick with the method the scene names, as NGUI's button does.</summary>
public class Wiring : MonoBehaviour
{
    public Action action;

    /// <summary>
    /// Runs whatever action OnClick in Scenes attached.
    /// </summary>
    void OnClick()
    {
        action();
    }
}
