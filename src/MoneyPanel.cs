using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Counts down from 3 to 0, changing the sprite every 1.5 s; only at 0 does a tap close it. Each
/// enable adds one more click listener.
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
