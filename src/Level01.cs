/*
 * Scripts the first level. Unless DEBUGSKIP is set, the player starts frozen behind a black image
 * with inverted text while an intro monolog plays. The image then fades and walking is enabled
 * after the next monolog. Public trigger methods play further monologs and count wrong-way walks,
 * which choose the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Level01 : MonoBehaviour
{
    public bool DEBUGSKIP;

    public Image fade;
    private int wrongCounter = 0;
    public bool isSecondaryFirstLevel = true;

    // Start is called before the first frame update
    void Start()
    {
        if (DEBUGSKIP)
        {
            fade.gameObject.SetActive(false);
        } else
        {
            fade.gameObject.SetActive(true);

            RuleManager.Instance.SetCanJump(false);
            RuleManager.Instance.SetMovementDirection(MovementDirection.NoWays);
            RuleManager.Instance.SetTextColorInverted(true);

            // Monolog 10 replaces monolog 0 as the intro when this flag is set, and both call
            // WakeUp when done.
            if (isSecondaryFirstLevel)
            {
                DialogManager.instance.TriggerMonolog(10, WakeUp);
            } else
            {
                DialogManager.instance.TriggerMonolog(0, WakeUp);
            }
        }
    }

    void WakeUp()
    {
        RuleManager.Instance.SetTextColorInverted(false);
        StartCoroutine("FadeAwayBlack");
    }

    IEnumerator FadeAwayBlack()
    {
        Color c = fade.color;

        // The loop tests fade.color but steps the local copy c. At 2 per second, a fully opaque
        // image clears in half a second.
        while (fade.color.a > 0)
        {
            c.a = Mathf.MoveTowards(c.a, 0, Time.deltaTime * 2);
            fade.color = c;
            yield return null;
        }

        DialogManager.instance.TriggerMonolog(1, EnableWalking);
    }

    public void EnableWalking()
    {
        RuleManager.Instance.SetMovementDirection(MovementDirection.BothWays);
    }

    public void PlayerWalkedLeft()
    {
        DialogManager.instance.TriggerMonolog(2);
        wrongCounter++;
    }
    public void PlayerWalkedFurtherLeft()
    {
        DialogManager.instance.TriggerMonolog(3);
        // Unlike PlayerWalkedLeft, the later left-walk triggers also restrict movement to the
        // right.
        RuleManager.Instance.SetMovementDirection(MovementDirection.OnlyRight);
        wrongCounter++;
    }
    public void PlayerWalkedLeftAchievement()
    {
        DialogManager.instance.TriggerMonolog(4);
        RuleManager.Instance.SetMovementDirection(MovementDirection.OnlyRight);
        wrongCounter++;
    }
    public void PlayerWalkedLeftFinal()
    {
        DialogManager.instance.TriggerMonolog(5);
        RuleManager.Instance.SetMovementDirection(MovementDirection.OnlyRight);
        wrongCounter++;
    }
    public void NiceInstructions()
    {
        DialogManager.instance.TriggerMonolog(6);
    }
    public void RudeInstructions()
    {
        DialogManager.instance.TriggerMonolog(7);
    }
    public void TriggerSeeDoor()
    {
        DialogManager.instance.TriggerMonolog(8);
    }

    public void NextLevel()
    {
        // Example: zero or one wrong-way trigger loads Level01b, and two or more load Level02.
        // Every call counts, so one trigger firing twice counts twice.
        if (wrongCounter < 2)
        {
            SceneManager.LoadScene("Level01b");
        } else
        {
            SceneManager.LoadScene("Level02");
        }
    }
}
