/*
 * A single puzzle piece that lives as the child of a PuzzleBlock cell. It falls into an empty cell
 * below on its own, moves between cells in fixed steps, and switches between idle, moving and
 * stopped animations. PuzzleBlock checks its IsMoving flag before starting a swap.
 */
using App;
using System.Collections;
using UnityEngine;

public class PuzzleOsiri : MonoBehaviour
{
    public bool IsMoving;

    void Awake()
    {
        IsMoving = false;
        transform.localPosition = Vector3.zero;
    }

    void Update()
    {
        if (Time.timeScale > 0 && !IsMoving)
        {
            // Acts as gravity: when the cell below holds no piece, this piece moves down and, with
            // fix left true, calls JudgeEnd on landing.
            PuzzleBlock next = GetComponentInParent<PuzzleBlock>().NextBlockList[(int)Direction.BOTTOM];
            if (next == null)
            {
                return;
            }
            if (next.GetComponentInChildren<PuzzleOsiri>() == null)
            {
                StartCoroutine(MoveToBlock(next.transform));
            }
        }
    }

    public void OnGameStart()
    {
        SetAnimation(1);
    }

    public void OnGameStop()
    {
        SetAnimation(0);
    }

    public IEnumerator MoveToBlock(Transform target, bool fix = true)
    {
        IsMoving = true;
        SetAnimation(2);

        // Reparenting first makes the target cell count as occupied and the old cell as empty at
        // once, so no second piece falls into the target and a spawner refills straight away.
        transform.parent = target;
        float count = App.Puzzle.BLOCK_MOVE_COUNT;
        Vector3 distance = (target.position - transform.position) / count;
        for (int i = 0; i < count; i++)
        {
            transform.Translate(distance);
            yield return new WaitForSeconds(App.Puzzle.BLOCK_MOVE_WAIT);
        }
        // Snapping to the cell centre removes drift left by the stepped moves.
        transform.localPosition = Vector3.zero;

        SetAnimation(1);

        IsMoving = false;

        if (fix)
        {
            GetComponentInParent<PuzzleBlock>().JudgeEnd();
        }
    }

    public void SetAnimation(int mode)
    {
        GetComponent<Animator>().Play("Empty", 0, 0f);
        GetComponent<Animator>().speed = 1;
        StopCoroutine("WaitMotion");
        // Mode 3 comes from mouse release: a resting piece goes back to idle, while a moving one
        // stays on Empty until MoveToBlock sets idle on landing.
        if (mode == 3 && !IsMoving)
        {
            mode = 1;
        }
        switch (mode)
        {
            case 1:
                StartCoroutine("WaitMotion");
                break;
            case 2:
                GetComponent<Animator>().speed = 2;
                GetComponent<Animator>().Play("OsiriBlock", 0, 0f);
                break;
            default:
                break;
        }
    }

    // ランダムな間隔でモーションを再生する.
    IEnumerator WaitMotion()
    {
        yield return new WaitForSeconds(Random.Range(0.0f, 10.0f));

        GetComponent<Animator>().speed = 1;
        GetComponent<Animator>().Play("OsiriBlock", 0, 0f);

        // Animation終了まで待つ必要あり
        yield return new WaitForSeconds(0.5f);

        GetComponent<Animator>().Play("Empty", 0, 0f);
        // Started by name so that StopCoroutine("WaitMotion") in SetAnimation can end the idle
        // loop.
        StartCoroutine("WaitMotion");
    }
}
