/*
 * Base for scene scripts: Awake applies App.Settings.GAME_SPEED to Time.timeScale and adds a
 * DebugMenu object outside release builds. Overrides must call base.Awake to keep this.
 */
using UnityEngine;

/// <summary>
/// シーン共通の親
/// </summary>
public class SceneCommon : MonoBehaviour
{
    protected virtual void Awake()
    {
        Time.timeScale = App.Settings.GAME_SPEED;

        // 開発ビルドではデバッグメニューを出す
        if (!App.BuildInfo.IsRelease)
        {
            new GameObject("DebugMenu").AddComponent<DebugMenu>();
        }
    }

    protected virtual void Start()
    {
    }
}
