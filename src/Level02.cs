/*
 * Runs the second level as branching monologs and timers. After a fade-in and the intro, movement
 * is allowed and a 10-second timer starts. A first step left or right raises the wall, hides the
 * door and picks a branch. Each branch freezes the player, reveals a platform after one monolog,
 * starts it moving after another, then times the wait for a landing. Landing, reaching the left
 * underground area, or a timer running out leads to a monolog whose callback loads Level03.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Level02 : MonoBehaviour
{
    [SerializeField]
    private GameObject _wall;
    [SerializeField]
    private GameObject _leftPlatform;
    [SerializeField]
    private Platform _leftPlatformScript;
    [SerializeField]
    private GameObject _rightPlatform;
    [SerializeField]
    private Platform _rightPlatformScript;
    public Image fade;
    public GameObject door;

    #region Left Platform

    private bool _shouldCountBeginningTimerUp = false;
    private float _beginningTimer = 0.0f;

    private bool _shouldCountLeftPlatformTimerUp = false;
    private float _leftPlatformTimer = 0.0f;

    private bool _haveTriggerMonolog = false;

    #endregion
    
    #region Right Platform

    private bool _shouldCountRightPlatformTimerUp = false;
    private float _rightPlatformTimer = 0.0f;

    #endregion

    #region Last Timer

    private bool _shouldCountEndTimer = false;
    private float _endTimer = 0.0f;

    #endregion

    // Start is called before the first frame update
    void Start()
    {
        RuleManager.Instance.SetCanJump(true);
        RuleManager.Instance.SetMovementDirection(MovementDirection.NoWays);
        _wall.SetActive(false);
        // The door is shown exactly while the wall is hidden, so it starts visible.
        door.SetActive(!_wall.activeSelf);
        _leftPlatform.SetActive(false);
        _rightPlatform.SetActive(false);

        _leftPlatformScript.playerLandedOnPlatformEvent += PlayerLandedOnLeftPlatform;
        _rightPlatformScript.playerLandedOnPlatformEvent += PlayerLandedOnRightPlatform;

        StartCoroutine("FadeAwayBlack");
    }

    IEnumerator FadeAwayBlack()
    {
        Color c = fade.color;
        fade.gameObject.SetActive(true);
        // Unlike Level01, the image is held for a second before fading and is deactivated once
        // transparent.
        yield return new WaitForSeconds(1.0f);
        while (fade.color.a > 0)
        {
            c.a = Mathf.MoveTowards(c.a, 0, Time.deltaTime * 2);
            fade.color = c;
            yield return null;
        }
        fade.gameObject.SetActive(false);
        DialogManager.instance.TriggerMonolog(0, StartMoving);
    }

    void Update()
    {
        #region Timers

        // Each timer counts only while its flag is set and clears the flag when it fires, so its
        // monolog plays once. Example: ten seconds after the intro, with neither beginning trigger
        // hit, monolog 1 plays.
        if (_shouldCountBeginningTimerUp)
        {
            _beginningTimer += Time.deltaTime;
            if (_beginningTimer >= 10.0f)
            {
                _shouldCountBeginningTimerUp = false;
                DialogManager.instance.TriggerMonolog(1);
            }
        }

        if (_shouldCountLeftPlatformTimerUp)
        {
            _leftPlatformTimer += Time.deltaTime;
            if (_leftPlatformTimer >= 12.0f)
            {
                _shouldCountLeftPlatformTimerUp = false;
                // A timeout on the left platform ends the level directly. The right branch's
                // timeout below instead starts the 22-second end timer.
                DialogManager.instance.TriggerMonolog(5, GoToNextLevel);
            }
        }

        if (_shouldCountRightPlatformTimerUp)
        {
            _rightPlatformTimer += Time.deltaTime;
            if (_rightPlatformTimer >= 12.0f)
            {
                _shouldCountRightPlatformTimerUp = false;
                DialogManager.instance.TriggerMonolog(11, StartNextTimer);
            }
        }

        if (_shouldCountEndTimer)
        {
            _endTimer += Time.deltaTime;
            if (_endTimer >= 22.0f)
            {
                _shouldCountEndTimer = false;
                DialogManager.instance.TriggerMonolog(12, GoToNextLevel);
            }
        }

        #endregion
    }

    #region Methods
    private void StartMoving()
    {
        RuleManager.Instance.SetMovementDirection(MovementDirection.BothWays);
        // Resetting before raising the flag makes the countdown start from zero.
        _beginningTimer = 0.0f;
        _shouldCountBeginningTimerUp = true;
    }

    #region Left Wall
    public void PlayerMovedLeftArBeginingOfLevel()
    {
        DialogManager.instance.TriggerMonolog(2);
        // Stops the beginning timer so monolog 1 cannot play once a direction is chosen.
        _shouldCountBeginningTimerUp = false;
        _wall.SetActive(true);
        door.SetActive(!_wall.activeSelf);
    }

    public void LeftTriggerPlatform()
    {
        DialogManager.instance.TriggerMonolog(3, ShowLeftPlatform);
        // Movement stays frozen through monologs 3 and 4, and StartMovingLeftPlatform restores it.
        RuleManager.Instance.SetMovementDirection(MovementDirection.NoWays);
    }

    private void ShowLeftPlatform()
    {
        _leftPlatform.SetActive(true);
        DialogManager.instance.TriggerMonolog(4, StartMovingLeftPlatform);
    }

    private void StartMovingLeftPlatform()
    {
        _leftPlatformScript.StartMoving();
        RuleManager.Instance.SetMovementDirection(MovementDirection.BothWays);
        _shouldCountLeftPlatformTimerUp = true;
    }

    private void PlayerLandedOnLeftPlatform()
    {
        // _haveTriggerMonolog is shared by both platforms, so only the first landing on either one
        // plays its monolog and stops its timer.
        if (!_haveTriggerMonolog)
        {
            _haveTriggerMonolog = true;
            DialogManager.instance.TriggerMonolog(6);
            _shouldCountLeftPlatformTimerUp = false;
            _leftPlatformTimer = 0.0f;
        }
    }

    public void PlayerReachedLeftUnderGround()
    {
        RuleManager.Instance.SetMovementDirection(MovementDirection.NoWays);
        // Freezes movement before the closing monolog, whose callback loads Level03.
        DialogManager.instance.TriggerMonolog(7, GoToNextLevel);
    }

    private void GoToNextLevel()
    {
        SceneManager.LoadScene("Level03");
    }

    #endregion

    #region Right Wall
    public void PlayerMovedRightATBeginingOfLevel()
    {
        // Mirrors the left-side method with monolog 8, and both raise the same wall.
        DialogManager.instance.TriggerMonolog(8);
        _shouldCountBeginningTimerUp = false;
        _wall.SetActive(true);
        door.SetActive(!_wall.activeSelf);
    }

    public void RightTriggerPlatform()
    {
        DialogManager.instance.TriggerMonolog(9, ShowRightPlatform);
        RuleManager.Instance.SetMovementDirection(MovementDirection.NoWays);
    }

    private void ShowRightPlatform()
    {
        _rightPlatform.SetActive(true);
        DialogManager.instance.TriggerMonolog(10, StartMovingRightPlatform);
    }

    private void StartMovingRightPlatform()
    {
        _rightPlatformScript.StartMoving();
        RuleManager.Instance.SetMovementDirection(MovementDirection.BothWays);
        _shouldCountRightPlatformTimerUp = true;
    }

    private void PlayerLandedOnRightPlatform()
    {
        if (!_haveTriggerMonolog)
        {
            _haveTriggerMonolog = true;
            DialogManager.instance.TriggerMonolog(13, GoToNextLevel);
            // Unlike the left platform, landing here ends the level: movement freezes and monolog
            // 13 loads Level03 when done.
            RuleManager.Instance.SetMovementDirection(MovementDirection.NoWays);
            _shouldCountRightPlatformTimerUp = false;
            _rightPlatformTimer = 0.0f;
        }
    }

    private void StartNextTimer()
    {
        // Starts the 22-second countdown in Update that plays monolog 12 and then loads Level03.
        _shouldCountEndTimer = true;
        _endTimer = 0.0f;
    }

    #endregion
    #endregion
}
