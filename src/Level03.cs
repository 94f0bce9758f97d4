/*
 * Drives the third level, a looping stretch. After a fade-in, the camera jumps instantly and
 * movement is freed. AdjustPlayerPosition shifts the player along x and counts loops, with
 * monologs at two configured counts and the ending at the second. Update times how long the player
 * stays put. Both paths end in FadeAndEnd, which fades to black, plays a final monolog with
 * inverted text and loads Level04.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Level03 : MonoBehaviour
{
    public int loopCheckpoint1;
    public int loopCheckpoint2;
    public float timeCheckpoint1;
    public float timeCheckpoint2;
    public Image fade;
    private bool timeCp1Done = false;
    private bool timeCp2Done = false;
    private float timer = 0;
    private Vector3 lastPos = Vector3.zero;
    private Player player;
    private int loopCount = 0;
    private bool mentionedOptions = false;
    private bool exhausted = false;

    // Start is called before the first frame update
    void Start()
    {
        // Update and AdjustPlayerPosition need a Player in the scene; it is looked up only here.
        if (player == null)
        {
            player = GameObject.FindObjectOfType<Player>();
        }

        StartCoroutine("FadeAwayBlack");
    }

    IEnumerator FadeAwayBlack()
    {
        Color c = fade.color;
        c.a = 1;
        fade.color = c;
        fade.gameObject.SetActive(true);

        yield return new WaitForSeconds(1);

        while (fade.color.a > 0)
        {
            c.a = Mathf.MoveTowards(c.a, 0, Time.deltaTime * 2);
            fade.color = c;
            yield return null;
        }

        fade.gameObject.SetActive(false);
        // With instant jumps, CameraFollow copies the player's x each frame instead of moving at
        // 20 units per second. This way shifts from AdjustPlayerPosition carry the camera in the
        // same frame.
        RuleManager.Instance.SetCameraInstantJump(true);
        RuleManager.Instance.SetMovementDirection(MovementDirection.BothWays);

        DialogManager.instance.TriggerMonolog(16);
    }

    public void AdjustPlayerPosition(float adjustment)
    {
        Vector3 pos = player.transform.localPosition;
        pos.x += adjustment;
        player.transform.localPosition = pos;
        loopCount++;

        // Both checks use ==, so each checkpoint fires only on the call that reaches it, and a
        // value of zero or below never fires.
        if (loopCount == loopCheckpoint1)
        {
            DialogManager.instance.TriggerMonolog(15);
        }

        if (loopCount == loopCheckpoint2)
        {
            exhausted = true;
            DialogManager.instance.TriggerMonolog(20);
            player.GetComponent<Rigidbody2D>().freezeRotation = false;
            RuleManager.Instance.SetMovementDirection(MovementDirection.NoWays);
            StartCoroutine("FadeAndEnd", 10.0f);
        }
    }

    void Update()
    {
        if (exhausted) return;

        // Any change in position resets the timer and records the new position. Example with
        // timeCheckpoint1 = 5: five idle seconds play monolog 17, or 18 after ChangeMindAgain. The
        // timer then restarts for the second checkpoint.
        if (player.transform.position == lastPos)
        {
            timer += Time.deltaTime;

            if (!timeCp1Done && timer > timeCheckpoint1)
            {
                DialogManager.instance.TriggerMonolog(mentionedOptions ? 18 : 17);
                timer = 0;
                timeCp1Done = true;
            }
            else if (timeCp1Done && !timeCp2Done && timer > timeCheckpoint2)
            {
                DialogManager.instance.TriggerMonolog(19);
                timer = 0;
                timeCp2Done = true;
                // Ending by idling waits 4 seconds before fading, against 10 after the loop
                // checkpoint.
                StartCoroutine("FadeAndEnd", 4.0f);
            }
        } else
        {
            timer = 0;
            lastPos = player.transform.position;
        }
    }

    public void PreLoopLeft()
    {
        DialogManager.instance.TriggerMonolog(11);
    }

    public void PreLoopRight()
    {
        DialogManager.instance.TriggerMonolog(12);
    }

    public void ChangeMind()
    {
        DialogManager.instance.TriggerMonolog(13);
    }
    public void ChangeMindAgain()
    {
        DialogManager.instance.TriggerMonolog(14);
        mentionedOptions = true;
    }

    IEnumerator FadeAndEnd(float waitBeforeStart)
    {
        yield return new WaitForSeconds(waitBeforeStart);

        fade.gameObject.SetActive(true);
        Color c = fade.color;
        c.a = 0;
        fade.color = c;

        // Alpha rises from 0 to 1 at 2 per second, taking about half a second.
        while (fade.color.a < 1)
        {
            c.a = Mathf.MoveTowards(c.a, 1  , Time.deltaTime * 2);
            fade.color = c;
            yield return null;
        }
        // Text stays inverted only for monolog 21; PostSleep restores it and re-enables movement
        // before loading Level04.
        RuleManager.Instance.SetTextColorInverted(true);
        DialogManager.instance.TriggerMonolog(21, PostSleep);
    }

    void PostSleep()
    {
        RuleManager.Instance.SetTextColorInverted(false);
        RuleManager.Instance.SetMovementDirection(MovementDirection.BothWays);
        SceneManager.LoadScene("Level04");
    }
}
