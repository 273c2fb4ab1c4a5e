/*
 * Publishes this object's PixelSnap component into a shared asset variable on Awake.
 */
using UnityEngine;

[RequireComponent(typeof(PixelSnap))]
public class PixelSnapStash : MonoBehaviour
{
    public PixelSnapVariable variable;

    void Awake()
    {
        variable.value = GetComponent<PixelSnap>();
    }
}
