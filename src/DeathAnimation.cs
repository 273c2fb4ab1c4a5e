/*
 * When the death event fires, takes control from the player and waits up to two seconds or until
 * Up, Left, Right, Down or Escape is pressed. It then fades the screen out, raises both reset
 * events, fades back in and returns control.
 */
using System.Collections;
using TaldeTec;
using UnityEngine;

public class DeathAnimation : MonoBehaviour, IGameEventListener
{
    public GameEvent deathEvent;
    public GameEvent resetEvent;
    public GameEvent playerReset;
    public BoolVariable playerHasControl;
    public CanvasGroup fader;

    void OnEnable()
    {
        deathEvent.RegisterListener(this);
    }
    void OnDisable()
    {
        deathEvent.UnregisterListener(this);
    }

    public void OnEventRaised()
    {
        StartCoroutine(DoDeath());
    }
    IEnumerator DoDeath()
    {
        playerHasControl.value = false;

        float timer = 2;
        while (timer > 0 && !Input.GetButtonDown("Up") && !Input.GetButtonDown("Left") && !Input.GetButtonDown("Right") && !Input.GetButtonDown("Down") && !Input.GetButtonDown("Escape"))
        {
            timer -= Time.deltaTime;
            yield return null;
        }

        yield return Tweening.UIFade(fader, 0, 1, 0.4f, Easing.EASE_QUAD_IN);
        // Raised between the two fades, so the reset happens while the fader fully covers the
        // screen.
        resetEvent.Raise();
        playerReset.Raise();
        yield return Tweening.UIFade(fader, 1, 0, 0.4f, Easing.EASE_QUAD_IN);

        playerHasControl.value = true;
    }
}
