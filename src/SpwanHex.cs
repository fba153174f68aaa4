/*
 * Handles input for the current piece. A press starts a drag, the drag moves the piece 150 units
 * above the pointer while GameManager previews the cells under it, and the release snaps the piece
 * back. A press released within 0.15 s counts as a tap and swaps or turns the tiles. A longer drag
 * places the piece only if every tile sits over a free cell, then hands off to TestMerge(3).
 * isMergeComplete blocks new drags until GameManager.ResetAllGrid clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SpwanHex : MonoBehaviour
{
    public GameManager gm;
    public Image spwan;
    public Transform spwanPar;
    public GameObject img;
    public Transform BottomGridPos;
    public GameObject ChangeBtn;
    public Text ChangeCount;

    private Vector3 offset;
    private RectTransform rt;
    private Vector3 pos;
    private float pressTime;
    public bool isPressDrop;
    public bool isMergeComplete;

    void Start()
    {
        // Turns spwanPar by 1° every frame for as long as this object runs.
        StartCoroutine(LoopRotate());
        Common.Instance.AddTriggersListener(ChangeBtn, EventTriggerType.PointerClick, OnChangeClick);
    }

    /// <summary>
    /// Called for each new piece, because each piece is a new object that needs its own listeners
    /// and rest position.
    /// </summary>
    public void init(GameManager gameManager)
    {
        gm = gameManager;
        rt = img.GetComponent<RectTransform>();
        pos = rt.position;
        Common.Instance.AddTriggersListener(img, EventTriggerType.PointerDown, DropAreaStart);
        Common.Instance.AddTriggersListener(img, EventTriggerType.Drag, DropAreaMove);
        Common.Instance.AddTriggersListener(img, EventTriggerType.PointerUp, DropAreaEnd);
    }

    IEnumerator LoopRotate()
    {
        while (true)
        {
            yield return null;
            spwanPar.transform.localEulerAngles -= Vector3.forward;
        }
    }

    /// <summary>
    /// Spends one change and replaces the piece with a freshly drawn one.
    /// </summary>
    public void OnChangeClick(BaseEventData data)
    {
        if (gm.itemCount[1]<=0)
        {
            return;
        }

        gm.itemCount[1]--;
        ChangeCount.text = "x" + gm.itemCount[1];
        for (int i = 0; i < gm.BottomNumberGrid.Count; i++)
        {
            Destroy(gm.BottomNumberGrid[i].gameObject);
        }

        Destroy(img);
        gm.CreateBottomGrid();
    }

    private void RotateHex(BaseEventData data)
    {
    }

    void DropAreaStart(BaseEventData data)
    {
        // No dragging while a merge resolves or while the piece is turning.
        if (isMergeComplete)
        {
            return;
        }

        if (gm.isClickDropArea)
        {
            return;
        }
        isPressDrop = true;
        gm.isClickChuizi = false;
        pressTime = Time.time;
        spwan.raycastTarget = false;
        Vector3 globalMousePos;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt,
                data.currentInputModule.input.mousePosition, null, out globalMousePos))
        {
            // Keeps the offset between the pointer and the piece, so the piece does not jump under
            // the pointer.
            offset = rt.position - globalMousePos;
        }
    }

    void DropAreaEnd(BaseEventData data)
    {
        GameRoot.instance.ChangeAndPlayAs(GameRoot.instance.Acs[2]);
        spwan.raycastTarget = true;
        PutNumberDropEnd(data);
        gm.ItemDropEnd();
    }
    void DropAreaMove(BaseEventData data)
    {
        if (isPressDrop)
        {
            gm.TestOverlap();
            // The tip is hidden while dragging, and PutNumberDropEnd decides whether to show it
            // again.
            gm.mainMerge.gameObject.SetActive(false);
        }
        else
        {
            return;
        }
        Vector3 globalMousePos;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt,
                data.currentInputModule.input.mousePosition, null, out globalMousePos))
        {
            rt.position = offset + globalMousePos + Vector3.up*150;
        }
    }

    public void PutNumberDropEnd(BaseEventData data)
    {
        if (isMergeComplete || !isPressDrop)
        {
            return;
        }

        isPressDrop = false;
        img.transform.position = BottomGridPos.position;
        // The tip returns only if the values match and the piece was not fully placed.
        gm.mainMerge.gameObject.SetActive(gm.isNumberEqual && gm.curOverlapGrid.Count != gm.BottomNumberGrid.Count);
        if ((Time.time - pressTime) <= 0.15f)
        {
            gm.OnDropAreaClick();
        }
        else if (gm.curOverlapGrid.Count == gm.BottomNumberGrid.Count)
        {
            isMergeComplete = true;
            for (int i = 0; i < gm.curOverlapGrid.Count; i++)
            {
                gm.curOverlapGrid[i].PutImageGrid();
                gm.curOverlapGrid[i].SetMainMergeGrid(gm.BottomNumberGrid[i].mainMerge);
            }

            for (int i = 0; i < gm.BottomNumberGrid.Count; i++)
            {
                Destroy(gm.BottomNumberGrid[i].gameObject);
            }
            
            // Destroy takes effect at the end of the frame, so img can still be used on the lines
            // below.
            Destroy(img);
            gm.TestMerge(3);
            img.transform.rotation=Quaternion.identity;
        }
    }
}
