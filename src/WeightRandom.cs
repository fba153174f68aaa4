/*
 * Picks an item by weight. InitWeight turns parallel key and weight lists into WeightElements with
 * back-to-back half-open ranges, and GetMaxRandomValue gives their total. GetElementByRandomValue
 * maps a caller's random number in [0, total) back to its element. RandomValueAndWeight and
 * GridDirectionType are plain data holders.
 */
using System.Collections.Generic;
using UnityEngine;

// 每一个i的对应value区间 [a,b)
public class WeightRandom
{
    private List<WeightElement> weightElements;

    public void InitWeight(List<int> keys, List<int> weights)
    {

        // Invalid input returns without touching weightElements, so any earlier ranges stay in
        // use.
        if(keys == null || weights == null || keys.Count != weights.Count)
        {
            return;
        }
        weightElements = new List<WeightElement>();
        for (int i = 0; i < keys.Count;i++)
        {
            weightElements.Add(new WeightElement(keys[i], weights[i]));
        }
        RangeWeightElements();
    }

    private void RangeWeightElements()
    {
        
        if(weightElements.Count == 0)
        {
            return;
        }
        // Each range starts where the previous one ends. Weights 3, 5 and 2 give [0,3), [3,8) and
        // [8,10).
        WeightElement firstElement = weightElements[0];
        firstElement.SetThresholdLow(0);
        firstElement.SetThresHoldHigh(firstElement.weight);
        for (int i = 1; i < weightElements.Count; i++)
        {
            WeightElement currentElement = weightElements[i];
            WeightElement preElement = weightElements[i-1];
            currentElement.SetThresholdLow(preElement.thresHoldHigh);
            currentElement.SetThresHoldHigh(currentElement.thresHoldLow + currentElement.weight);
        }
    }

    public WeightElement GetElementByRandomValue(int rv)
    {
        // With the ranges above, rv 8 returns the third element, and an rv outside [0,10) returns
        // null. This needs InitWeight to have built the list.
        for (int i = 0; i < weightElements.Count;i++)
        {
            if(rv>=weightElements[i].thresHoldLow&&rv<weightElements[i].thresHoldHigh)
            {
                return weightElements[i];
            }
        }
        return null;
    }

    public int GetMaxRandomValue()
    {
        if(weightElements == null || weightElements.Count == 0)
        {
            return 0;
        }
        // The last high threshold is the sum of all the weights, which is 10 in the example.
        return weightElements[weightElements.Count - 1].thresHoldHigh;
    }
}

public class WeightElement
{
    public int key;
    public int weight;
    public int thresHoldLow;   // 最小阈值
    public int thresHoldHigh; // 最高阈值


    /// <summary>
    /// An element with weight 0 gets an empty range, low equal to high, so it is never picked.
    /// </summary>
    public WeightElement(int k = 0, int w = 0)
    {
        // If the weight is 0, both fields stay 0; key 0 is a valid key.
        if (w == 0) return;
        key = k;
        weight = w;
    }

    public void SetThresholdLow(int tl)
    {
        thresHoldLow = tl;
    }

    public void SetThresHoldHigh(int th)
    {
        thresHoldHigh = th;
    }

    public override string ToString()
    {
        return string.Format("key:{0}, weight:{1}, low:{2}, height:{3}", key, weight, thresHoldLow, thresHoldHigh);
    }
}
public class RandomValueAndWeight
{
    public int value;
    public int weight;
    public RandomValueAndWeight(int v ,int w)
    { value = v;
        weight = w;
    }
}
public class GridDirectionType
{
    public int direction;

    public GridDirectionType(int dir)
    {
        direction = dir;
    }
}
