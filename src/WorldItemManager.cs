/*
 * Handles taps on a group of WorldItem siblings: each tap tilts them briefly, and five quick taps
 * flip all of them to the robot side and show the RobotDog. Its own ChangeAspect drives every
 * sibling's flip and keeps the collider off while one runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldItemManager : MonoBehaviour
{
    /// <summary>
    /// Pending 0.1 s tilt reset; non-null only between a tap and its reset, the window in which
    /// taps keep counting.
    /// </summary>
    IEnumerator WaitReset = null;
    int ClickCount;

    private void OnEnable()
    {
        StartCoroutine(ChangeAspect(false, false));
    }

    private void OnClick(GameObject clickObject)
    {
        // リセットジャマ
        if (WaitReset != null)
        {
            StopCoroutine(WaitReset);
            ResetRotation();
        }
        else
        {
            // A tap after the reset has run starts a new count, so five taps each within 0.1 s of
            // the last are needed.
            ClickCount = 0;
        }

        // 回数
        ClickCount++;

        // 5回続けてタップしたら、ロボットを表示
        if (ClickCount >= 5)
        {
            ClickCount = 0;
            StartCoroutine(ChangeAspect(true, true));
        }
        else
        {
            // 揺れる
            ObjectTap();
        }
    }

    private void ObjectTap()
    {
        // w回転プロパティだけなので全体でおkw
        foreach (var wi in transform.parent.GetComponentsInChildren<WorldItem>())
        {
            wi.transform.Rotate(new Vector3(0, 0, 3));
        }

        WaitReset = AppUtil.DelayAction(0.1f, () => {
            ResetRotation();
            WaitReset = null;
        });
        StartCoroutine(WaitReset);
    }

    private void ResetRotation()
    {
        foreach (var wi in transform.parent.GetComponentsInChildren<WorldItem>())
        {
            wi.transform.localRotation = Quaternion.identity;
        }
    }

    // 親から呼ばれる
    public void CallChangeAspect(bool robot, bool wait)
    {
        StartCoroutine(ChangeAspect(robot, wait));
    }

    private IEnumerator ChangeAspect(bool robot, bool wait)
    {
        GetComponent<Collider2D>().enabled = false;

        Coroutine flip = null;
        foreach (var wi in transform.parent.GetComponentsInChildren<WorldItem>())
        {
            // Without wait a WorldItem flip never yields, so it finishes inside StartCoroutine;
            // only the last handle is kept and awaited below.
            flip = StartCoroutine(wi.ChangeAspect(robot, wait));
        }

        if (wait)
        {
            yield return AppUtil.Wait(0.1f);
        }

        if (robot)
        {
            transform.parent.Find("Robot").GetComponent<RobotDog>().Show();
        }

        if (wait)
        {
            // The collider and the rotation wait for the flip to end.
            yield return flip;
        }

        GetComponent<Collider2D>().enabled = !robot;
        ResetRotation();
    }
}
