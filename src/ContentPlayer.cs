/*
 * Stacks typed text lines. Each ShowContent types a new line at defaultPos, then every line moves,
 * scales and recolors to its next infos slot. A child's name holds its slot index, and a line past
 * the last slot is pooled. The callback runs duration seconds after that step, and a button click
 * ends typing at once.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class ContentPlayer : MonoBehaviour
{
    public Text temp;
    public CellInfo[] infos;
    public float moveDuration;
    public float colorDuration;
    public float scaleDuration;
    public float textSpeed;
    Queue<Text> unused;
    public Vector2 defaultPos;

    void OnEnable()
    {
        // The pool outlives a disable, so lines pooled before it are reused after it.
        if (unused == null)
        {
            unused = new Queue<Text>();
        }
    }

    public void ShowContent(string content,float duration,Action cb)
    {
        if (transform.childCount > 0)
        {
            Transform end = transform.GetChild(0);
            // Child 0 is the oldest line. With infos.Length 3, it reaches name "3" after three
            // steps and is detached here.
            if(int.Parse(end.name) == infos.Length)
            {
                end.SetParent(null);
                unused.Enqueue(end.GetComponent<Text>());
            }
        }

        Text t = null;
        if (unused.Count > 0)
        {
            t = unused.Dequeue();
            // A reused line's material still holds its last slot color.
            t.material.color = infos[0].color;
        }
        else
        {
            t = Instantiate(temp);
            // The copy means color tweens on one line leave the template and the other lines
            // unchanged.
            t.material = new Material(t.material);
        }

        t.gameObject.SetActive(true);
        t.transform.SetParent(transform, true); 
        t.transform.localPosition = defaultPos;
        t.transform.localScale = Vector3.one;
        t.name = "0";
        t.text = string.Empty;

        // Typing takes the rich-text length divided by textSpeed seconds, so 20 at a speed of 10
        // takes 2 seconds.
        Tweener tween = t.DOText(content,UGUIExtends.RichTextLength(content)/ textSpeed).SetEase(Ease.Linear).OnComplete(delegate ()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform target = transform.GetChild(i);
                int index = int.Parse(target.name);
                var info = infos[index];
                target.DOScale(info.scale, scaleDuration);
                target.GetComponent<Text>().material.DOColor(info.color, colorDuration);
                target.DOLocalMove(info.pos, moveDuration);
                // The new name is the slot this line takes on the next step.
                target.name = (++index).ToString();
            }
            Observable.Timer(TimeSpan.FromSeconds(duration)).Subscribe(_=> 
            {
                if (cb != null)
                {
                    cb();
                }
            });
        });
        // A click now completes only the newest line's tween, which also runs its step at once.
        GetComponent<Button>().onClick.RemoveAllListeners();
        GetComponent<Button>().AddListenerPlayAudio(() => { tween.Complete(); });
    }

    [System.Serializable]
    public struct CellInfo
    {
        public Vector3 pos;
        public Color color;
        public float scale;
    }
}
