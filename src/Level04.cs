/*
 * Scripts a level as a chain of numbered monologs driven through DialogManager callbacks. Start
 * turns the black fade image on, freezes movement and plays monolog 0 (17 when
 * isSecondaryFinalLevel); its callback fades the image out, and monolog 1 then unlocks walking.
 * The other public methods are entry points for other objects: each plays one monolog, and some
 * also change RuleManager rules such as gravity or movement. Goodbye freezes movement, fades to
 * black and then loads the Main scene, while FellDown puts the player back at one of two points
 * depending on whether IsntThisNice has run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class Level04 : MonoBehaviour
{
    /// <summary>
    /// When set, the fade image is hidden and the opening monologs and movement lock are skipped,
    /// so the movement direction stays whatever RuleManager already holds.
    /// </summary>
    public bool DEBUGSKIP = false;
    public bool isSecondaryFinalLevel = false;
    public Image fade;

    /// <summary>
    /// Set by IsntThisNice and read by FellDown to pick the respawn point.
    /// </summary>
    private bool crossedGap = false;
    /// <summary>
    /// Looked up on the first FellDown call and reused after that.
    /// </summary>
    private Player player = null;
    private void Start()
    {
        if (DEBUGSKIP)
        {
            fade.gameObject.SetActive(false);
        }
        else
        {
            fade.gameObject.SetActive(true);
            // Player.Update zeroes all horizontal input until EnableWalking sets BothWays.
            RuleManager.Instance.SetMovementDirection(MovementDirection.NoWays);
            RuleManager.Instance.SetTextColorInverted(true);
            if (isSecondaryFinalLevel)
            {
                DialogManager.instance.TriggerMonolog(17, WakeUp);
            }
            else
            {
                DialogManager.instance.TriggerMonolog(0, WakeUp);
            }
        }

        // Runs in both branches, including the debug skip.
        RuleManager.Instance.SetCameraInstantJump(false);
    }

    private void WakeUp()
    {
        RuleManager.Instance.SetTextColorInverted(false);
        // The coroutine is started by name, so this string must match the method name exactly.
        StartCoroutine("FadeAwayBlack");
    }

    IEnumerator FadeAwayBlack()
    {
        Color c = fade.color;

        // The loop tests fade.color but steps the local copy c, which is written back each frame.
        // At 2 alpha per second, a fully black image clears in about 0.5 s.
        while (fade.color.a > 0f)
        {
            c.a = Mathf.MoveTowards(c.a, 0f, Time.deltaTime * 2f);
            fade.color = c;
            yield return null;
        }
        // Reached only once alpha is zero, so walking unlocks after both the fade and monolog 1.
        DialogManager.instance.TriggerMonolog(1, EnableWalking);
    }

    public void EnableWalking()
    {
        RuleManager.Instance.SetMovementDirection(MovementDirection.BothWays);
    }

    public void NiceTry()
    {
        DialogManager.instance.TriggerMonolog(2);
    }

    public void Instructions()
    {
        DialogManager.instance.TriggerMonolog(3);
    }

    public void GetReadyToJump()
    {
        DialogManager.instance.TriggerMonolog(4);
    }

    public void WellJumped()
    {
        DialogManager.instance.TriggerMonolog(14);
    }

    public void IsntThisNice()
    {
        DialogManager.instance.TriggerMonolog(5);
        crossedGap = true;
    }

    public void PreTwist()
    {
        // Gravity flips only when monolog 6 finishes, through its callback.
        DialogManager.instance.TriggerMonolog(6, ChangeGravity);
    }

    private void ChangeGravity()
    {
        // This also flips the player sprite vertically, because UseNormalGravity calls
        // Player.SetPlayerHorizontalFlip.
        RuleManager.Instance.UseNormalGravity(false);
    }

    public void DuringTwist()
    {
        DialogManager.instance.TriggerMonolog(7);
    }

    public void EndTwist()
    {
        DialogManager.instance.TriggerMonolog(8);
        // Gravity is restored right after monolog 8 is triggered, not through a callback.
        RuleManager.Instance.UseNormalGravity(true);
    }

    public void LeftTwist()
    {
        DialogManager.instance.TriggerMonolog(9);
    }

    public void Left4b()
    {
        DialogManager.instance.TriggerMonolog(10);
    }

    public void YouMadeIt()
    {
        DialogManager.instance.TriggerMonolog(16);
    }

    public void Goodbye()
    {
        DialogManager.instance.TriggerMonolog(11, PostGoodbye);
        // Movement is locked as soon as the goodbye monolog is triggered.
        RuleManager.Instance.SetMovementDirection(MovementDirection.NoWays);
    }

    public void FellDown()
    {
        if (player == null)
        {
            player = FindObjectOfType<Player>();
        }

        if (crossedGap)
        {
            DialogManager.instance.TriggerMonolog(18);
            // Respawn positions are in local space: x 53 once the gap has been crossed, x 23
            // before it.
            player.transform.localPosition = new Vector3(53, -2, 0);
        }
        else
        {
            DialogManager.instance.TriggerMonolog(13);
            player.transform.localPosition = new Vector3(23, -2, 0);
        }
    }

    private void PostGoodbye()
    {
        StartCoroutine("FadeAndGoodbye");
    }

    IEnumerator FadeAndGoodbye()
    {
        // The image is re-enabled and forced fully transparent, so the fade in always starts from
        // alpha 0.
        fade.gameObject.SetActive(true);
        Color c = fade.color;
        c.a = 0f;
        fade.color = c;
        // Going from 0 to 1 at 2 per second takes about 0.5 s.
        while (fade.color.a < 1f)
        {
            c.a = Mathf.MoveTowards(c.a, 1f, Time.deltaTime * 2f);

            fade.color = c;
            yield return null;
        }
        RuleManager.Instance.SetTextColorInverted(true);
        // The Main scene loads only after monolog 15 completes.
        DialogManager.instance.TriggerMonolog(15, Reset);
    }

    private void Reset()
    {
        SceneManager.LoadScene("Main");
    }

    public void AiWin()
    {
        // Loads Level04b at once, without the goodbye fade.
        SceneManager.LoadScene("Level04b");
    }
}
