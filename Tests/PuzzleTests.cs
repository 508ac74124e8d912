/*
 * Tests of the puzzle scene driven through the frame host. Each test loads the scene and waits for
 * the board, can overwrite the 5x5 board's sprites with Paint, then drags a block and checks
 * swaps, removed lines, the move counter and the end screens. Blocks are looked up by frame names
 * BlockFrame(i,j), where i is the column and j the row, both from 1 to 5.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PuzzleTests : GameTest
{
    static PuzzleManager Manager { get { return Find("PuzzleManager").GetComponent<PuzzleManager>(); } }

    static SpriteRenderer Block(int i, int j)
    {
        return Find("BlockFrame(" + i + "," + j + ")").GetComponentInChildren<SpriteRenderer>();
    }

    [SetUp]
    public void StartPuzzle()
    {
        SceneManager.LoadScene("Puzzle");
        // Ready once time runs at scale 1 and the last frame, (5,5), holds a PuzzleOsiri, giving
        // up after 5 seconds.
        Until(() => Time.timeScale == 1 && Find("BlockFrame(5,5)")?.GetComponentInChildren<PuzzleOsiri>() != null, 5, "board");
    }

    /// <summary>Sets the board: one row a string, R B G Y the colours and * the gift.</summary>
    static void Paint(params string[] rows)
    {
        for (int j = 1; j <= 5; j++)
        {
            for (int i = 1; i <= 5; i++)
            {
                SpriteRenderer block = Block(i, j);
                // '*' gives index 0, the gift; R, B, G and Y give 1 to 4, in that order of
                // OsiriSprite.
                int index = "*RBGY".IndexOf(rows[j - 1][i - 1]);
                block.sprite = Manager.OsiriSprite[index];
                // The renderer's object name marks the block as gift or normal.
                block.name = index == 0 ? "GiftBlock" : "OsiriBlock";
            }
        }
    }

    static void Drag(string name, float dx, float dy)
    {
        // The press must hit the named object, or the drag that follows would not move it.
        Assert.IsTrue(Host.Press(Find(name)));
        // Moves in five equal steps, one frame each, so a 150 drag moves 30 per frame.
        for (int i = 1; i <= 5; i++)
        {
            Host.MousePosition += new Vector3(dx / 5, dy / 5, 0);
            Host.Step(1 / 60f);
        }
        Host.Release();
    }

    [Test]
    public void BoardStartsWithOneGiftAndNoLine()
    {
        var names = Enumerable.Range(1, 5).SelectMany(i => Enumerable.Range(1, 5).Select(j => Block(i, j).sprite.name)).ToArray();
        // Exactly one of the 25 sprites is the gift.
        Assert.AreEqual(1, names.Count(n => n == "Gift"));
        for (int a = 1; a <= 5; a++)
        {
            for (int b = 1; b <= 3; b++)
            {
                // With b from 1 to 3, every run of three is covered: this line checks a vertical
                // run in column a, the next a horizontal run in row a.
                Assert.IsFalse(Block(a, b).sprite.name == Block(a, b + 1).sprite.name && Block(a, b).sprite.name == Block(a, b + 2).sprite.name);
                Assert.IsFalse(Block(b, a).sprite.name == Block(b + 1, a).sprite.name && Block(b, a).sprite.name == Block(b + 2, a).sprite.name);
            }
        }
    }

    [Test]
    public void SwapWithoutLineSwapsBackAndCountsNothing()
    {
        // Swapping (1,1) Blue with (2,1) Red gives the top row RBRG*, column 1 RRGYB and column 2
        // BGYBR, none with three alike, so the swap is undone.
        Paint("BRRG*", "RGYBR", "GYBRG", "YBRGY", "BRGYB");
        Drag("BlockFrame(1,1)", 150, 0);
        Frames(1);
        Assert.AreEqual("Blue", Block(1, 1).sprite.name);
        Assert.AreEqual("Red", Block(2, 1).sprite.name);
        Assert.AreEqual("5", Manager.Count.text);
    }

    [Test]
    public void LineOfThreeIsRemovedRefilledAndCounted()
    {
        Paint("BRRG*", "RGYBR", "GYBRG", "YBRGY", "BRGYB");
        // Kept so its destruction can be seen later; a destroyed Unity object compares equal to
        // null.
        SpriteRenderer removed = Block(2, 1);
        // Dragging down swaps (1,1) Blue with (1,2) Red, giving a top row of RRRG*, a line of
        // three across columns 1 to 3.
        Drag("BlockFrame(1,1)", 0, -150);
        Frames(0.5f);
        Assert.AreEqual("4", Manager.Count.text);
        Assert.AreEqual("Blue", Block(1, 2).sprite.name);
        Until(() => removed == null, 2, "faded block removed");
        Until(() => Enumerable.Range(1, 3).All(i => Block(i, 1) != null), 3, "top row refilled");
    }

    [Test]
    public void LineMadeWhileACellIsEmptyCountsOnceTheBoardIsFull()
    {
        Paint("BRRG*", "RGYBR", "GYBRG", "YBRGY", "BRGYB");
        // Marks (4,4) as moving and deletes the block in (4,5), so a cell is empty while the line
        // is made; the counter is checked only after the flag is cleared.
        PuzzleOsiri above = Find("BlockFrame(4,4)").GetComponentInChildren<PuzzleOsiri>();
        above.IsMoving = true;
        Object.Destroy(Find("BlockFrame(4,5)").GetComponentInChildren<PuzzleOsiri>().gameObject);
        Drag("BlockFrame(1,1)", 0, -150);
        Frames(0.5f);
        above.IsMoving = false;
        Until(() => Manager.Count.text == "4", 2, "move counted");
        Assert.AreEqual("Blue", Block(1, 2).sprite.name);
    }

    [Test]
    public void GiftReachingTheBottomWinsAndReturnsToWorld()
    {
        // The gift sits at (3,4); swapping (3,5) Blue with (4,5) Red turns the bottom row into
        // RRRBG, whose line of three is removed, letting the gift drop to the bottom.
        Paint("BRGYB", "RGYBR", "GYBRG", "YB*GY", "RRBRG");
        Drag("BlockFrame(3,5)", 150, 0);
        Until(() => Manager.ClearMessage.activeSelf, 3, "clear message");
        Assert.AreEqual("コインをGET！", Find("GiftText").GetComponent<Text>().text);
        Until(() => SceneManager.GetActiveScene().name == "World", 5);
    }

    [Test]
    public void NoMovesLeftIsGameOver()
    {
        Paint("BRRG*", "RGYBR", "GYBRG", "YBRGY", "BRGYB");
        // Leaves one move, so the move that makes a line uses up the last one.
        Manager.Count.text = "1";
        Drag("BlockFrame(1,1)", 0, -150);
        // Allows up to 10 seconds for the line to clear and the game-over message to appear.
        Until(() => Manager.ClearMessage.activeSelf, 10, "game over");
        Assert.AreEqual("GameOver", Manager.ClearMessage.GetComponent<Text>().text);
        Until(() => SceneManager.GetActiveScene().name == "World", 3);
    }

    [Test]
    public void BackButtonReturnsToWorld()
    {
        Click("BackButton");
        Until(() => SceneManager.GetActiveScene().name == "World", 2);
    }
}
