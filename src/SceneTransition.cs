/*
 * Runs an action behind a full-screen black cover: the cover fades in, the action runs while the
 * screen is fully covered, then the cover fades out. A single lazily created object, kept across
 * scene loads, owns the cover and runs each transition as a coroutine. A scene loaded through
 * LoadScene therefore swaps in unseen, and the fade-out finishes in the new scene.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 画面切り替え（全画面のカバーをフェードイン、処理、フェードアウト）
/// </summary>
public class SceneTransition : MonoBehaviour
{
    private static readonly float FADE_TIME = 0.25f;

    private static SceneTransition Instance;

    private Image Cover;

    public static void Transit(Action action)
    {
        // シーンをまたいで残すオブジェクトで実行する
        if (Instance == null)
        {
            GameObject transition = new GameObject("SceneTransition");
            DontDestroyOnLoad(transition);
            Instance = transition.AddComponent<SceneTransition>();
            Instance.Cover = new GameObject("Cover").AddComponent<Image>();
            Instance.Cover.transform.parent = transition.transform;
            Instance.Cover.gameObject.SetActive(false);
        }
        Instance.StartCoroutine(Instance.TransitCoroutine(action));
    }

    public static void LoadScene(string sceneName)
    {
        Transit(() => { SceneManager.LoadScene(sceneName); });
    }

    private IEnumerator TransitCoroutine(Action action)
    {
        // Each fade lasts FADE_TIME, 0.25 seconds, so a transition takes about half a second plus
        // the time the action needs.
        Cover.gameObject.SetActive(true);
        // timeScaleが0でも進むように実時間で
        yield return AppUtil.MoveEasingFloat(0, 1, SetAlpha, true, FADE_TIME, EasingFunction.Ease.EaseOutQuad);
        action();
        yield return AppUtil.MoveEasingFloat(1, 0, SetAlpha, true, FADE_TIME, EasingFunction.Ease.EaseInQuad);
        Cover.gameObject.SetActive(false);
    }

    private void SetAlpha(float alpha)
    {
        // Only the alpha varies: 0 lets the scene show through, and 1 hides it in black.
        Cover.color = new Color(0, 0, 0, alpha);
    }
}
