using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its world in static state: one test at a time, each from a fresh world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Helpers shared by both test classes; each reads GameRoot.instance or the GameManager passed in,
/// so they only hold after Host.Start.
/// </summary>
static class Play
{
    /// <summary>Starts a game through the start panel. Seed 1 rolls a one-tile first piece, seed 6 a
    /// pair whose second tile lies upper right.</summary>
    public static GameManager StartGame(int seed = 1)
    {
        Host.Start(seed);
        Host.Do("click BtnStartGame");
        return GameRoot.instance.gm;
    }

    /// <summary>
    /// The board is indexed row first, grid[gy][gx], while these tuples and the "drag gx gy"
    /// command give the column first.
    /// </summary>
    public static void Put(GameManager gm, params (int gx, int gy, int value)[] cells)
    {
        foreach ((int gx, int gy, int value) in cells)
        {
            gm.grid[gy][gx].SetTipImage(value);
            gm.grid[gy][gx].PutImageGrid();
        }
    }

    public static int At(GameManager gm, int gx, int gy) => gm.grid[gy][gx].GetNum();

    /// <summary>
    /// Flattens row by row, so cells come in gy then gx order;
    /// ReviveClearsA2048OnAnOccupiedCellAndPlayGoesOn sorts its expected cells the same way.
    /// </summary>
    public static IEnumerable<BottomGrid> Cells(GameManager gm) => gm.grid.SelectMany(row => row);

    /// <summary>Fills the board by a 3-colouring of the hex grid, so no two neighbours are equal.</summary>
    public static void Fill(GameManager gm, params (int, int)[] holes)
    {
        // The colour index shifts each row's column by min(gy,3) onto one shared axis, and the +9
        // keeps it non-negative: (0,0) gives 9%3=0, value 2; (1,0) gives 1, value 4; (0,1) gives
        // 7%3=1, value 4; (1,1) gives 8%3=2, value 8. Corner (0,6) gives 0-3-6+9=0.
        for (int gy = 0; gy < gm.grid.Count; gy++)
            for (int gx = 0; gx < gm.grid[gy].Count; gx++)
                if (!holes.Contains((gx, gy))) Put(gm, (gx, gy, new[] { 2, 4, 8 }[(gx - Math.Min(gy, 3) - gy + 9) % 3]));
    }

    public static string[] Panels() => GameRoot.instance.panels.Where(p => p.gameObject.activeSelf).Select(p => p.name).ToArray();

    public static string[] Sounds() => GameRoot.instance.GameAs.played.Select(clip => clip.name).ToArray();
}

public class GameplayTests
{
    [Fact]
    public void StartLoadsTheGameScene()
    {
        Host.Start(1);
        Assert.Equal(new[] { "StartPanel" }, Play.Panels());
        Host.Do("click BtnStartGame");
        // "2" is the sound of the start button click, and the other tests see it first in their
        // sound lists.
        Assert.Equal(new[] { "2" }, Play.Sounds());
        Assert.Same(GameObject.Find("GameManager").GetComponent<GameManager>(), GameRoot.instance.gm);
        Assert.Empty(Play.Panels());
        Assert.True(GameRoot.instance.gm.spwanHex.img);
    }

    [Fact]
    public void BoardHas37EmptyCellsAndAPieceRolledFromKeyZero()
    {
        GameManager gm = Play.StartGame(6);
        // Rows grow from 4 to 7 cells and shrink back again, 37 cells in all.
        Assert.Equal(new[] { 4, 5, 6, 7, 6, 5, 4 }, gm.grid.Select(row => row.Count));
        Assert.All(Play.Cells(gm), cell => Assert.Equal(0, cell.GetNum()));
        Assert.Equal(2, gm.BottomNumberGrid.Count);
        Assert.All(gm.BottomNumberGrid, tile => Assert.Contains(tile.NumValue, new[] { 2, 4, 8 }));
        Assert.True(gm.BottomNumberGrid[0].mainMerge);
    }

    [Fact]
    public void DragPlacesThePieceOrLeavesItOverAnOccupiedCell()
    {
        GameManager gm = Play.StartGame();
        gm.BottomNumberGrid[0].SetImage(8);
        GameObject first = gm.spwanHex.img;
        Host.Do("drag 0 0");
        Assert.Equal(8, Play.At(gm, 0, 0));
        // The old piece's object is destroyed once it is placed, so it tests false.
        Assert.False(first);
        GameObject second = gm.spwanHex.img;
        Assert.True(second);

        Play.Put(gm, (3, 3, 2));
        // (3,3) is taken, so the drop fails: only the two filled cells stay non-zero, and the same
        // piece snaps back to BottomGridPos.
        Host.Do("drag 3 3");
        Assert.Equal(2, Play.Cells(gm).Count(cell => cell.GetNum() != 0));
        Assert.Same(second, gm.spwanHex.img);
        Assert.Equal((Vector2)gm.spwanHex.BottomGridPos.position, (Vector2)second.transform.position);
    }

    [Fact]
    public void ThreeEqualValuesMergeIntoTheDroppedTileThenChain()
    {
        GameManager gm = Play.StartGame();
        Play.Put(gm, (0, 0, 2), (1, 0, 2), (3, 0, 4));
        gm.BottomNumberGrid[0].SetImage(2);
        // Row 0 becomes 2,2,2,4. The three 2s merge into a 4 at the dropped cell, and that 4 then
        // merges with the single 4 at (3,0), so a chain step needs only two equal cells.
        Host.Do("drag 2 0");
        Assert.Equal(new[] { 0, 0, 8, 0 }, gm.grid[0].Select(cell => cell.GetNum()));
        Assert.Equal(2 * 8 + 4 * 4, gm.curScore);
        // The max score label takes the new total of 32.
        Assert.Equal("最高分:32", gm.txtMaxScore.text);
        Assert.Equal(new[] { "2", "2", "3", "10", "4", "10" }, Play.Sounds());
    }

    [Fact]
    public void AMergeReaching2048ClearsTheCellAndScoresItsNeighbours()
    {
        GameManager gm = Play.StartGame();
        Play.Put(gm, (0, 0, 1024), (1, 0, 1024), (3, 0, 8), (2, 1, 16), (3, 1, 32));
        gm.BottomNumberGrid[0].SetImage(1024);
        // Three 1024s make 2048, which empties the dropped cell and its neighbours (3,0)=8,
        // (2,1)=16 and (3,1)=32 and adds their values to the score.
        Host.Do("drag 2 0");
        Assert.All(Play.Cells(gm), cell => Assert.Equal(0, cell.GetNum()));
        Assert.Equal(1024 * 8 + 8 + 16 + 32, gm.curScore);
    }

    [Fact]
    public void TapSwapsAPairsValuesAndMainMarkButNotASingleTile()
    {
        GameManager gm = Play.StartGame();
        int single = gm.BottomNumberGrid[0].NumValue;
        Host.Do("tap");
        Assert.Equal(single, gm.BottomNumberGrid[0].NumValue);
        Assert.True(gm.BottomNumberGrid[0].mainMerge);

        gm = Play.StartGame(6);
        gm.BottomNumberGrid[0].SetImage(2);
        gm.BottomNumberGrid[1].SetImage(4);
        Host.Do("tap");
        // A tap on a pair swaps both the values and the main mark.
        Assert.Equal(new[] { 4, 2 }, gm.BottomNumberGrid.Select(tile => tile.NumValue));
        Assert.Equal(new[] { false, true }, gm.BottomNumberGrid.Select(tile => tile.mainMerge));
        Host.Do("drag 3 3");
        // The drop cell takes the first tile's value, 4, even though the main mark now sits on the
        // second tile.
        Assert.Equal(4, Play.At(gm, 3, 3));
        Assert.Equal(2, Play.At(gm, 3, 4));
    }

    [Fact]
    public void SwapRerollsThePieceThreeTimes()
    {
        GameManager gm = Play.StartGame();
        // The counter goes x2, x1, x0, and each reroll destroys the old piece's object.
        foreach (string left in new[] { "x2", "x1", "x0" })
        {
            GameObject before = gm.spwanHex.img;
            Host.Do("click ChangeBtn");
            Assert.Equal(left, gm.spwanHex.ChangeCount.text);
            Assert.False(before);
            Assert.True(gm.spwanHex.img);
        }
        GameObject last = gm.spwanHex.img;
        // With no swaps left the click does nothing: the same piece stays and the counter stays at
        // x0.
        Host.Do("click ChangeBtn");
        Assert.Equal("x0", gm.spwanHex.ChangeCount.text);
        Assert.True(last);
        Assert.Same(last, gm.spwanHex.img);
    }

    [Fact]
    public void The2048ItemOverACellClearsItAfterADrop()
    {
        GameManager gm = Play.StartGame();
        Play.Put(gm, (2, 3, 2), (4, 3, 4));
        // Placed 75 units off cell (3,3), the item still counts as over that cell.
        gm.item2048.transform.position = gm.grid[3][3].transform.position + new Vector3(75, 75, 0);
        gm.BottomNumberGrid[0].SetImage(8);
        Host.Do("drag 0 0");
        // The drop at (0,0) clears (3,3) and its neighbours (2,3) and (4,3), and scores 2+4.
        Assert.Equal(new[] { 8, 0, 0, 0 }, new[] { Play.At(gm, 0, 0), Play.At(gm, 2, 3), Play.At(gm, 3, 3), Play.At(gm, 4, 3) });
        Assert.Equal(2 + 4, gm.curScore);
        Assert.Equal("x-1", gm.item2048_Text.text);
    }

    static GameManager GameOver()
    {
        GameManager gm = Play.StartGame();
        // Every cell but (3,3) gets 2, 4 or 8 with no equal neighbours, and the 16 dropped there
        // matches none of them, so nothing merges and the board ends full.
        Play.Fill(gm, (3, 3));
        gm.BottomNumberGrid[0].SetImage(16);
        Host.Do("drag 3 3");
        return gm;
    }

    [Fact]
    public void FillingTheLastCellShowsTheRelivePanel()
    {
        GameManager gm = GameOver();
        Assert.Equal(16, Play.At(gm, 3, 3));
        Assert.Equal("9", Play.Sounds().Last());
        Assert.Equal(new[] { "relivePanel" }, Play.Panels());
    }

    [Fact]
    public void ReviveClearsA2048OnAnOccupiedCellAndPlayGoesOn()
    {
        GameManager gm = GameOver();
        Dictionary<BottomGrid, int> before = Play.Cells(gm).ToDictionary(cell => cell, cell => cell.GetNum());
        Host.Do("click BtnRelive");
        Assert.Empty(Play.Panels());
        Assert.Equal("x1", gm.item2048_Text.text);
        // Revive puts a 2048 on one occupied cell, which clears that cell and its neighbours and
        // scores the neighbours' old values, as in the merge to 2048.
        BottomGrid centre = Play.Cells(gm).Single(cell => cell.showNum == 2048);
        List<BottomGrid> neighbours = centre.GetNearbyPosition()
            .Where(p => p.y >= 0 && p.y < 7 && p.x >= 0 && p.x < gm.grid[(int)p.y].Count)
            .Select(p => gm.grid[(int)p.y][(int)p.x]).ToList();
        Assert.Equal(neighbours.Append(centre).OrderBy(cell => cell.gy * 10 + cell.gx), Play.Cells(gm).Where(cell => cell.GetNum() == 0));
        Assert.Equal(neighbours.Sum(cell => before[cell]), gm.curScore);

        int next = gm.BottomNumberGrid[0].NumValue;
        Host.Do("drag " + centre.gx + " " + centre.gy);
        Assert.Equal(next, centre.GetNum());
    }

    [Fact]
    public void PauseRestartsOrReturnsToTheStartPanel()
    {
        GameManager first = Play.StartGame();
        GameRoot root = GameRoot.instance;
        Play.Put(first, (0, 0, 2));
        Host.Do("click BtnPause");
        Assert.Equal(new[] { "PausePanel" }, Play.Panels());
        // Restart builds a new GameManager and destroys the old one, so the board and score start
        // empty again.
        Host.Do("click BtnRestart");
        GameManager second = root.gm;
        Assert.False(first);
        Assert.Empty(Play.Panels());
        Assert.All(Play.Cells(second), cell => Assert.Equal(0, cell.GetNum()));
        Assert.Equal("0", second.txtScore.text);

        Host.Do("click BtnPause");
        Host.Do("click BtnReturn");
        Assert.Equal(new[] { "StartPanel" }, Play.Panels());
        Assert.False(second);
        // Returning to the start panel destroys the game but keeps the same GameRoot, which can
        // start a full 37-cell game again.
        Assert.Same(root, GameRoot.instance);
        Host.Do("click BtnStartGame");
        Assert.Equal(37, Play.Cells(root.gm).Count());
    }

    [Fact]
    public void PanelByNameShowsThatPanelAlone()
    {
        Host.Start(1);
        Host.Do("panel helpPanel");
        Assert.Equal(new[] { "helpPanel" }, Play.Panels());
        Host.Do("panel NoSuchPanel");
        Assert.Empty(Play.Panels());
        // An unknown panel name hides every panel, and the KeyNotFoundException goes to the engine
        // log.
        Assert.StartsWith("KeyNotFoundException", Engine.Log.Single());
    }

    [Fact]
    public void MoneyPanelCountsDownThenClosesOnClick()
    {
        Host.Start(1);
        Host.Do("panel MoneyPanel0");
        MoneyPanel money = GameRoot.instance.panels.OfType<MoneyPanel>().First();
        // The first click only moves the countdown sprite from 1 to 0; the panel closes on the
        // click after that.
        Assert.Equal("Daoshu/1", money.DaoShuBtn.sprite.name);
        Host.Do("click DaoShuBtn");
        Assert.Equal(new[] { "MoneyPanel0" }, Play.Panels());
        Assert.Equal("Daoshu/0", money.DaoShuBtn.sprite.name);
        Host.Do("click DaoShuBtn");
        Assert.Empty(Play.Panels());
    }
}

public class RuleTests
{
    [Fact]
    public void WeightRandomMapsValuesToCumulativeRanges()
    {
        var random = new WeightRandom();
        random.InitWeight(new List<int> { 2, 4, 8, 16 }, new List<int> { 3, 0, 5, 2 });
        Assert.Equal(10, random.GetMaxRandomValue());
        // The weights 3, 0, 5 and 2 give the cumulative ranges 0–2 for 2, 3–7 for 8 and 8–9 for
        // 16, and weight 0 leaves 4 with no range at all. Values outside 0..9 give null.
        Assert.Equal(new[] { 2, 2, 2, 8, 8, 8, 8, 8, 16, 16 }, Enumerable.Range(0, 10).Select(v => random.GetElementByRandomValue(v).key));
        Assert.Null(random.GetElementByRandomValue(10));
        Assert.Null(random.GetElementByRandomValue(-1));
        // With one value and two weights, the max stays 10 from the previous call.
        random.InitWeight(new List<int> { 2 }, new List<int> { 1, 1 });
        Assert.Equal(10, random.GetMaxRandomValue());
        random.InitWeight(new List<int> { 0, 2 }, new List<int> { 3, 1 });
        Assert.Equal(new[] { 0, 0, 0, 2 }, Enumerable.Range(0, 4).Select(v => random.GetElementByRandomValue(v).key));
    }

    [Fact]
    public void LoadConfigSkipsHeaderAndLastLineAndGroupsByKey()
    {
        var common = new Common();
        // The header and the last line are skipped, so key 9 never loads, and rows are grouped by
        // the key column in file order.
        common.LoadConfig("id,key,value,weight\r\n1,0,2,8\r\n2,4,4,4\r\n3,0,8,2\r\n4,9,9,9");
        Assert.Equal(new[] { (2, 8), (8, 2) }, common.GetRandomArray(0).Select(option => (option.value, option.weight)));
        Assert.Single(common.GetRandomArray(4));
        Assert.Throws<KeyNotFoundException>(() => common.GetRandomArray(9));
    }

    [Fact]
    public void NeighboursShiftAroundTheMiddleRowAndPairUpAsDirectionCodes()
    {
        GameManager gm = Play.StartGame();
        // In upper row 1 the row above uses x-1 and x, and the row below uses x and x+1. Middle
        // row 3 uses x-1 and x on both sides, and lower row 5 mirrors row 1.
        Assert.Equal(new[] { V(1, 0), V(2, 0), V(1, 1), V(3, 1), V(2, 2), V(3, 2) }, gm.grid[1][2].GetNearbyPosition());
        Assert.Equal(new[] { V(1, 2), V(2, 2), V(1, 3), V(3, 3), V(1, 4), V(2, 4) }, gm.grid[3][2].GetNearbyPosition());
        Assert.Equal(new[] { V(2, 4), V(3, 4), V(1, 5), V(3, 5), V(1, 6), V(2, 6) }, gm.grid[5][2].GetNearbyPosition());
        Assert.Equal(new[] { 2, 0, 4, 4, 0, 2, 0 }, Enumerable.Range(0, 7).Select(gm.GetGridDirection));
    }

    static Vector2 V(float x, float y) => new Vector2(x, y);

    [Fact]
    public void EqualGroupStopsAtOtherValuesAndEmptyCells()
    {
        GameManager gm = Play.StartGame();
        // From (0,0) the group takes (1,0), stops at the 4 at (2,0), and never reaches the 2 at
        // (3,0) or the one at (0,2), which empty row 1 separates.
        Play.Put(gm, (0, 0, 2), (1, 0, 2), (2, 0, 4), (3, 0, 2), (0, 2, 2));
        var group = new List<BottomGrid>();
        gm.CheckEqualValue(new Vector2(0, 0), group);
        Assert.Equal(new[] { gm.grid[0][0], gm.grid[0][1] }, group);
    }

    [Fact]
    public void OneTileWhenNoTwoEmptyCellsTouchAndGameOverOnlyWhenFull()
    {
        GameManager gm = Play.StartGame();
        // The two holes (0,0) and (3,3) do not touch, so every roll gives a single tile, and the
        // game is not over while any cell is empty.
        Play.Fill(gm, (0, 0), (3, 3));
        Assert.All(Enumerable.Range(0, 5), _ => Assert.Equal(1, gm.GetPutNumber()));
        Assert.False(gm.isGameOver());
        Play.Fill(gm);
        Assert.True(gm.isGameOver());
    }

    [Fact]
    public void ClearNearbyRemovesTheCentreAloneWhenAnimatedElseScoresNeighbours()
    {
        GameManager gm = Play.StartGame();
        Play.Put(gm, (3, 3, 8), (2, 3, 2), (4, 3, 4), (0, 0, 16));
        // With the animated flag set, only the centre is cleared and nothing is scored.
        gm.ClearNearby(new Vector2(3, 3), true);
        Assert.Equal(new[] { 2, 0, 4 }, new[] { Play.At(gm, 2, 3), Play.At(gm, 3, 3), Play.At(gm, 4, 3) });
        Assert.Equal(0, gm.curScore);
        Play.Put(gm, (3, 3, 8));
        // Without the flag the centre and its neighbours are cleared, and only the neighbours' 2
        // and 4 count toward the score; (0,0) is left alone.
        gm.ClearNearby(new Vector2(3, 3));
        Assert.Equal(new[] { gm.grid[0][0] }, Play.Cells(gm).Where(cell => cell.GetNum() != 0));
        Assert.Equal(2 + 4, gm.curScore);
    }
}
