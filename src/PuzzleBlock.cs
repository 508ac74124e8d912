/*
 * Each instance is one cell of the puzzle grid that holds at most one PuzzleOsiri piece as a child
 * and links to its neighbours through NextBlockList. Cells marked out of frame act as spawners:
 * whenever they hold no piece they create one, and PuzzleOsiri lets it fall into empty cells
 * below. A drag on an in-frame cell swaps its piece with a neighbour's and asks
 * PuzzleManager.DeleteBlockFrame whether a line formed. If one did, a move is spent; otherwise the
 * pieces swap back. JudgeEnd ends the game when the gift piece reaches the bottom row.
 */
using App;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PuzzleBlock : MonoBehaviour
{
    public bool IsOutOfFrame;
    /// <summary>
    /// Indexed by the DIRECTION_ constants (left, top, right, bottom); a null entry means there is
    /// no cell that way, and a null bottom entry marks the bottom row.
    /// </summary>
    public PuzzleBlock[] NextBlockList;

    private Vector2 StartPosition;
    private bool IsDrag;
    private PuzzleManager Manager;

    private void Awake()
    {
        Manager = GetComponentInParent<PuzzleManager>();
        // Out-of-frame spawner cells get no collider, so they receive no mouse events.
        GetComponent<Collider2D>().enabled = !IsOutOfFrame;
    }


    void Update()
    {
        PuzzleOsiri child = GetComponentInChildren<PuzzleOsiri>();
        if (child == null && IsOutOfFrame)
        {
            GameObject osiri = Instantiate(Manager.OsiriBlock, transform);
            osiri.name = "OsiriBlock";

            // Starts at 1 because index 0 of OsiriSprite is the gift sprite.
            int color = Random.Range(1, Manager.OsiriSprite.Length);
            osiri.GetComponent<SpriteRenderer>().sprite = Manager.OsiriSprite[color];
            osiri.transform.Find("ColorBlock").GetComponent<SpriteRenderer>().sprite = Manager.ColorSprite[color];
        }
    }
    public void OnGameStart()
    {
        GetComponent<Collider2D>().enabled = !IsOutOfFrame;
    }

    public void OnGameStop()
    {
        GetComponent<Collider2D>().enabled = false;
    }

    void Start()
    {
        IsDrag = false;
    }

    void OnDestroy()
    {
    }

    void OnMouseDown()
    {
        StartPosition = Input.mousePosition;

        PuzzleOsiri osiri = GetComponentInChildren<PuzzleOsiri>();
        if (osiri != null)
        {
            osiri.SetAnimation(2);
        }

        IsDrag = true;
    }

    void OnMouseDrag()
    {
        if (!IsDrag)
        {
            return;
        }
        // Count holds the moves left as text; at "0" no further swap starts.
        if (Manager.Count.text == "0")
        {
            return;
        }
        Vector2 move = (Vector2)Input.mousePosition - StartPosition;
        // The swipe must exceed 100 screen pixels. Horizontal is tested first, so for a move of
        // (30, -120) neither x test passes, y is not above 100, and the bottom neighbour is
        // chosen.
        if (move.magnitude < 100)
        {
            return;
        }

        int offset = 100;
        int index = 0;
        if (move.x > offset)
        {
            index = DIRECTION_RIGHT;
        }
        else if (move.x < -offset)
        {
            index = DIRECTION_LEFT;
        }
        else if (move.y > offset)
        {
            index = DIRECTION_TOP;
        }
        else
        {
            index = DIRECTION_BOTTOM;
        }

        StartCoroutine(ExchangeNextItem(index, true));
        // Cleared so one press triggers at most one swap until the next OnMouseDown.
        IsDrag = false;
    }

    public IEnumerator ExchangeNextItem(int index, bool isDrag = false)
    {
        PuzzleBlock next = NextBlockList[index];
        if (next == null)
        {
            yield break;
        }
        // A dragged swap may not pull a piece out of a spawner cell.
        if (next.IsOutOfFrame && isDrag)
        {
            yield break;
        }

        PuzzleOsiri mine = GetComponentInChildren<PuzzleOsiri>();
        PuzzleOsiri other = next.GetComponentInChildren<PuzzleOsiri>();
        if (mine == null || other == null)
        {
            yield break;
        }
        if (mine.IsMoving || other.IsMoving)
        {
            yield break;
        }

        // Both moves take the same number of steps, so waiting on the second covers both; fix
        // false keeps JudgeEnd from running mid-swap.
        StartCoroutine(mine.MoveToBlock(next.transform, false));
        yield return StartCoroutine(other.MoveToBlock(transform, false));

        // 空きマスがあると判定が待つので、結果が返るまで待つ
        bool? delete = null;
        StartCoroutine(Manager.DeleteBlockFrame((bool result) => delete = result));
        while (delete == null)
        {
            yield return null;
        }
        // A match spends one move and checks both cells for the gift at the bottom. Otherwise the
        // pieces swap back with fix true, so JudgeEnd runs when they land.
        if (delete == true)
        {
            Manager.UpdateCount(-1);
            JudgeEnd();
            next.JudgeEnd();
        }
        else
        {
            StartCoroutine(mine.MoveToBlock(transform, true));
            StartCoroutine(other.MoveToBlock(next.transform, true));
        }
    }

    public void JudgeEnd()
    {
        // GetComponentInChildren also searches this object itself, so the first SpriteRenderer
        // found decides whether this cell holds the gift.
        if (GetComponentInChildren<SpriteRenderer>().name != "GiftBlock")
        {
            return;
        }
        if (NextBlockList[DIRECTION_BOTTOM] == null)
        {
            Manager.BroadcastMessage("OnGameStop");
            StartCoroutine("OnGameClear");
        }
    }

    IEnumerator OnGameClear()
    {
        yield return new WaitForSeconds(0.2f);
        float count = App.Puzzle.BLOCK_MOVE_COUNT;
        // The step is the distance to the top neighbour divided by the move count and scaled by
        // 1.5. Translate uses its negative, so the cell slides 1.5 cells away from the top
        // neighbour, which must exist.
        Vector3 distance = (NextBlockList[DIRECTION_TOP].transform.position - transform.position) / count;
        distance *= 15.0f / 10.0f;
        for (int i = 0; i < count; i++)
        {
            transform.Translate(-distance);
            yield return new WaitForSeconds(App.Puzzle.BLOCK_MOVE_WAIT);
        }
        Manager.OnGameClear();
    }

    void OnMouseUp()
    {
        PuzzleOsiri osiri = GetComponentInChildren<PuzzleOsiri>();
        if (osiri != null)
        {
            osiri.SetAnimation(3);
        }
        IsDrag = false;
    }

    private const int DIRECTION_LEFT = 0;
    private const int DIRECTION_TOP = 1;
    private const int DIRECTION_RIGHT = 2;
    private const int DIRECTION_BOTTOM = 3;
}
