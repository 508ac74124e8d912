/*
 * Triggers a bug report when the frame rate stays below MinimumFramerate for longer than
 * MaximumDurationInSeconds, 15 fps and 10 seconds by default.
 */
using UnityEngine;

public class FramerateMonitor : BugReportingMonitor
{
    private float duration;

    public float MaximumDurationInSeconds;
    public float MinimumFramerate;

    public FramerateMonitor()
    {
        this.MaximumDurationInSeconds = 10.0f;
        this.MinimumFramerate = 15.0f;
    }

    private void Update()
    {
        var deltaTime = Time.deltaTime;
        var frameRate = 1.0f / deltaTime;

        if (frameRate < this.MinimumFramerate)
        {
            this.duration += deltaTime;
        }
        else
        {
            // Any frame at or above the minimum restarts the count; e.g. 0.1 s frames give 10 fps
            // and add 0.1 each.
            this.duration = 0.0f;
        }

        if (this.duration > this.MaximumDurationInSeconds)
        {
            // Resetting first means another report needs a fresh slow stretch.
            this.duration = 0.0f;
            this.Trigger();
        }
    }
}
