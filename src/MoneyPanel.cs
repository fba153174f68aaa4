using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Counts down from 3 to 0, changing the sprite every 1.5 s; only at 0 does a tap close it. Each
/// countdown first drops the click listener of the one before.
/// </summary>
public class MoneyPanel : View
{
    public Image DaoShuBtn;

    private void OnEnable()
    {
        StartCoroutine(ClosePanel());
    }

    public IEnumerator ClosePanel()
    {
        EventTrigger trigger = DaoShuBtn.GetComponent<EventTrigger>();
        if (trigger != null) trigger.triggers.Clear();
        int i = 3;
        DaoShuBtn.sprite=Resources.Load<Sprite>("Daoshu/"+i);
        while (i>0)
        {
            yield return new WaitForSeconds(1.5f);
            DaoShuBtn.sprite=Resources.Load<Sprite>("Daoshu/"+--i);
            if (i==0)
            {
                Common.Instance.AddTriggersListener(DaoShuBtn.gameObject, EventTriggerType.PointerClick, (data =>
                {
                    ChangeState(false);
                }));
            }
        }
        
    }
}
