/*
 * Title scene that loads the World scene in the background and shows the title screen once loading
 * is ready; a click then lets World activate through SceneTransition.
 */
using App;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Title : SceneCommon
{
    private AsyncOperation LoadingOperation;

    protected override void Awake()
    {
        base.Awake();

        AdManager.Hide("Banner");

        transform.Find("TitleScreen").gameObject.SetActive(false);

        App.PlayerStatus.CountryName = "日本";
    }

    protected override void Start()
    {
        StartCoroutine(AppUtil.DelayAction(0.0f, LoadWorld()));
    }

    IEnumerator LoadWorld()
    {
        LoadingOperation = SceneManager.LoadSceneAsync("World");
        // With activation off, progress stops at 0.9 until allowSceneActivation is set, so the
        // loop below waits for 0.9 rather than 1.
        LoadingOperation.allowSceneActivation = false;

        while (LoadingOperation.progress < 0.9f)
        {
            yield return null;
        }

        transform.Find("TitleScreen").gameObject.SetActive(true);
    }

    public void OnClick(GameObject clickObject)
    {
        SceneTransition.Transit(() => { LoadingOperation.allowSceneActivation = true; });
    }
}
