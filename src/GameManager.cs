/*
 * Runs the board of a hexagon merge game: it builds a seven-row grid of BottomGrid cells, spawns a
 * piece from one of the BottomNumberPre prefabs, and resolves merges once SpwanHex places that
 * piece. Placement calls TestMerge(3). Each merge waits in AnimFunc, then scores, grows the main
 * cell and chains into TestMerge(2). When no group is left, ResetAllGrid ends the turn and
 * CreateBottomGrid spawns the next piece. curOverlapGrid holds the cells under the current piece
 * and is shared with SpwanHex, which pairs it index for index with BottomNumberGrid. A board with
 * no cell passing isEmpty() opens the revive panel; Revive and the 2048 item then free space by
 * removing a cell and its neighbours.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
public class GameManager : MonoBehaviour
{
    public GameObject Hex;
    public GameObject GameBg;
    /// <summary>
    /// Indexed as grid[row][column], that is grid[gy][gx]. The rows hold 4, 5, 6, 7, 6, 5 and 4
    /// cells, 37 in all.
    /// </summary>
    public List<List<BottomGrid>> grid;
    public Image mainMerge;
    public Transform gridImg;
    public SpwanHex spwanHex;
    public GameObject[] BottomNumberPre;
    public List<NumberGrid> BottomNumberGrid;
    private Vector2 initDropPos;
    private WeightRandom weightRandom;
    private int maxScore;
    public int curScore;
    public Text txtScore;
    public Text txtMaxScore;
    public bool isClickChuizi;
    public bool isClickDropArea;
    public NumberGrid item2048;
    public Text item2048_Text;
    public Text itemchuizi_count;
    public Canvas canvas;
    /// <summary>
    /// Index 0 counts 2048 items, spent by ItemDropEnd and granted by Revive. Index 1 counts piece
    /// changes, spent by SpwanHex.OnChangeClick.
    /// </summary>
    public int[] itemCount = {0,3};
    /// <summary>
    /// Counts the merges in the current chain so that each step plays a higher clip. ResetAllGrid
    /// clears it.
    /// </summary>
    private int mergeCount;
    /// <summary>
    /// True when the piece's tiles share a value. Only then is the main-merge tip shown, or moved
    /// by a swap.
    /// </summary>
    public bool isNumberEqual;
    /// <summary>
    /// Cells under the current piece, in the same order as BottomNumberGrid, but only when every
    /// tile found a free cell.
    /// </summary>
    public List<BottomGrid> curOverlapGrid = new List<BottomGrid>();
    private bool isShrinking;
    /// <summary>
    /// Filled by GetPutNumber and read by GetPutDirection, so GetPutNumber must run first.
    /// </summary>
    private List<GridDirectionType> allPutDirection;
    /// <summary>
    /// Degrees added on each 0.015 s tick of RotationDropGrid.
    /// </summary>
    private float rotSpeed = 6;
    private float rotAngle;
    /// <summary>
    /// Kept so that RotationDropGrid can stop itself once the half turn is done.
    /// </summary>
    private IEnumerator RotationDropGridCor;
    
    private void Awake()
    {
        // Loaded in Awake so the config is ready before Start reaches CreateBottomGrid, which
        // reads Common.GetRandomArray.
        TextAsset textasset = Resources.Load<TextAsset>("config/2048config");
        Common.Instance.LoadConfig(textasset.text);
    }

    void Start()
    {
        weightRandom = new WeightRandom();
        grid = new List<List<BottomGrid>>();
        // The board must exist before CreateBottomGrid, because both the spawn weights and the
        // piece shape read the cells.
        InitHexMap();
        CreateBottomGrid();
    }

    private void Update()
    {
        PlayMainMergeAnimation();
    }

    private void InitHexMap()
    {
        for (int i = 0; i < 7; i++)
        {
            // Rows 0 to 3 get i + 4 cells (4, 5, 6, 7), and rows 4 to 6 get 10 − i cells (6, 5,
            // 4).
            int num = i < 4 ? i + 4 : 10 - i;
            grid.Add(new List<BottomGrid>());
            for (int j = 0; j < num; j++)
            {
                BottomGrid bottomGrid = Instantiate(Hex, GameBg.transform).GetComponent<BottomGrid>();
                bottomGrid.gm=this;
                // x = Screen.width/2 − num·80 + 150·j + 40, and y = 600 + 135·i. For example, row
                // 0 with 4 cells starts at Screen.width/2 − 280 and steps 150 to the right.
                bottomGrid.transform.position = new Vector2(Screen.width / 2 - ((num * 160) / 2) + j * 150 + 40, 600 + (i * 135));
                bottomGrid.gx = j;
                bottomGrid.gy = i;
                grid[i].Add(bottomGrid);
            }
        }
    }

    /// <summary>
    /// count is the group size a merge needs: 3 right after a piece is placed, and 2 for the chain
    /// steps that AnimFunc starts.
    /// </summary>
    public void TestMerge(int count)
    {
        List<BottomGrid> resultArray = new List<BottomGrid>();
        // Chain checks first drop the main-merge mark on the overlap cells; a placement check
        // keeps the marks that the piece's mainMerge flags set.
        if (count != 3)
        {
            for (int i = 0; i < curOverlapGrid.Count; i++)
            {
                curOverlapGrid[i].SetMainMergeGrid(false);
            }
        }
        List<BottomGrid> mainTempArr = new List<BottomGrid>();
        List<BottomGrid> otherTempArr = new List<BottomGrid>();
        int mainArrIndex = 0;
        int otherArrIndex = 0;
        // Flood-fills from each overlap cell. If several groups qualify, the last one found wins,
        // kept apart by whether its start cell is the main merge cell.
        for (int i = 0; i < curOverlapGrid.Count; i++)
        {
            BottomGrid bg = curOverlapGrid[i];
            List<BottomGrid> tempArr = new List<BottomGrid>();
            CheckEqualValue(bg.Pos, tempArr);
            if (tempArr.Count >= count)
            {
                if (bg.isMainMergeGrid)
                {
                    mainTempArr = tempArr;
                    mainArrIndex = i;
                }
                else
                {
                    otherTempArr = tempArr;
                    otherArrIndex = i;
                }
            }
        }
        for (int i = 0; i < curOverlapGrid.Count; i++)
        {
            curOverlapGrid[i].SetMainMergeGrid(false);
        }

        // A group starting at the main cell is preferred. Otherwise the other group is used and
        // its start cell becomes the main cell.
        if (mainTempArr.Count != 0)
        {
            curOverlapGrid[mainArrIndex].SetMainMergeGrid(true);
            resultArray = mainTempArr;
        }
        else
        {
            curOverlapGrid[otherArrIndex].SetMainMergeGrid(true);
            resultArray = otherTempArr;
        }

        // An empty result means no group reached count, so the turn ends.
        if (resultArray.Count != 0)
        {
            // Chain steps 1 to 4 play clips 3 to 6, and any later step plays clip 7.
            mergeCount++;
            if (mergeCount==1)
            {
                GameRoot.instance.ChangeAndPlayAs(GameRoot.instance.Acs[3]);
            }else if (mergeCount==2)
            {
                GameRoot.instance.ChangeAndPlayAs(GameRoot.instance.Acs[4]);
            }else if (mergeCount==3)
            {
                GameRoot.instance.ChangeAndPlayAs(GameRoot.instance.Acs[5]);
            }else if (mergeCount==4)
            {
                GameRoot.instance.ChangeAndPlayAs(GameRoot.instance.Acs[6]);
            }else if (mergeCount>4)
            {
                GameRoot.instance.ChangeAndPlayAs(GameRoot.instance.Acs[7]);
            }
            // MergeGrid points every non-main cell toward the main cell before the merge
            // animations start.
            BottomGrid merge = MergeGrid(resultArray);
            for (int i = 0; i < resultArray.Count; i++)
            {
                resultArray[i].PlayMergeAnimation();
            }
            // The score and the value change wait in AnimFunc until the animations have run.
            StartCoroutine(AnimFunc(merge,resultArray));
        }
        else
        {
            ResetAllGrid();
            // True only when no cell passes isEmpty(), the same test a drop needs.
            if (isGameOver())
            {
                GameRoot.instance.ChangeAndPlayAs(GameRoot.instance.Acs[9]);
                GameRoot.instance.ChangePanel(Common.relivePanel);
            }
        }
    }

    /// <summary>
    /// Applies one merge after its animation. It either clears around a 2048 and ends the turn, or
    /// checks for a chained merge.
    /// </summary>
    private IEnumerator AnimFunc(BottomGrid result, List<BottomGrid> tempArray)
    {
        yield return new WaitForSeconds(0.682f);
        // Adds the main cell's value times 2 to the power of the group size. For example, three 8s
        // add 8·2³ = 64.
        curScore += result.GetNum()*(int)Mathf.Pow(2,tempArray.Count);
        ChangeScore();
        result.AddGridNumber();
        // A 2048 first removes only itself, then, 0.2 s later, scores and removes its neighbours,
        // and then ends the turn.
        if (result.GetNum() == 2048)
        {
            yield return new WaitForSeconds(0.2f);
            ClearNearby(new Vector2(result.gx,result.gy),true);
            yield return new WaitForSeconds(0.2f);
            ClearNearby(new Vector2(result.gx,result.gy));
            ResetAllGrid();
        }
        else
        {
            // Chain step: the grown cell may now match its neighbours, so only two are needed.
            TestMerge(2);
        }
    }
    /// <summary>
    /// Ends a turn: clears the chain count, merge flags and directions, keeps the tips on the cells
    /// just placed, spawns the next piece and unlocks dragging.
    /// </summary>
    public void ResetAllGrid()
    {
        mergeCount = 0;
        for (int i = 0; i < grid.Count; i++)
        {
            for (int j = 0; j < grid[i].Count; j++)
            {
                grid[i][j].SetMainMergeGrid(false);
                grid[i][j].SetMergeDirection(-1,-1);
                if (curOverlapGrid.IndexOf(grid[i][j])==-1)
                {
                    grid[i][j].setTipImageVisible(false);
                }
            }
        }

        curOverlapGrid=new List<BottomGrid>();
        CreateBottomGrid();
        spwanHex.isMergeComplete = false;
    }

    /// <summary>
    /// Runs on every piece release. It acts only when the 2048 item's image lies over a cell,
    /// occupied or not.
    /// </summary>
    public void ItemDropEnd()
    {
        BottomGrid bg=TestSingleGridOverlap(item2048,false);
        if (bg!=null)
        {
            bg.PutImageGrid();
            // The item is spent, and the area cleared, only when the cell then holds 2048.
            if (bg.GetNum()==2048)
            {
                itemCount[0]--;
                item2048_Text.text = "x" + itemCount[0];
                ClearNearby(new Vector2(bg.gx,bg.gy),true);
                StartCoroutine(itemDropEndAnim(bg));
            }
        }
    }

    /// <summary>
    /// After 0.2 s, scores the cell's value, then scores and removes its neighbours.
    /// </summary>
    IEnumerator itemDropEndAnim(BottomGrid temp)
    {
        yield return new WaitForSeconds(0.2f);
        curScore += temp.GetNum();
        ChangeScore();
        ClearNearby(new Vector2(temp.gx,temp.gy));
    }
    /// <summary>
    /// Returns the last cell in the list marked as main merge. Every other cell gets that cell's
    /// coordinates as its merge direction.
    /// </summary>
    public BottomGrid MergeGrid(List<BottomGrid> mergeArray)
    {
        BottomGrid merge=null;
        for (int i = 0; i < mergeArray.Count; i++)
        {
            BottomGrid bg = mergeArray[i];
            if (bg.isMainMergeGrid)
            {
                merge = bg;
            }
        }

        for (int i = 0; i < mergeArray.Count; i++)
        {
            if (!mergeArray[i].isMainMergeGrid)
            {
                mergeArray[i].SetMergeDirection(merge.gx,merge.gy);
            }
        }

        return merge;
    }
    /// <summary>
    /// Depth-first fill from point that collects into merge every connected cell holding the same
    /// non-zero value. The start cell is always added.
    /// </summary>
    public void CheckEqualValue(Vector2 point,List<BottomGrid> merge)
    {
        BottomGrid current = grid[(int) point.y][(int) point.x];
        List<Vector2> nearby  = current.GetNearbyPosition();
        if (merge.IndexOf(current)==-1)
        {
            merge.Add(current);
        }
        for (int i = 0; i < nearby.Count; i++)
        {
            Vector2 p = nearby[i];
            // Skips positions outside the board and cells already collected. The collected check
            // stops the recursion from looping between neighbours.
            if (p.y >= 0 && p.y < grid.Count && p.x >= 0 && p.x < grid[(int)p.y].Count && merge.IndexOf(grid[(int)p.y][(int)p.x])==-1)
            {
                if (isEqual(current,grid[(int)p.y][(int)p.x]))
                {
                    // Each cell found records the coordinates of the cell it was reached from as
                    // its merge direction.
                    grid[(int)p.y][(int)p.x].SetMergeDirection(point.x,point.y);
                    CheckEqualValue(p,merge);
                }
            }
        }
    }

    /// <summary>
    /// Builds the next piece. Spawn weights come from the largest value on the board, and the shape
    /// comes from the adjacent cells that pass isEmpty().
    /// </summary>
    public void CreateBottomGrid()
    {
        // 0 on an empty board, otherwise the largest value on any cell.
        int curMaxNumber = GetCurMaxNumber();
        List<RandomValueAndWeight> randomArray = Common.Instance.GetRandomArray(curMaxNumber);
        List<int> randomValue = new List<int>();
        List<int> randomWeight =new List<int>();
        for (int i = 0; i < randomArray.Count; i++)
        {
            RandomValueAndWeight rvaw = randomArray[i];
            randomValue.Add(rvaw.value);
            randomWeight.Add(rvaw.weight);
        }

        weightRandom.InitWeight(randomValue, randomWeight);
        
        int putNumber = GetPutNumber();
        int direction = GetPutDirection(putNumber);
        BottomNumberGrid=new List<NumberGrid>();
        isNumberEqual = false;
        
        
        // A single tile uses prefab 0. For pairs, direction 0 maps to prefab 2, direction 2 to
        // prefab 1, and direction 4 to prefab 3.
        int result = 0;
        if (putNumber<=1)
        {
            result = 0;
        }else
        {
            if (direction == 0)
            {
                result = 2;
            }
            else if (direction == 2)
            {
                result = 1;
            }
            else if (direction == 4)
            {
                result = 3;
            }

        }
       
        GameObject obj = Instantiate(BottomNumberPre[result],canvas.transform);
        gridImg = obj.transform;
        
        obj.transform.position = spwanHex.BottomGridPos.position;
        spwanHex.img = obj;
        spwanHex.init(this);
        for (int i = 0; i < obj.transform.childCount; i++)
        {
            // Weighted draw: a uniform value scaled to the total weight picks the entry whose
            // weight range contains it.
            float v = Random.Range(0f, 1f) * weightRandom.GetMaxRandomValue();
            NumberGrid ng = obj.transform.GetChild(i).GetComponent<NumberGrid>();
            ng.Init(weightRandom.GetElementByRandomValue((int) v).key);
            // Each tile is compared with the first, so with two tiles this is true exactly when
            // they match.
            if (BottomNumberGrid.Count>=1)
            {
                isNumberEqual = BottomNumberGrid[0].NumValue==ng.NumValue;
            }
            BottomNumberGrid.Add(ng);
        }
        // The first tile starts as the main merge tile. Its tip shows only when the values match.
        ShowMainMergeTip(BottomNumberGrid[0].MergeImg.gameObject,isNumberEqual);
        BottomNumberGrid[0].mainMerge = true;
    }

    public void ShowMainMergeTip(GameObject merge,bool b)
    {
        merge.SetActive(b);
        mainMerge = merge.GetComponent<Image>();
    }

    /// <summary>
    /// Called every frame. It pulses the active merge tip between about 1 and 1.1 in scale, at 0.1
    /// per second, so each half cycle takes about one second.
    /// </summary>
    public void PlayMainMergeAnimation()
    {
        if (!mainMerge)
        {
            return;
        }
        if (mainMerge.gameObject.activeInHierarchy)
        {
            // The direction switches on x alone, because all three axes change together.
            if (mainMerge.transform.localScale.x > 1.1f && !isShrinking)
            {
                isShrinking = true;
                
            }else if (mainMerge.transform.localScale.x <1 && isShrinking)
            {
                isShrinking = false;
            }

            if (isShrinking==false)
            {
                mainMerge.transform.localScale+=Vector3.one*Time.deltaTime*0.1f;
            }else if (isShrinking==true)
            {
                mainMerge.transform.localScale-=Vector3.one*Time.deltaTime*0.1f;
            }
            
        }
    }
    public int GetPutNumber()
    {
        allPutDirection=GetEmptyPairDirections();
        //GetPutNumber和GetPutDirection这两个函数作用是随机决定为盘面添加一个合并单元还是集中添加两个合并单元，
        //当没有互相连接的BottomGrid时只产生一个合并单元，
        //随机生成一个大于0的浮点数小于100转换为整数对4取余如果小于等于0就只生成一个合并单元，总的来说生成两个合并单元的概率只有75%，生成一个单元的概率为25%
        if (allPutDirection.Count==0)
        {
            return 1;
        }
        
        // For example, 0.37 becomes 37, and 37 % 4 = 1, so two tiles. A value of 0.52 becomes 52,
        // and 52 % 4 = 0, so one tile.
        int num=(int) (Random.Range(0f, 1f)*100)%4;
        if (num<=0)
        {
            return 1;
        }

        return 2;
    }

    /// <summary>
    /// Returns 0 for one tile. Otherwise it picks a recorded free pair at random and returns its
    /// direction: 0, 2 or 4.
    /// </summary>
    public int GetPutDirection(int count)
    {
        if (count==1)
        {
            return 0;
        }
        // An index drawn evenly from 0..n−1 (the upper bound is exclusive).
        int index=Random.Range(0, allPutDirection.Count);
        return allPutDirection[index].direction;
    }
    
    
    /// <summary>
    /// Adds one entry per neighbour pair where both cells pass isEmpty(). Repeated entries
    /// weight the random pick in GetPutDirection.
    /// </summary>
    public List<GridDirectionType> GetEmptyPairDirections()
    {
        List<GridDirectionType> result = new List<GridDirectionType>();
        for (int i = 0; i < grid.Count; i++)
        {
            for (int j = 0; j < grid[i].Count; j++)
            {
                BottomGrid bg = grid[i][j];
                if (bg.isEmpty())
                {
                    List<Vector2> nearBy = bg.GetNearbyPosition();
                    for (int k = 0; k < nearBy.Count; k++)
                    {
                        Vector2 pos = nearBy[k];
                        // Neighbour positions can fall off the board edge, so they are
                        // bounds-checked before indexing.
                        if ((int)pos.y >= 0 && (int)pos.y < grid.Count && (int)pos.x >= 0 && (int)pos.x < grid[(int)pos.y].Count) 
                        {
                            if (grid[(int)pos.y][(int)pos.x].isEmpty())
                            {
                                // k is the neighbour's index in GetNearbyPosition's list, and
                                // GetGridDirection maps it to one of three directions.
                                result.Add(new GridDirectionType(GetGridDirection(k)));
                            }
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Maps neighbour indexes 0 and 5 to 2, 2 and 3 to 4, and 1 and 4 to 0. Any other index gives
    /// 0.
    /// </summary>
    public int GetGridDirection(int index)
    {
        int result = 0;
        if (index==0 || index==5)
        {
            result = 2;
        }else if (index==2 || index==3)
        {
            result = 4;
        }else if (index==4 || index==1)
        {
            result = 0;
        }

        return result;
    }
    /// <summary>
    /// Rebuilds curOverlapGrid during a drag. A tile over no free cell adds nothing, so the list is
    /// shorter than the piece.
    /// </summary>
    public void TestOverlap()
    {
        curOverlapGrid = new List<BottomGrid>();
        for (int i = 0; i < BottomNumberGrid.Count; i++)
        {
            BottomGrid bg=TestSingleGridOverlap(BottomNumberGrid[i]);
            if (bg!=null)
            {
                curOverlapGrid.Add(bg);
            }
        }

        // Each TestSingleGridOverlap call hides every tip, so tips are shown again only after all
        // tiles are tested.
        for (int i = 0; i < curOverlapGrid.Count; i++)
        {
            curOverlapGrid[i].setTipImageVisible(true);
        }
    }

    /// <summary>
    /// Returns the last cell whose overlap test matches the tile's probe point. With
    /// isCheckNumberGrid false, occupied cells also count.
    /// </summary>
    public BottomGrid TestSingleGridOverlap(NumberGrid numGrid,bool isCheckNumberGrid=true)
    {
        BottomGrid result = null;
        for (int i = 0; i < grid.Count; i++)
        {
            for (int j = 0; j < grid[i].Count; j++)
            {
                BottomGrid bottomGrid = grid[i][j];
                // Clears the tip on every cell, so only the current match keeps a preview.
                bottomGrid.setTipImageVisible(false);
                Vector2 pos = numGrid.NumImage.transform.position;
                // The probe point is the image position moved left and down by half its rect size.
                pos.x -= numGrid.NumImage.GetComponent<RectTransform>().rect.width/2;
                pos.y -= numGrid.NumImage.GetComponent<RectTransform>().rect.height/2;
                
                if (bottomGrid.TestOverlap(pos))
                {
                    if (bottomGrid.isEmpty() || !isCheckNumberGrid)
                    {
                        bottomGrid.SetTipImage(numGrid.NumValue);
                        result = bottomGrid;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// 0 means empty, and an empty cell never matches, even another empty one.
    /// </summary>
    public bool isEqual(BottomGrid grid1,BottomGrid grid2)
    {
        int num1 = grid1.GetNum();
        int num2 = grid2.GetNum();
        if (num1==0 || num2 == 0)
        {
            return false;
        }
        return num1 == num2;
    }
    /// <summary>
    /// Swaps the two tiles' values and main flags, then turns the piece. It needs at least two
    /// tiles.
    /// </summary>
    public void OnDropAreaClick()
    {
        if (BottomNumberGrid.Count<2)
        {
            return;
        }

        // isClickDropArea blocks a second swap until RotationDropGrid finishes.
        if (!isClickDropArea)
        {
            isClickDropArea = true;
            int num1temp = BottomNumberGrid[0].NumValue;
            int num2temp = BottomNumberGrid[1].NumValue;
            BottomNumberGrid[0].NumValue = num2temp;
            BottomNumberGrid[0].mainMerge = !BottomNumberGrid[0].mainMerge;
            BottomNumberGrid[1].NumValue = num1temp;
            BottomNumberGrid[1].mainMerge = !BottomNumberGrid[1].mainMerge;
            
            // The merge tip follows the main flag only when the values match; otherwise it stays
            // hidden.
            if (isNumberEqual)
            {
                for (int i = 0; i < BottomNumberGrid.Count; i++)
                {
                    BottomNumberGrid[i].MergeImg.gameObject.SetActive(BottomNumberGrid[i].mainMerge);
                    if (BottomNumberGrid[i].mainMerge)
                    {
                        mainMerge = BottomNumberGrid[i].MergeImg;
                    }
                    
                }
            }
         
            RotationDropGridCor = RotationDropGrid();
            StartCoroutine(RotationDropGridCor);
           
           
        }
    }

    /// <summary>
    /// Every 0.015 s it adds 6°. Thirty ticks reach 180, and the next tick adds 180° more at once,
    /// resets the angle, unlocks swapping and stops.
    /// </summary>
    IEnumerator RotationDropGrid()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.015f);
            if (rotAngle >= 180)
            {
                isClickDropArea = false;
                rotAngle = 0;
                gridImg.transform.localEulerAngles += new Vector3(0,0,180);
                if (RotationDropGridCor != null)
                {
                    StopCoroutine(RotationDropGridCor);
                }
            }else if (rotAngle <= 180)
            {
                rotAngle += rotSpeed;
                gridImg.transform.localEulerAngles += new Vector3(0,0,rotSpeed);
            }
            // Redraws each tile from its swapped value and tweens it with DOTween toward z = 359
            // over one second.
            for (int i = 0; i < BottomNumberGrid.Count; i++)
            {
                BottomNumberGrid[i].SetImage(BottomNumberGrid[i].NumValue);
                BottomNumberGrid[i].transform.DORotate(new Vector3(0,0,359),1f);
            }

            if (gridImg.transform.rotation.z>360)
            {
                gridImg.transform.rotation=Quaternion.identity;
            }
        }
    }

    public int GetCurMaxNumber()
    {
        int max = 0;
        for (int i = 0; i < grid.Count; i++)
        {
            for (int j = 0; j < grid[i].Count; j++)
            {
                if (grid[i][j].GetNum()>max)
                {
                    max = grid[i][j].GetNum();
                }
            }
        }

        return max;
    }

    /// <summary>
    /// With isPlayAnim true, only the centre cell is removed. With false, each on-board neighbour's
    /// value is added to the score and the neighbour is removed, then the centre is removed.
    /// </summary>
    public void ClearNearby(Vector2 point,bool isPlayAnim=false)
    {
        BottomGrid current = grid[(int)point.y][(int)point.x];
        List<Vector2> nearby  = current.GetNearbyPosition();
        for (int i = 0; i < nearby.Count; i++)
        {
            Vector2 p = nearby[i];
            if (p.y >= 0 && p.y < grid.Count && p.x >= 0 && p.x < grid[(int)p.y].Count)
            {
                BottomGrid bg = grid[(int)p.y][(int)p.x];
                if (!isPlayAnim)
                {
                    curScore += bg.GetNum();
                    ChangeScore();
                    bg.Remove();
                }
                
            }
        }
        current.Remove();
    }

    public bool isGameOver()
    {
        for (int i = 0; i < grid.Count; i++)
        {
            for (int j = 0; j < grid[i].Count; j++)
            {
                if (grid[i][j].isEmpty())
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// A new best also plays clip 10 and rewrites the best-score label.
    /// </summary>
    public void ChangeScore()
    {
        txtScore.text = curScore.ToString();
        if (curScore > maxScore)
        {
            maxScore = curScore;
            GameRoot.instance.ChangeAndPlayAs(GameRoot.instance.Acs[10]);
            txtMaxScore.text = "最高分:" + maxScore;
        }
    }

    /// <summary>
    /// Picks one random cell that fails isEmpty() and puts a 2048 there. If it holds 2048,
    /// a 2048 item is granted and its neighbours are cleared. At least one such cell must exist.
    /// </summary>
    public void Revive()
    {
        List<Vector2> tempArray=new List<Vector2>();
        for (int i = 0; i < grid.Count; i++)
        {
            for (int j = 0; j < grid[i].Count; j++)
            {
                if (!grid[i][j].isEmpty())
                {
                    // Stored as (row, column), so it is read back below as grid[x][y].
                    tempArray.Add(new Vector2(i,j));
                }
            }
        }

        Vector2[] reviveArray = new Vector2[1];
        for (int i = 0; i < 1; i++)
        {
            Vector2 temp=tempArray[Random.Range(0,tempArray.Count)];
            for (int j = 0; j < reviveArray.Length; j++)
            {
                if(reviveArray[j]!=temp)
                {
                    reviveArray[i]=temp;
                    break;
                }
            }
        }

        for (int i = 0; i < reviveArray.Length; i++)
        {
            BottomGrid bg=grid[(int)reviveArray[i].x][(int)reviveArray[i].y];
            bg.SetTipImage(2048);
            bg.PutImageGrid();
            if (bg.GetNum()==2048)
            {
                itemCount[0]++;
                item2048_Text.text = "x" + itemCount[0];
                ClearNearby(new Vector2(bg.gx,bg.gy),true);
                StartCoroutine(itemDropEndAnim(bg));
            }
        }
    }
}
