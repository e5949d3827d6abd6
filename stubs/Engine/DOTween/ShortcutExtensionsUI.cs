// Plain stand-in of DG.Tweening's uGUI shortcuts (DOTween): Image.DOFade and Text.DOText.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return To(target, duration, () =>
            {
                float s = target.color.a;
                return p => { var c = target.color; c.a = Lerp(s, endValue, p); target.color = c; };
            });
        }

        // Types the text out one visible character at a time; rich-text tags are never cut and the
        // tags left open are closed.
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            return To(target, duration, () => p => target.text = TypeOut(endValue, p));
        }

        static string TypeOut(string text, float p)
        {
            if (p >= 1) return text;
            int visible = 0;
            for (int i = 0; i < text.Length; i++)
            {
                int end = TagEnd(text, i);
                if (end == i) visible++;
                i = end;
            }
            int left = (int)Math.Round(visible * p);
            var sb = new StringBuilder();
            var open = new Stack<string>();
            for (int i = 0; i < text.Length && left > 0; i++)
            {
                int end = TagEnd(text, i);
                if (end == i)
                {
                    sb.Append(text[i]);
                    left--;
                    continue;
                }
                string tag = text.Substring(i, end - i + 1);
                sb.Append(tag);
                if (tag.StartsWith("</")) { if (open.Count > 0) open.Pop(); }
                else if (!tag.EndsWith("/>")) open.Push(tag.Substring(1, tag.IndexOfAny(new[] { '=', ' ', '>' }) - 1));
                i = end;
            }
            while (open.Count > 0) sb.Append("</").Append(open.Pop()).Append('>');
            return sb.ToString();
        }

        // Index of the '>' closing a tag that starts at i, or i itself when no tag starts there.
        static int TagEnd(string text, int i)
        {
            if (text[i] != '<') return i;
            int end = text.IndexOf('>', i + 1);
            int next = text.IndexOf('<', i + 1);
            return end > i + 1 && (next < 0 || next > end) ? end : i;
        }
    }
}
