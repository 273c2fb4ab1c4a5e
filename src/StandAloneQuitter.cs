/*
 * Quits the application once Escape has been held for over four seconds, raising the fade alpha
 * from 0.2 toward 1 while it is held.
 */
using UnityEngine;

public class StandAloneQuitter : MonoBehaviour {

    public CanvasGroup escapeFade;

    private float holdTime;
    private float tapCooldown;
	void Update () {
        if (Input.GetButton("Escape"))
        {
            tapCooldown = 0.25f;

            holdTime += Time.deltaTime;
            if (holdTime > 4)
            {
                Application.Quit();
            }
            escapeFade.alpha = 0.2f * (holdTime + 1);
        }
        else
        {
            // A release shorter than 0.25 seconds keeps the hold time; a longer one clears the
            // fade and the count.
            if (tapCooldown > 0)
            {
                tapCooldown -= Time.deltaTime;
                if (tapCooldown <= 0)
                {
                    escapeFade.alpha = 0;
                    holdTime = 0;
                }
            }
        }
	}
}
