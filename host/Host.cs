// The start program: does the part of Unity's host that loads scenes and passes input. It builds
// what the two scenes and the prefabs would hold, runs the frames, turns typed lines into the
// player's clicks and drags, and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Builds a seeded world, registers the two scene builders and three prefab builders, loads scene
/// 0, then reads one command per line until input ends. Do parses each command, hands it to Click,
/// ShowPanel, Drag, Tap or Wait, and then lets 180 frames pass. Screen reports only the errors and
/// sounds that are new since the last report, using the counters heard and logged, which Start
/// resets. Drag and Tap find the game scene's GameManager by name and send pointer events to the
/// current piece's EventTrigger. The builders at the end assemble every scene object from Ui,
/// Panel, Btn, Label, Tile and Piece.
/// </summary>
public static class Host
{
    const string Usage = "usage: click NAME | panel NAME | drag GX GY | tap | wait S";
    const string NoPiece = "no piece to drag (a merge is running)";
    /// <summary>
    /// How many played clips and log entries Screen has already shown, so that each screen lists
    /// only newer ones.
    /// </summary>
    static int heard, logged;

    public static void Main(string[] args)
    {
        // The first argument, if given, is the seed, so the same seed and the same commands replay
        // the same run; otherwise the tick count picks one.
        Start(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
        Console.Write(Screen());
        string line;
        // ReadLine gives null at the end of input, which ends the session.
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            string said = Do(line);
            if (said != null) Console.WriteLine(said);
            Console.Write(Screen());
        }
    }

    /// <summary>A fresh world with the scenes and prefabs registered, scene 0 loaded and started.</summary>
    public static void Start(int seed)
    {
        // Reset comes first because it also drops registered scenes and prefabs; the registrations
        // below must come after it to survive.
        Engine.Reset();
        Random.InitState(seed);
        // Reset clears Engine.Log and scene 0 gets a new AudioSource, so both counters start again
        // at 0.
        heard = logged = 0;
        Engine.RegisterScene(0, BuildStartScene);
        Engine.RegisterScene(1, BuildGameScene);
        Engine.RegisterPrefab("prefab/showTip", () => Ui("showTip", null, 150, 150).AddComponent<Image>().gameObject);
        Engine.RegisterPrefab("prefab/hebing", () => Ui("hebing", null, 150, 150).AddComponent<Image>().gameObject);
        // The prefab's root is the outer object named "4", which holds the tile built by Tile as a
        // child that is also named "4".
        Engine.RegisterPrefab("prefab/4", () => Tile(Ui("4", null, 150, 150), "4", 0, 0).transform.parent.gameObject);
        SceneManager.LoadScene(0);
        // 180 frames let Start, Update and any coroutines of the start scene run before the first
        // screen is printed.
        Engine.Run(3);
    }

    /// <summary>Runs one typed command, then lets 3 s of game time pass; returns what it has to say.</summary>
    public static string Do(string line)
    {
        // Empty entries are dropped, so repeated spaces between words do no harm.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The pattern is chosen by word count and first word. A wrong count, a number that does
        // not parse, or a negative wait falls through to Usage; for example "drag 2 x" and "tap
        // now" both give Usage. Wait parses with the invariant culture, so "0.5" is read the same
        // in any locale.
        string said = (w.Length, w.FirstOrDefault()) switch
        {
            (2, "click") => Click(w[1]),
            (2, "panel") => ShowPanel(w[1]),
            (3, "drag") when int.TryParse(w[1], out int gx) && int.TryParse(w[2], out int gy) => Drag(gx, gy),
            (1, "tap") => Tap(),
            (2, "wait") when float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s) && s >= 0 => Wait(s),
            _ => Usage,
        };
        // These 180 frames pass after every command, including one answered with Usage, so merges
        // and rotations that the command started can finish before the screen is printed.
        Engine.Run(3);
        return said;
    }

    static string Click(string name)
    {
        // Find sees only active objects, so a hidden panel's button cannot be clicked.
        GameObject target = GameObject.Find(name);
        if (!target) return "no active object named " + name;
        Button button = target.GetComponent<Button>();
        // A Button's listeners run inside Catch, so an exception is logged and the session goes
        // on. An object without a Button gets a PointerClick at its own position, which does
        // nothing if it has no EventTrigger.
        if (button) Engine.Catch(button.onClick.Invoke);
        else Engine.Send(target, EventTriggerType.PointerClick, target.transform.position);
        return null;
    }

    /// <summary>As a scene button with a string argument, wired to GameRoot.ChangePanel.</summary>
    static string ShowPanel(string name)
    {
        // A missing GameRoot or a failing ChangePanel is caught and logged, in the same way as a
        // failing click.
        Engine.Catch(() => GameRoot.instance.ChangePanel(name));
        return null;
    }

    /// <summary>Presses the piece, moves it over 0.2 s until its first tile lies over the cell as
    /// TestSingleGridOverlap measures it, and releases it.</summary>
    static string Drag(int gx, int gy)
    {
        GameManager gm = Game();
        GameObject piece = CurrentPiece(gm);
        if (!piece) return NoPiece;
        // Rows can differ in length, so gx is checked against the length of row gy itself.
        if (gy < 0 || gy >= gm.grid.Count || gx < 0 || gx >= gm.grid[gy].Count) return "no cell " + gx + " " + gy + " on the board; " + Usage;
        // The piece's first tile is the reference: the piece is moved by the offset from this tile
        // to the target cell.
        Image tile = gm.BottomNumberGrid[0].NumImage;
        Rect size = tile.GetComponent<RectTransform>().rect;
        Vector2 from = piece.transform.position;
        // The piece follows the pointer 150 units above it.
        Vector2 to = from + (Vector2)gm.grid[gy][gx].transform.position + new Vector2(size.width / 2, size.height / 2 - 150) - (Vector2)tile.transform.position;
        // The sequence is one press at the start, six moves two frames apart at fractions 0.2,
        // 0.4, 0.6, 0.8, 1 and 1 of the way, then a release at the target. That makes twelve
        // frames, 0.2 s in all.
        Engine.Send(piece, EventTriggerType.PointerDown, from);
        for (int i = 1; i <= 6; i++)
        {
            Engine.Run(2 / 60f);
            // The last move is sent twice, as each move measures the overlap before moving the piece.
            Engine.Send(piece, EventTriggerType.Drag, from + (to - from) * Math.Min(1, i / 5f));
        }
        Engine.Send(piece, EventTriggerType.PointerUp, to);
        return null;
    }

    static string Tap()
    {
        GameObject piece = CurrentPiece(Game());
        if (!piece) return NoPiece;
        Vector2 at = piece.transform.position;
        // A press and a release at the same point, with no Drag and no frame between them.
        Engine.Send(piece, EventTriggerType.PointerDown, at);
        Engine.Send(piece, EventTriggerType.PointerUp, at);
        return null;
    }

    static string Wait(float seconds)
    {
        Engine.Run(seconds);
        return null;
    }

    static GameManager Game()
    {
        // On the start scene no object has this name, so the result is null and CurrentPiece gives
        // null too.
        GameObject go = GameObject.Find("GameManager");
        return go ? go.GetComponent<GameManager>() : null;
    }

    /// <summary>The piece to move, or null while a merge runs.</summary>
    static GameObject CurrentPiece(GameManager gm) => gm && !gm.spwanHex.isMergeComplete ? gm.spwanHex.img : null;

    /// <summary>Errors since the last screen, the visible panels, the sounds, and on the game scene
    /// the texts, the board (row GY, then GX:value per cell) and the current piece.</summary>
    public static string Screen()
    {
        var text = new StringBuilder();
        // Only the log entries added since the last screen are listed; logged then advances to the
        // end.
        foreach (string error in Engine.Log.Skip(logged)) text.AppendLine("error: " + error);
        logged = Engine.Log.Count;
        GameRoot root = GameRoot.instance;
        // A panel is listed only when its own activeSelf flag is set, in the order of root.panels.
        text.AppendLine("panels: " + string.Join(" ", root.panels.Where(p => p.gameObject.activeSelf).Select(p => p.name)));
        List<AudioClip> played = root.GameAs.played;
        // The last sound is shown even if it was reported before; the list in brackets covers only
        // the clips after heard.
        text.AppendLine("last sound: " + (played.Count > 0 ? "Acs[" + played.Last().name + "]" : "none")
            + "  (since the last screen: " + string.Join(" ", played.Skip(heard).Select(c => "Acs[" + c.name + "]")) + ")");
        heard = played.Count;
        foreach (MoneyPanel money in root.panels.OfType<MoneyPanel>().Where(m => m.gameObject.activeSelf))
            text.AppendLine(money.name + " DaoShuBtn: " + money.DaoShuBtn.sprite?.name);
        GameManager gm = Game();
        if (gm)
        {
            text.AppendLine("score: " + gm.txtScore.text + "  " + gm.txtMaxScore.text + "  2048 items: " + gm.item2048_Text.text + "  swaps: " + gm.spwanHex.ChangeCount.text);
            // Rows are printed from the highest gy down, so row 0 ends up at the bottom.
            for (int gy = gm.grid.Count - 1; gy >= 0; gy--)
            {
                // Each missing cell below 7 adds 4 spaces of indent, half of an 8-character cell,
                // which staggers the rows; a row of 5 cells is indented by 8 spaces.
                text.Append("row " + gy + ":").Append(' ', (7 - gm.grid[gy].Count) * 4);
                for (int gx = 0; gx < gm.grid[gy].Count; gx++)
                    text.Append(("  " + gx + ":" + (gm.grid[gy][gx].GetNum() == 0 ? "." : gm.grid[gy][gx].GetNum().ToString())).PadRight(8));
                text.AppendLine();
            }
            GameObject piece = CurrentPiece(gm);
            // A star marks the tile whose mainMerge flag is set.
            text.AppendLine(piece ? "piece: " + piece.name + "  " + string.Join(" ", gm.BottomNumberGrid.Select(t => t.NumValue + (t.mainMerge ? "*" : ""))) : "piece: none, a merge is running");
        }
        return text.ToString();
    }

    static void BuildStartScene()
    {
        // The root is 1080×1920 and sits at (540,960), so a child at local position 0 lies at the
        // centre of that area.
        GameObject rootObject = Ui("GameRoot", null, 1080, 1920, 540, 960);
        rootObject.AddComponent<Canvas>();
        GameRoot root = rootObject.AddComponent<GameRoot>();
        // Eleven clips are named "0" to "10", so Screen can show each played sound as Acs[index].
        root.Acs = Enumerable.Range(0, 11).Select(i => new AudioClip { name = i.ToString() }).ToArray();
        root.bgmAs = rootObject.AddComponent<AudioSource>();
        root.GameAs = rootObject.AddComponent<AudioSource>();
        View start = Panel<View>(root, "StartPanel");
        // This button is handed to the root with no listener attached here.
        root.BtnStartGame = Btn(start, "BtnStartGame", null);
        PausePanel pause = Panel<PausePanel>(root, "PausePanel");
        Btn(pause, "BtnRestart", pause.ClickRestartGame);
        Btn(pause, "BtnReturn", pause.ClickRetrunGame);
        relivePanel relive = Panel<relivePanel>(root, "relivePanel");
        Btn(relive, "BtnRelive", relive.ClickRelive);
        MoneyPanel[] money = Enumerable.Range(0, 3).Select(i => Panel<MoneyPanel>(root, "MoneyPanel" + i)).ToArray();
        foreach (MoneyPanel m in money) m.DaoShuBtn = Ui("DaoShuBtn", m, 150, 150).AddComponent<Image>();
        // All ten panels are built inactive by Panel: the seven named ones first, then the three
        // MoneyPanels.
        root.panels = new View[] { start, pause, Panel<rankingPanel>(root, "rankingPanel"), Panel<PausePanel2>(root, "SettingPanel"), relive, Panel<helpPanel>(root, "helpPanel"), Panel<resultPanel>(root, "resultPanel") }.Concat(money).ToArray();
    }

    static void BuildGameScene()
    {
        Canvas canvas = Ui("Canvas", null, 1080, 1920).AddComponent<Canvas>();
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.canvas = canvas;
        gm.GameBg = Ui("GameBg", canvas);
        // Built as an asset, the hex lies outside the scene: it cannot be found, woken or updated,
        // and is used only through Instantiate.
        gm.Hex = Engine.Asset(() =>
        {
            GameObject hex = Ui("Hex", null, 150, 150);
            hex.AddComponent<Image>();
            hex.AddComponent<BottomGrid>();
            return hex;
        });
        // Second tiles for direction codes 2 (upper right), 0 (upper left) and 4 (right).
        gm.BottomNumberPre = new[] { Piece(0, 0, 0), Piece(1, 75, 135), Piece(2, -75, 135), Piece(3, 150, 0) };
        gm.txtScore = Label(canvas, "txtScore", "0", 540, 1750);
        gm.txtMaxScore = Label(canvas, "txtMaxScore", "最高分:0", 540, 1650);
        GameObject tray = Ui("ItemTray", canvas, 300, 400, 900, 250);
        gm.item2048 = Tile(tray, "item2048", 0, 0);
        gm.item2048.NumValue = 2048;
        gm.item2048_Text = Label(tray.transform, "item2048_Text", "x0", 0, -100);
        gm.itemchuizi_count = Label(tray.transform, "itemchuizi_count", "x0", 0, -150);
        SpwanHex spwan = Ui("SpwanHex", canvas).AddComponent<SpwanHex>();
        spwan.BottomGridPos = Ui("BottomGridPos", canvas, 0, 0, 540, 300).transform;
        spwan.spwanPar = Ui("spwanPar", canvas, 300, 300, 540, 300).transform;
        spwan.spwan = Ui("spwan", spwan.spwanPar, 300, 300).AddComponent<Image>();
        spwan.ChangeBtn = Ui("ChangeBtn", canvas, 150, 150, 180, 250);
        spwan.ChangeCount = Label(spwan.ChangeBtn.transform, "ChangeCount", "x3", 0, -100);
        gm.spwanHex = spwan;
        GameUI ui = Ui("GameUI", canvas).AddComponent<GameUI>();
        Btn(ui, "BtnPause", ui.ClickPauseBtn);
    }

    /// <summary>
    /// Index 0 has one tile; the others add a second tile at (x, y) from the first.
    /// </summary>
    static GameObject Piece(int index, float x, float y) => Engine.Asset(() =>
    {
        GameObject piece = Ui("BottomNumberPre" + index, null, 150, 150);
        Tile(piece, "tile0", 0, 0);
        if (index > 0) Tile(piece, "tile1", x, y);
        return piece;
    });

    static NumberGrid Tile(GameObject parent, string name, float x, float y)
    {
        GameObject tile = Ui(name, parent.transform, 150, 150, x, y);
        NumberGrid grid = tile.AddComponent<NumberGrid>();
        grid.NumImage = tile.AddComponent<Image>();
        // Each tile gets its own Image and a hidden MergeImg child.
        grid.MergeImg = Ui("MergeImg", grid, 150, 150).AddComponent<Image>();
        grid.MergeImg.gameObject.SetActive(false);
        return grid;
    }

    static T Panel<T>(Component root, string name) where T : View, new()
    {
        GameObject panel = Ui(name, root, 1080, 1920);
        // The panel is deactivated before its component is added, so AddComponent does not wake
        // it, and the scene load's Wake skips it while it stays inactive.
        panel.SetActive(false);
        return panel.AddComponent<T>();
    }

    static Button Btn(Component parent, string name, UnityAction onClick)
    {
        Button button = Ui(name, parent, 200, 100).AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static Text Label(Component parent, string name, string value, float x, float y)
    {
        Text label = Ui(name, parent, 300, 80, x, y).AddComponent<Text>();
        label.text = value;
        return label;
    }

    static GameObject Ui(string name, Component parent, float width = 0, float height = 0, float x = 0, float y = 0)
    {
        var go = new GameObject(name, typeof(RectTransform));
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        // Parenting keeps the local position, and the position is then set, so x and y are always
        // relative to the parent; with no parent the object is a root.
        if (parent) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }
}
