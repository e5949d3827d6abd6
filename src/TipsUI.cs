using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;

[UIModule("tipsui", "TipsUI", null, UIModuleDestroyType.CloseUIAllDestroy, 30)]
public class TipsUI : UI
{
    public Transform item;
    private bool started;
    private Queue<string> tipses = new Queue<string>();

    public override void OnInitView(object data)
    {
        base.OnInitView(data);
        started = false;
    }

    public void ShowTips(string tips)
    {
        // Only the first tip starts a Show chain. Later tips wait in the queue, and each running
        // Show, or the last tip on screen when it has finished rising, pulls the next one.
        if (!started)
        {
            started = true;
            StartCoroutine(Show(tips));
        }
        else
        {
            tipses.Enqueue(tips);
        }
    }

    IEnumerator Show(string tips)
    {
        var trans = Instantiate(item, transform);
        trans.gameObject.SetActive(true);
        trans.localPosition = Vector3.zero;
        trans.localScale = Vector3.one;
        Text t = trans.GetComponentInChildren<Text>();
        t.text = tips;

        // SetUpdate(true) makes the rise ignore timeScale. The 0.35 s wait below still uses scaled
        // time.
        trans.DOLocalMoveY(90, 0.6f)
            .SetDelay(0.1f)
            .SetUpdate(true)
            .OnComplete(() => {
                // Detaching first drops this item from childCount before the check below, because
                // Destroy only takes effect later in the frame.
                trans.SetParent(null);
                Destroy(trans.gameObject);
                //如果是最后一条，需要注销UI
                // With no other tip left on screen the Show chain has stopped, so a queued tip
                // starts here.
                if (tipses.Count > 0 && transform.childCount == 1)
                {
                    StartCoroutine(Show(tipses.Dequeue()));
                }
                else if (transform.childCount == 1)
                {
                    UIMgr.UnloadUI<TipsUI>(this);
                }
            });
        // The next tip starts 0.35 s after this one, so several tips rise at once.
        yield return new WaitForSeconds(0.35f);
        if (tipses.Count > 0)
        {
            StartCoroutine(Show(tipses.Dequeue()));
        }
    }
}
