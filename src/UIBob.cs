/*
 * Swings a UI element along (xAmount, yAmount) around the anchored position it had when enabled,
 * one eased sweep each way per period, and puts it back there on disable.
 */
using TaldeTec;
using UnityEngine;

public class UIBob : MonoBehaviour
{
    public float xAmount;
    public float yAmount;
    public float period;

    RectTransform rect;
    Vector2 basePos;
    float timer;

    private void Awake()
    {
        rect = GetComponent<RectTransform>();
    }

    private void OnEnable()
    {
        basePos = rect.anchoredPosition;
    }

    private void OnDisable()
    {
        rect.anchoredPosition = basePos;
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer > period)
            timer = 0;
        // Maps the timer onto 0..2: the first half subtracts the eased offset and the second half
        // adds it, so each period sweeps out and back.
        float normTimer = timer * 2 / period;
        if (normTimer > 1)
        {
            normTimer = 2 * Easing.EASE_QUAD_IN_OUT(normTimer - 1) - 1;
            rect.anchoredPosition = basePos + normTimer * new Vector2(xAmount, yAmount);
        }
        else
        {
            normTimer = 2 * Easing.EASE_QUAD_IN_OUT(normTimer) - 1;
            rect.anchoredPosition = basePos - normTimer * new Vector2(xAmount, yAmount);
        }
    }
}
