/*
 * Shows one numbered tile of a piece: it stores the value and loads the sprite named after it.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberGrid : MonoBehaviour
{
    public int NumValue;
    public Image NumImage;
    public bool mainMerge;
    public Image MergeImg;

    public void Init(int num)
    {
        SetImage(num);
    }
    public void SetImage(int num)
    {
        NumValue = num;
        NumImage.sprite = Resources.Load<Sprite>("2048game/2048_"+num);
    }

    public bool isEqual(int Num)
    {
        return NumValue == Num;
    }

    /// <summary>
    /// A left shift by one doubles the value, so 1024 becomes 2048, and the sprite is reloaded.
    /// </summary>
    public void AddNumberValue()
    {
        NumValue = NumValue << 1;
        SetImage(NumValue);
    }

    public void ChangeAlpha(float num)
    {
        // Adds num to the current alpha, where SetAlpha replaces it.
        NumImage.color = NumImage.color+new Color(0, 0, 0, num);
    }
    public void SetAlpha(float num)
    {
        NumImage.color = new Color(NumImage.color.r, NumImage.color.g, NumImage.color.b, num);
    }
}
