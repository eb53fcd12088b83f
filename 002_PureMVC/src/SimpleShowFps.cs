/*
 * Measures frame rate over windows of at least one second of real time. Update counts frames and,
 * when a window ends, computes frames per second and milliseconds per frame.
 */
using System.Linq;
using UnityEngine;

public class SimpleShowFps : MonoBehaviour
{
    float timeForFrameCount = 1.0f;
    float startTime = 0;
    int frameInTimeForFrameCount = 0;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Start()
    {
        startTime = Time.realtimeSinceStartup;
        frameInTimeForFrameCount = 0;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnDisable()
    {
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Update()
    {

        float currentTime = Time.realtimeSinceStartup;
        frameInTimeForFrameCount++;
        // Example: 61 frames over 1.02 s give about 59.8 fps and 16.7 ms per frame, and then the
        // count and start time reset.
        if (currentTime > startTime + timeForFrameCount)
        {
            float frameRate = frameInTimeForFrameCount / (currentTime - startTime);
            // Mathf.Max keeps the divisor above zero.
            float msPerFrame = 1000 / Mathf.Max(frameRate, 0.00001f);
            startTime = currentTime;
            frameInTimeForFrameCount = 0;
        }
    }
}
