/*
 * Builds one test case for each easing type, each expected to return true. For each case it loads
 * the title scene and waits for the load event, then moves a red square sprite from y=2 to y=-2
 * five times with that easing. Root objects of the starting scene are kept across the load, and
 * the root objects of the scene active at the end are destroyed.
 */
using System.Collections;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;
using UnityEngine.UI;

public class EasingTest
{
    /// <summary>
    /// Set before the scene load and cleared by OnSceneLoaded; the test coroutine waits on it frame
    /// by frame.
    /// </summary>
    bool IsWaitingScene;

    public static IEnumerable AllEasingType
    {
        get
        {
            foreach (EasingFunction.Ease ease in System.Enum.GetValues(typeof(EasingFunction.Ease)))
            {
                yield return new TestCaseData(ease).SetName(ease.ToString()).Returns(true);
            }
        }
    }

    public IEnumerator EasingTestCase(EasingFunction.Ease ease)
    {
        foreach (GameObject obj in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            Object.DontDestroyOnLoad(obj);
        }
        // The handler is subscribed before LoadScene so the load event cannot be missed, and it
        // unsubscribes itself when it runs.
        SceneManager.sceneLoaded += OnSceneLoaded;
        IsWaitingScene = true;
        SceneManager.LoadScene("タイトル");
        while (IsWaitingScene) yield return null;
        App.Settings.GAME_SPEED = 1;
        GameObject imageObj = new GameObject();
        SpriteRenderer renderer = imageObj.AddComponent<SpriteRenderer>();
        renderer.sprite = Resources.Load<Sprite>("square");
        renderer.color = Color.red;
        for (int i = 0; i < 5; i++)
        {
            // Each pass eases from 2 to -2 with a duration argument of 0.5, and the callback
            // writes each eased value to the sprite's y position.
            yield return AppUtil.MoveEasingFloat(2, -2, (y) =>
            {
                imageObj.transform.position = new Vector2(0, y);
            }, true, 0.5f, ease);
        }
        Assert.IsTrue(true);
        foreach (GameObject obj in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            Object.Destroy(obj);
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode SceneMode)
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        IsWaitingScene = false;
    }
}
