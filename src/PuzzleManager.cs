/*
 * Runs the swap-and-match game on a 5x5 grid of PuzzleBlock cells: it deals the opening pieces,
 * finds lines of three or more, clears them and ends the round. UpdateOsiri freezes time and
 * redeals until no line exists, then broadcasts OnGameStart and runs a first clearing pass.
 * DeleteBlockFrame is the clearing loop, called both here and from PuzzleBlock swaps. It waits
 * while cells are empty, fades out matched pieces and repeats for cascades. Once no match remains
 * and Count reads zero, it triggers game over. Clear or game over shows ClearMessage, then World
 * loads.
 */
using App;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.UI;

public class PuzzleManager : SceneCommon
{
    public GameObject OsiriBlock;
    public Sprite[] OsiriSprite;
    public Sprite[] ColorSprite;
    public GameObject ClearMessage;
    /// <summary>
    /// Remaining moves are kept only as this text; UpdateCount parses and rewrites it, and other
    /// code compares it with "0".
    /// </summary>
    public TextMesh Count;

    private string Gift = "Bone";

    public void OnGameStart()
    {
    }

    public void OnGameStop()
    {
    }

    void Awake()
    {
        base.Awake();

        ClearMessage.SetActive(false);
        Count.text = "5";
        // Sorting order 10 draws the counter in front of renderers with a lower order.
        Count.GetComponent<MeshRenderer>().sortingOrder = 10;

        StartCoroutine(UpdateOsiri());
    }

    public void UpdateCount(int value)
    {
        // int.Parse throws if the text is not a number; starting from "5", each successful swap
        // passes -1.
        int count = int.Parse(Count.text);
        count += value;
        Count.text = count.ToString();
    }

    IEnumerator UpdateOsiri()
    {
        // Time scale 0 stops PuzzleOsiri.Update from dropping pieces and stalls WaitForSeconds
        // while the board is dealt; yield return null still advances each frame.
        Time.timeScale = 0;
        // Integer Random.Range excludes the upper bound, so this picks index 6, 7 or 8 in the
        // array of all child PuzzleBlock cells, spawners included.
        int giftPosition = Random.Range(7, 10) - 1;

        List<GameObject> blockList = new List<GameObject>();
        while (true)
        {
            // The list is emptied whenever a deal contained a line, so the loop exits only after a
            // deal with no match.
            if (blockList.Count > 0)
            {
                break;
            }

            PuzzleBlock[] list = GetComponentsInChildren<PuzzleBlock>();
            foreach (PuzzleBlock block in list)
            {
                if (block.IsOutOfFrame)
                {
                    continue;
                }

                GameObject osiri = Instantiate(OsiriBlock, block.transform);
                blockList.Add(osiri);

                if (block == GetComponentsInChildren<PuzzleBlock>()[giftPosition])
                {
                    osiri.GetComponent<SpriteRenderer>().sprite = OsiriSprite[0];
                    osiri.name = "GiftBlock";
                }
                else
                {
                    // Index 0 is the gift sprite, so ordinary pieces pick from 1 upward and use
                    // the ColorSprite entry at the same index.
                    int color = Random.Range(1, OsiriSprite.Length);
                    osiri.GetComponent<SpriteRenderer>().sprite = OsiriSprite[color];
                    osiri.transform.Find("ColorBlock").GetComponent<SpriteRenderer>().sprite = ColorSprite[color];
                    osiri.name = "OsiriBlock";
                }
            }

            List<PuzzleBlock> deleteList = GetDeleteBlockList(App.Orientation.VERTICAL);
            deleteList.AddRange(GetDeleteBlockList(App.Orientation.HORIZONTAL));
            if (deleteList.Count > 0)
            {
                // Every piece of this deal is destroyed, and the next frame deals again, so play
                // never starts with a ready-made line.
                foreach (GameObject delete in blockList)
                {
                    Destroy(delete);
                }
                blockList.Clear();
            }

            yield return null;
        }
        Time.timeScale = 1;

        gameObject.BroadcastMessage("OnGameStart");

        // A first clearing pass with no callback; it waits until every cell yields a sprite before
        // judging.
        StartCoroutine(DeleteBlockFrame());
    }

    public IEnumerator DeleteBlockFrame(UnityEngine.Events.UnityAction<bool> callback = null)
    {
        PuzzleBlock[] blockArray = null;
        while (true)
        {
            // Once a clear or game-over message is showing, the loop stops with no result, and the
            // callback reports false.
            if (ClearMessage.activeSelf)
            {
                break;
            }

            List<PuzzleBlock> blockList = GetDeleteBlockList(App.Orientation.VERTICAL);
            // Null means some cell had no SpriteRenderer, such as while pieces fall, so the scan
            // retries every half second of real time.
            if (blockList == null)
            {
                yield return new WaitForSecondsRealtime(0.5f);
                continue;
            }

            blockList.AddRange(GetDeleteBlockList(App.Orientation.HORIZONTAL));
            // A cell in both a row match and a column match, or added again by a growing run,
            // appears once after Distinct.
            blockArray = blockList.Distinct().ToArray();
            break;
        }

        if (callback != null)
        {
            // The caller learns whether anything matched before the fade starts, so a PuzzleBlock
            // swap can keep or undo its move at once.
            callback(blockArray != null && blockArray.Count() > 0);
        }
        if (blockArray != null && blockArray.Count() > 0)
        {
            foreach (PuzzleBlock block in blockArray)
            {
                StartCoroutine(AppUtil.FadeOut(block.GetComponentInChildren<PuzzleOsiri>().gameObject, 0.25f,
                    (Object target) =>
                    {
                        Destroy(target);
                    }));
            }

            // After the fade, a fresh pass with no callback looks for cascades from falling
            // pieces; the chain continues until a pass finds nothing.
            yield return new WaitForSecondsRealtime(0.5f);

            StartCoroutine(DeleteBlockFrame());
        }
        else if (Count.text == "0")
        {
            // Game over is judged only after a pass finds no match, so a last move that clears a
            // line still plays out first.
            yield return new WaitForSecondsRealtime(0.5f);

            OnGameOver();
        }
    }

    List<PuzzleBlock> GetDeleteBlockList(App.Orientation orientation)
    {
        List<PuzzleBlock> deleteList = new List<PuzzleBlock>();
        // Scans five lines of five cells named BlockFrame(x,y): for VERTICAL the first index is
        // fixed per line and the second varies, for HORIZONTAL the reverse.
        for (int i = 1; i <= 5; i++)
        {
            List<PuzzleBlock> deleteBlock = new List<PuzzleBlock>();
            SpriteRenderer old = null;
            for (int j = 1; j <= 5; j++)
            {
                PuzzleBlock block = null;
                if (orientation == App.Orientation.VERTICAL)
                {
                    block = GameObject.Find("BlockFrame(" + i + "," + j + ")").GetComponent<PuzzleBlock>();
                }
                else
                {
                    block = GameObject.Find("BlockFrame(" + j + "," + i + ")").GetComponent<PuzzleBlock>();
                }
                SpriteRenderer current = block.GetComponentInChildren<SpriteRenderer>();
                if (current == null)
                {
                    // One cell without a SpriteRenderer makes the whole scan return null.
                    return null;
                }
                // A run grows while sprite names match and restarts at the current cell otherwise.
                // From its third cell on, the whole run is appended at each step, so A A A A B
                // adds 3 and then 4 entries; the caller removes the duplicates.
                if (old == null || current.sprite.name == old.sprite.name)
                {
                    deleteBlock.Add(block);
                }
                else
                {
                    deleteBlock.Clear();
                    deleteBlock.Add(block);
                }
                if (deleteBlock.Count >= 3)
                {
                    deleteList.AddRange(deleteBlock);
                }
                old = current;
            }
        }
        return deleteList;
    }

    public void OnClick(GameObject clickObject)
    {
        if (clickObject == null)
        {
            return;
        }
        switch (clickObject.name)
        {
            case "BackButton":
                OnEndGame();
                break;
            default:
                break;
        }
    }

    public void OnGameOver()
    {
        // Prevents a second end screen once clear or game over is already showing.
        if (ClearMessage.activeSelf)
        {
            return;
        }

        ClearMessage.GetComponentInChildren<Text>().text = "GameOver";
        ClearMessage.transform.Find("GiftText").gameObject.SetActive(false);
        ClearMessage.SetActive(true);

        Invoke("OnEndGame", 1.5f);
    }

    public void OnGameClear()
    {
        string name = "コイン";

        ClearMessage.transform.Find("GiftText").gameObject.SetActive(true);
        ClearMessage.transform.Find("GiftText").GetComponent<Text>().text = name + "をGET！";
        ClearMessage.SetActive(true);

        GameObject.Find("WaitDog").GetComponent<Animator>().Play("WaitDogMotionBone", 0, 0f);

        // World loads after 2.5 seconds here, one second later than after game over.
        Invoke("OnEndGame", 2.5f);
    }

    private void OnEndGame()
    {
        SceneTransition.LoadScene("World");
    }
}
