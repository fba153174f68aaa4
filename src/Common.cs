/*
 * Holds shared game helpers behind a lazily created singleton. These are panel name constants, a
 * weighted value table loaded from comma-separated text, and a helper that attaches EventTrigger
 * callbacks to UI objects. LoadConfig must run before GetRandomArray, which reads the table
 * LoadConfig fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;

using UnityEngine.EventSystems;

public class Common
{
    private static Common _instance;
    public static Common Instance
    {
        get
        {
            if (_instance == null)
                _instance = new Common();
            return _instance;
        }
    }
    public const string StartPanel = "StartPanel";
    public const string PausePanel = "PausePanel";
    public const string rankingPanel = "rankingPanel";
    public const string SettingPanel = "SettingPanel";
    public const string relivePanel = "relivePanel";
    public const string helpPanel = "helpPanel";
    public const string resultPanel = "resultPanel";

    public const string MoneyPanel0 = "MoneyPanel0";
    public const string MoneyPanel1 = "MoneyPanel1";
    public const string MoneyPanel2 = "MoneyPanel2";
    
    /// <summary>
    /// Maps each key to its value and weight pairs. After LoadConfig, the lists for keys 2, 4, 8…
    /// are sorted by ascending weight.
    /// </summary>
    private Dictionary<int, List<RandomValueAndWeight>> valueArray = new Dictionary<int, List<RandomValueAndWeight>>();
    public void LoadConfig(string text)
    {

        // Splitting on both \r and \n leaves empty entries in CRLF text; these fail the
        // cells.Length check and are skipped. The loop skips the first line as a header and the
        // last piece after the final break.
        string[] lines = text.Split(new char[] { '\r', '\n' });
        int keyCount = 0;
        for (int i = 1; i < lines.Length - 1; i++)
        {
            string[] cells = lines[i].Split(new char[] { ',' });
            if (cells.Length > 1)
            {
                // Column 0 is ignored, and columns 1 to 3 are key, value and weight. A row ending
                // ",2,4,30" adds (4,30) under key 2. Cells that are not numbers make int.Parse
                // throw.
                int key = int.Parse(cells[1]);
                int v = int.Parse(cells[2]);
                int w = int.Parse(cells[3]);
                // Repeated calls append to the existing lists, and keyCount counts only the keys
                // that are new in this call.
                if (valueArray.ContainsKey(key))
                {
                    valueArray[key].Add(new RandomValueAndWeight(v,w));
                }
                else
                {
                    var l = new List<RandomValueAndWeight>();
                    l.Add(new RandomValueAndWeight(v, w));
                    valueArray.Add(key, l);
                    keyCount++;
                }
            }
        }
        // Visits keys 2, 4, 8… once per distinct key. If a power of two is absent, sortKey stops
        // advancing and the remaining passes do nothing.
        int sortKey = 2;
        for (int j = 0; j < keyCount; j++)
        {
            if (valueArray.ContainsKey(sortKey))
            {
                valueArray[sortKey].Sort((a,b)=> { return a.weight.CompareTo(b.weight); });
                sortKey <<= 1;
            }
        }
    }
    public List<RandomValueAndWeight> GetRandomArray(int key)
    {
        // Throws KeyNotFoundException for a key the config never listed.
        return valueArray[key];
    }
    public void AddTriggersListener(GameObject obj, EventTriggerType eventID, UnityAction<BaseEventData> action)

    {

        EventTrigger trigger = obj.GetComponent<EventTrigger>();

        if (trigger == null)

        {

            trigger = obj.AddComponent<EventTrigger>();

        }

        // An empty triggers list is replaced with a fresh one before the entry is added.
        if (trigger.triggers.Count == 0)

        {

            trigger.triggers = new List<EventTrigger.Entry>();

        }

        // Each call adds a new entry, so repeated calls stack listeners for the same event.
        //创建一个Trigger事件
        EventTrigger.Entry entry = new EventTrigger.Entry();

        //设置响应类型，如：PointerClick
        entry.eventID = eventID;

        //设置触发事件---函数入口
        entry.callback.AddListener(action);

        //添加监听
        trigger.triggers.Add(entry);
    }
    
}
