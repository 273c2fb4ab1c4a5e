/*
 * Eases this object toward the centre of screen cell (screenX, screenY), each cell screenWidth by
 * screenHeight, then shows the position snapped to sixteenths.
 */
using TaldeTec;
using UnityEngine;

public class CameraWorldTest : MonoBehaviour
{
    public IntVariable screenX;
    public IntVariable screenY;
    public IntVariable screenWidth;
    public IntVariable screenHeight;

    Vector3 rawPos;

    void Awake()
    {
        rawPos = transform.position;
    }

    void Update()
    {
        rawPos = Vector3.Lerp(rawPos, new Vector3((screenX + 0.5f) * screenWidth, (screenY + 0.5f) * screenHeight, 0), 5 * Time.deltaTime);
        // Only this copy is snapped, so rawPos keeps easing smoothly; e.g. x 3.53 gives 56.48,
        // rounded to 56, shown as 56/16 = 3.5.
        Vector3 pos = rawPos;
        pos.x = Mathf.Round(pos.x * 16f) / 16f;
        pos.y = Mathf.Round(pos.y * 16f) / 16f;

        transform.position = pos;
    }
}
