/*
 * Fades a subtitle Text in and out. ShowText fades the current line to transparent, swaps in the
 * new string, then fades back in. Meanwhile Update moves the shared alpha toward targetAlpha at
 * fadeRate per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogCanvas : MonoBehaviour
{
    public Text subs;
    public Color primaryColor;
    public Color secondaryColor;
    public float fadeRate;
    private float targetAlpha;

    private void Awake()
    {
        subs.text = string.Empty;
        primaryColor.a = 0;
        targetAlpha = 0;
        subs.color = primaryColor;
    }

    public void ShowText(string s)
    {
        StopAllCoroutines();
        StartCoroutine("SwapText", s);
    }

    IEnumerator SwapText(string s)
    {
        targetAlpha = 0;
        while (primaryColor.a != 0)
        {
            yield return null;
        }
        subs.text = s;
        targetAlpha = 1;
        while (primaryColor.a != 1)
        {
            yield return null;
        }
    }

    public void HideText()
    {
        targetAlpha = 0;
    }

    private void Update()
    {
        if (primaryColor.a != targetAlpha)
        {
            primaryColor.a = secondaryColor.a = Mathf.MoveTowards(primaryColor.a, targetAlpha, Time.deltaTime * fadeRate);
            // Both colors always carry the same alpha, so the inverted rule swaps only the hue.
            // The color is reapplied only while a fade is running, so toggling the rule mid-line
            // shows at the next fade.
            subs.color = RuleManager.Instance.TextColorInverted ? secondaryColor : primaryColor;
        }
    }
}
