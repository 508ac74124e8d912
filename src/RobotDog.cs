/*
 * A robot dog walks onto the screen, plays its animation once, walks off the other side and then
 * hides itself. Show picks the walking direction from the current x position. Each walk ends by
 * calling WorldItemManager.CallChangeAspect(false, true). Deactivating triggers OnDisable, which
 * parks the dog at x 12 on the right. Clicking it opens the AdMovieDialogRobot dialog.
 */
using App;
using System.Collections;
using UnityEngine;

public class RobotDog : MonoBehaviour
{
    private Animator Animator;

    private static readonly int WalkTotalTime = 4;

    void Awake()
    {
        Animator = GetComponentInChildren<Animator>();
        // The animator stays off while the dog walks and is enabled only for the stop in the
        // middle of each walk.
        Animator.enabled = false;
    }

    void OnDisable()
    {
        // Resets x to 12, so the next Show starts from the right and walks left.
        transform.localPosition = new Vector3(12, transform.localPosition.y, transform.localPosition.z);
    }

    public void Show()
    {
        gameObject.SetActive(true);

        System.Action callback = () =>
        {
            GameObject.Find("WorldItemManager").GetComponent<WorldItemManager>().CallChangeAspect(false, true);
        };
        // A positive x means the dog is waiting off to the right.
        if (transform.localPosition.x > 0)
        {
            StartCoroutine(WalkRobotToLeft(callback));
        }
        else
        {
            StartCoroutine(WalkRobotToRight(callback));
        }
    }

    private IEnumerator WalkRobotToLeft(System.Action callback)
    {
        GetComponent<Collider2D>().enabled = true;

        // The copied position keeps y and z unchanged while the easing callbacks write only x.
        Vector3 updatePos = transform.localPosition;

        yield return AppUtil.Wait(2.5f);

        SetImage("MoveLeft");
        // Eases x from 12 to 0 over WalkTotalTime, slowing toward the middle; after the animation
        // it eases from 0 to -12, speeding up as it leaves.
        yield return AppUtil.MoveEasingFloat(12, 0, (float x) => 
            {
                updatePos.x = x;
                transform.localPosition = updatePos;
            }, false, WalkTotalTime, EasingFunction.Ease.EaseOutQuad, null);

        Animator.enabled = true;
        // Waits for the animator's animation to finish before disabling it again.
        yield return AppUtil.WaitAnimation(Animator, null);
        Animator.enabled = false;

        SetImage("MoveLeft");
        yield return AppUtil.MoveEasingFloat(0, -12, (float x) =>
            {
                updatePos.x = x;
                transform.localPosition = updatePos;
            }, false, WalkTotalTime, EasingFunction.Ease.EaseInQuad, null);

        yield return AppUtil.Wait(2.5f);

        callback();

        // Deactivating runs OnDisable, so the dog is back at x 12 afterwards.
        gameObject.SetActive(false);
    }

    private IEnumerator WalkRobotToRight(System.Action callback)
    {
        GetComponent<Collider2D>().enabled = true;

        Vector3 updatePos = transform.localPosition;

        yield return AppUtil.Wait(2.5f);

        SetImage("MoveRight");
        yield return AppUtil.MoveEasingFloat(-12, 0, (float x) =>
            {
                updatePos.x = x;
                transform.localPosition = updatePos;
            }, false, WalkTotalTime, EasingFunction.Ease.EaseOutQuad, null);

        Animator.enabled = true;
        yield return AppUtil.WaitAnimation(Animator, null);
        Animator.enabled = false;

        SetImage("MoveRight");
        yield return AppUtil.MoveEasingFloat(0, 12, (float x) =>
            {
                updatePos.x = x;
                transform.localPosition = updatePos;
            }, false, WalkTotalTime, EasingFunction.Ease.EaseInQuad, null);

        yield return AppUtil.Wait(2.5f);

        callback();

        gameObject.SetActive(false);
    }

    private void SetImage(string image)
    {
        // Passing true includes inactive children, so a hidden sprite can be turned back on; only
        // the child whose name equals image stays active.
        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>(true);
        foreach (SpriteRenderer sprite in sprites)
        {
            sprite.gameObject.SetActive(sprite.name == image);
        }
    }

    void OnClick(GameObject clickObject)
    {
        Debug.Log("RobotDog:OnClick " + clickObject.name);
        DialogManager.ShowDialog("AdMovieDialogRobot");
    }
}
