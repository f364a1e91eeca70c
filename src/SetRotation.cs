/*
 * Resets a timer and sets a start flag each time the component is enabled; Update has an empty
 * body.
 */
using UnityEngine;

public class SetRotation : MonoBehaviour
{
    private float timer;
    bool isStart;
    private void OnEnable()
    {
        timer = 0;
        isStart = true;
    }

    float Fixtimer = 0.1f;
    private void Update()
    {
    }
}
