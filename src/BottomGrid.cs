/*
 * Represents one cell of the board. It owns an optional number tile, a translucent preview tip and
 * a merge link, mx/my, that points at another cell in gm.grid. A number is first previewed with
 * SetTipImage, then shown as a tile with PutImageGrid, and GetNum and isEmpty report the tile only
 * while it is fully opaque. During a merge, GetMovePath follows each cell's mx/my chain. Cells
 * that are not the main merge cell fly an effect toward their target in PlayAnimation, fade out
 * and end in Remove.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BottomGrid : MonoBehaviour {
	private RectTransform imgRect;
	public GameManager gm;
	public int gx;
	public int gy;
	/// <summary>
	/// Coordinates of the cell this one merges into, read as gm.grid[my][mx]. A value of -1 in
	/// either means there is no link.
	/// </summary>
	public int mx = -1;
	public int my = -1;
	public int showNum;
	public NumberGrid numberGrid;
	public Image showTip;
	public bool isMainMergeGrid;
	/// <summary>
	/// Holds the running merge coroutine so that PlayAnimation can stop itself once its steps are
	/// done.
	/// </summary>
	private IEnumerator funCor;
	public Vector2 Pos
    {
        get { return new Vector2(gx, gy); }
    }
	// Use this for initialization
	void Start () {
		// TestOverlap reads imgRect, so it needs Start to have run first.
		imgRect = GetComponent<RectTransform>();
	}
    
	public void SetTipImage(int num)
    {
        // When the same number is already previewed, the existing tip object is kept and nothing
        // is reloaded.
        if (showNum != num)
        {
            showNum = num;
            // The old tip is destroyed before a new one is made, so the cell keeps a single tip
            // child.
            if (showTip != null && showTip.transform.parent != null)
            {
                Destroy(showTip.gameObject);
            }
            var obj = Instantiate(Resources.Load<GameObject>("prefab/showTip"), transform);
            showTip = obj.GetComponent<Image>();

            showTip.sprite = Resources.Load<Sprite>("2048game/2048_" + num);
            showTip.enabled = true;
        }
    }
    public void PutImageGrid()
    {
        setTipImageVisible(false);
        if (numberGrid==null)
        {
            var obj = Resources.Load<GameObject>("prefab/4");
            numberGrid = Instantiate(obj, transform).GetComponentInChildren<NumberGrid>();
            
            numberGrid.transform.localPosition = new Vector3(-7.46f, -1.63f, 0);
            numberGrid.Init(showNum);
        }
        else
        {
            numberGrid.gameObject.SetActive(true);
            numberGrid.SetImage(showNum);
            numberGrid.SetAlpha(1f);
            
        }
        // This runs on both the create and the reuse path, so a reused tile that was scaled comes
        // back at full size.
        numberGrid.transform.parent.localScale = Vector3.one;
        
    }
    public void AddGridNumber()
    {
        // Doubles the value with a left shift, for example 8 << 1 = 16.
        var num = numberGrid.NumValue << 1;
        numberGrid.SetImage(num);
    }
    public List<Vector2> GetNearbyPosition()
    {
        var l = new List<Vector2>();
        // Returns six neighbours: the two in the row above, the left and right cells, and the two
        // in the row below. Which columns count as the upper and lower pairs shifts with the row.
        // Cell (2,1) gets (1,0),(2,0) above and (2,2),(3,2) below, while cell (2,5) gets
        // (2,4),(3,4) above and (1,6),(2,6) below. There are no bounds checks, so results can be
        // negative or off the board.
        l.Add(new Vector2(gy < 4 ? gx - 1 : gx, gy - 1));
        l.Add(new Vector2(gy < 4 ? gx : gx + 1, gy - 1));
        l.Add(new Vector2(gx - 1, gy));
        l.Add(new Vector2(gx + 1, gy));
        l.Add(new Vector2(gy < 3 ? gx : gx - 1, gy + 1));
        l.Add(new Vector2(gy < 3 ? gx + 1 : gx, gy + 1));
        return l;
    }
    public void SetMergeDirection(float x, float y)
    {
        mx = (int)x;
        my = (int)y;
    }
    public bool isEmpty()
    {
        // A tile that is hidden or partly faded counts as empty, so a tile fading in PlayAnimation
        // already reads as 0 in GetNum.
        return numberGrid == null ||
                    !numberGrid.gameObject.activeInHierarchy ||
                    numberGrid.NumImage.color.a != 1;
    }
    public void SetMainMergeGrid(bool b)
    {
        isMainMergeGrid = b;
    }
    public int GetNum()
    {
        return isEmpty() ? 0 : numberGrid.NumValue;
    }
    public bool TestOverlap(Vector2 pos)
    {
        float myX = pos.x;
        float myY = pos.y;

        // The hit box reaches 40% of the rect's width and height on each side of the cell's
        // position. With a width of 100, a point must be within 40 units in x.
        float w = imgRect.rect.width * 0.4f;
        float h = imgRect.rect.height * 0.4f;

        float x = Mathf.Abs(transform.position.x - myX);
        float y = Mathf.Abs(transform.position.y - myY);

        if (x <= w && y <= h)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public void setTipImageVisible(bool b)
    {
        if(showTip != null)
        {
            showTip.gameObject.SetActive(b);
            // Alpha is set to 0.4 whether showing or hiding, so a shown tip is always translucent.
            showTip.color = new Color(showTip.color.r, showTip.color.g, showTip.color.b, 0.4f);
        }
    }
    public void setGridVisible(bool b)
    {
        if(numberGrid != null)
            numberGrid.gameObject.SetActive(b);
    }
    public void Remove()
    {
        // Does nothing on a cell that never had a tile; a faded or hidden tile is still hidden and
        // reset. Clearing mx/my ends any merge path at this cell.
        if (numberGrid == null) return;
        mx = -1;
        my = -1;
        numberGrid.NumValue = 0;
        numberGrid.gameObject.SetActive(false);
        numberGrid.SetAlpha(1);
    }
    public void MoveAnimation()
    {
        GetMovePath();
    }
    public List<Vector2> GetMovePath()
    {
        var l = new List<Vector2>();
        // The walk starts at the target cell, and each step adds that cell's own link before
        // moving on. The target itself is never added, and the walk ends at the first cell whose
        // link is -1.
        if (my == -1 || mx == -1) return l;
        var p = gm.grid[my][mx];
        while (p.mx != -1 && p.my != -1)
        {
            l.Add(new Vector2(p.mx, p.my));
            p = gm.grid[p.my][p.mx];
        }
        return l;
    }
    public void PlayMergeAnimation()
    {
        // The main merge cell keeps its tile. Every other cell zeroes its value at once and
        // animates toward gm.grid[my][mx].
        if (isMainMergeGrid) return;
        numberGrid.NumValue = 0;
        var endPos = gm.grid[my][mx];
        float x = endPos.transform.position.x - transform.position.x;
        float y = endPos.transform.position.y - transform.position.y;
        float distance = Vector2.Distance(endPos.transform.position,transform.position);
        // The distance is split into 40 steps, matching the coroutine stopping when count reaches
        // 40.
        var speed = distance / 40;
        var alpha = 0.025f;
        // Atan2 gives radians, and the rotation below converts them to degrees. A target straight
        // above gives π/2, which becomes 90.
        var angle =  Mathf.Atan2(y, x);
        var mergeAnima = Instantiate(Resources.Load<GameObject>("prefab/hebing"), gm.canvas.transform).GetComponent<Image>();
      
        int count = 0;
        
        funCor = PlayAnimation(count, mergeAnima, angle, speed, alpha);
        mergeAnima.sprite = Resources.Load<Sprite>("2048game/2048_hebing");
        mergeAnima.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, 0.5f);
        mergeAnima.transform.position = new Vector3(transform.position.x + 70,transform.position.y + 77.5f,0);
        mergeAnima.transform.localEulerAngles = new Vector3(0, 0, angle / Mathf.PI * 180);
        StartCoroutine(funCor);
    }
    public void PlayBoomAnimation(string animName)
    {

    }
    IEnumerator PlayAnimation(int count,Image mergeAnima,float angle,float speed,float alpha)
    {

        while (true)
        {
            if (count >= 40)
            {
                Remove();
                Destroy(mergeAnima.gameObject);
                if (funCor != null)
                {
                    StopCoroutine(funCor);
                }
            }
            else
            {
                
                count++;
                mergeAnima.transform.position += new Vector3((float)(System.Math.Cos(angle) * speed), (float)(System.Math.Sin(angle) * speed), 0);

                // Forty steps of 0.025 lower the tile's alpha by 1 in total and the effect's by
                // 0.75 (40 × 0.01875).
                numberGrid.ChangeAlpha(alpha * -1);
           
                mergeAnima.color -= new Color(0, 0, 0, alpha * 0.75f);
            }
            // WaitForSeconds waits at least one frame, so the 40 steps take at least 40 frames.
            yield return new WaitForSeconds(0.001f);
        }
    }
}
