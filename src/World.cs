/*
 * Runs the world scene: it fills five fixed slots with osiri picked from the active Country,
 * refills them on a wall-clock timer, switches the shown country when CountryName changes, and
 * toggles between the default view and the mofumofu view. OsiriList and OsiriPosition share
 * indices. Start, FixedUpdate, CallAllOsiri and ResetOsiri all spawn through UpdateOsiri. The last
 * two destroy the current osiri first. Mouse events are rebroadcast to children.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class World : SceneCommon
{
    /// <summary>
    /// Spawn slots in world space, each with its own z; the index here is the same index used in
    /// OsiriList.
    /// </summary>
    readonly private static Vector3[] OsiriPosition = new Vector3[] {
        new Vector3(-1.36f, 1.58f, 90f),
        new Vector3(2.64f, 0.39f, 80f),
        new Vector3(-0.14f, -1.57f, 70f),
        new Vector3(3.4f, -2.7f, 60f),
        new Vector3(-3.3f, -3.38f, 50f)
    };

    /// <summary>
    /// One WorldOsiri per slot, null when the slot is empty; Unity's overloaded null check also
    /// treats destroyed objects as empty.
    /// </summary>
    private WorldOsiri[] OsiriList;

    protected override void Awake()
    {
        // 親
        base.Awake();

        // 広告表示
        AdManager.Show("AdMobBanner");

        // もふもふを非表示
        transform.Find("MofuMofuGroup").gameObject.SetActive(false);

        // お尻配列
        OsiriList = new WorldOsiri[OsiriPosition.Length];
    }

    protected override void Start()
    {
        // 親
        base.Start();

        // 最初の一回目Call
        UpdateOsiri();
        // Schedules the next spawn in real seconds: INTERVAL minutes divided by TIME_SPEED, so
        // INTERVAL 5 and TIME_SPEED 2 give 150 seconds.
        App.PlayerStatus.NextTimeOsiri = (DateTime.Now).AddSeconds(App.Settings.INTERVAL * 60f / App.Settings.TIME_SPEED);
    }

    public void SetShadowColor()
    {
        // 現在の時間帯の影の色を適用する
        Country.TimeSet current = GetComponentInChildren<Country>().Current;
        SetShadowColor(current.ShadowColor);
    }

    public void SetShadowColor(Color shadowColor)
    {
        for (int i = 0; i < OsiriList.Length; i++)
        {
            if (OsiriList[i] != null)
            {
                OsiriList[i].SetShadowColor(shadowColor);
            }
        }
    }

	private void FixedUpdate()
	{
		// 初期表示で黒いものが写ってしまう対策
		if (!transform.Find("DefaultGroup/UICanvas").gameObject.activeSelf) return;

		// Country, OyatsuMark更新
		if (GameObject.Find("DefaultGroup/" + App.PlayerStatus.CountryName) == null)
		{
			// GameObject.Find only finds active objects, so no match means the shown country is
			// not CountryName; with timeScale at 0 FixedUpdate stops running, so the switch is
			// requested once and ChangeCountry restores the speed.
			Time.timeScale = 0;
			ChangeCountry(App.PlayerStatus.CountryName);
		}

		// おしり
		DateTime next = App.PlayerStatus.NextTimeOsiri;
		DateTime current = DateTime.Now;
		// Wall-clock time, so the check ignores timeScale; the next deadline counts from now
		// rather than from the old deadline, so a long gap brings one spawn, not several.
		if ((current - next).TotalSeconds >= 0)
        {
			App.PlayerStatus.NextTimeOsiri = current.AddSeconds(App.Settings.INTERVAL * 60f / App.Settings.TIME_SPEED);
			UpdateOsiri();
		}
    }

    public void CallAllOsiri()
    {
        for (int i = 0; i < OsiriList.Length; i++)
        {
            if (OsiriList[i] != null)
            {
                // Destroys the named container made in UpdateOsiri, not only the WorldOsiri child,
                // so the name check there stops finding it.
                Destroy(OsiriList[i].transform.parent.gameObject);
            }
        }

        // Destroy takes effect at the end of the frame; the 0.5 second delay lets the destroyed
        // slots compare as null before the refill, which here ignores every rate.
        StartCoroutine(AppUtil.DelayAction(0.5f, () => {
            UpdateOsiri(true);
        }));
    }

    public void ResetOsiri()
    {
        for (int i = 0; i < OsiriList.Length; i++)
        {
            if (OsiriList[i] != null)
            {
                Destroy(OsiriList[i].transform.parent.gameObject);
            }
        }

        StartCoroutine(AppUtil.DelayAction(0.5f, () => {
            UpdateOsiri();
        }));
    }

    public void UpdateOsiri(bool all = false)
	{
        Debug.Log("UpdateOsiri " + all);

        // All表示の場合
        if (all)
        {
            // 休憩時間があったら延長する
            for (int i = 0; i < OsiriList.Length; i++)
            {
                if (OsiriList[i] != null && OsiriList[i].RestStayTime > 0)
                {
                    OsiriList[i].RestStayTime += 1;
                }
            }
        }

        // Osiri
        Country country = GetComponentInChildren<Country>();
		Transform Group = transform.Find("OsiriGroup");
		int index = 0;

		for (int i = 0; i < country.Osiri.Length; i++)
		{
			// Containers are named after their prefab, so each prefab of the country appears at
			// most once in the group.
			if (Group.Find(country.Osiri[i].prefab.name) != null)
			{
				// すでに登録済み
				continue;
			}

			// Random.Range(0f, 1f) lies between 0 and 1, so an entry with rate 0.3 spawns on about
			// 30% of calls; all skips the roll.
			if (!all && country.Osiri[i].rate < UnityEngine.Random.Range(0f, 1f))
			{
				continue;
			}

            // 空いているか計算
            index = -1;
            // Takes the first empty slot in the order from AppUtil.RandomArray; once no slot is
            // empty, the remaining entries are not tried.
            int[] randList = AppUtil.RandomArray(OsiriPosition.Length);
            foreach (var ri in randList)
            {
                if (OsiriList[ri] == null)
                {
                    index = ri;
                    break;
                }
            }

            // 空きがなければ終了
            if (index < 0) break;

			GameObject osiri = new GameObject(country.Osiri[i].prefab.name);
			osiri.transform.position = OsiriPosition[index];
			osiri.transform.localScale = Vector3.one * App.DebugTemp.OsiriScale;
			osiri.transform.parent = Group;
			Instantiate(country.Osiri[i].prefab, osiri.transform);
			OsiriList[index] = osiri.GetComponentInChildren<WorldOsiri>();
		}

		// If nothing is in the group at all, the whole pass is rolled again until at least one
		// osiri appears.
		if (Group.GetComponentsInChildren<WorldOsiri>().Length == 0)
		{
			UpdateOsiri();
		}

		SetShadowColor();
    }

    public void OnClick(GameObject clickObject)
    {
        Debug.Log("World#OnClick " + clickObject.name);

        switch (clickObject.name)
        {
            case "BackButton":
                EndMofuMofu();
                break;

            case "OsiriButton":
                break;

            case "OyatsuButton":
                // おやつの月経過を表示するダイアログを表示する
                DialogManager.ShowDialog("OyatsuDialog");
                break;

            case "MapButton":
                // 地図
                break;

            case "PuzzleButton":
                SceneTransition.LoadScene("Puzzle");
                break;

            // The button stays disabled for 0.25 seconds against repeat taps; the analytics label
            // is the name without the ShareButton prefix, plus the current country's object name.
            case "ShareButton待機":
            case "ShareButtonもふもふ":
                // ボタンを無効
                clickObject.GetComponent<Button>().interactable = false;

                // SNSシェア
                StartCoroutine(AppUtil.ShowShareDialog(
                    LanguageManager.Get("[App]FULL_NAME"),
                    App.AppInfo.SHARE_URL,
                    null
                ));

                // 0.25秒後にボタンを元に戻す
                StartCoroutine(AppUtil.DelayAction(0.25f, () => {
                    clickObject.GetComponent<Button>().interactable = true;
                }));
                AnalyticsManager.SendEvent("SNSシェア", clickObject.name.Replace("ShareButton", string.Empty), transform.GetComponentInChildren<Country>().name);
                break;

            case "Screen":
                // フキダシ消す
                GameObject fukidasi = GameObject.Find("FukidasiSet");
                if(fukidasi != null)  fukidasi.SetActive(false);
                break;

            case "Train1":
            case "Train2":

                // The dialog name is built from the object name, e.g. Train1 opens
                // AdMovieDialogTrain1.
                DialogManager.ShowDialog("AdMovieDialog" + clickObject.name);
                break;

            case "Yacht":
            case "Katrina":
                // ダイアログを表示
                DialogManager.ShowDialog("HomeDialog");
                break;
        }
    }

    #region 国切り替え
    void ChangeCountry(string country)
    {
        // All switching happens in the transition callback: the three country groups are hidden,
        // the requested one shown, the back button sprite loaded from
        // Countries/<country>/BackButton, osiri reset, and the timeScale pause from FixedUpdate
        // lifted.
        SceneTransition.Transit(() => {
            transform.Find("DefaultGroup/日本").gameObject.SetActive(false);
			transform.Find("DefaultGroup/LA").gameObject.SetActive(false);
			transform.Find("DefaultGroup/Mexico").gameObject.SetActive(false);
			transform.Find("DefaultGroup/" + country).gameObject.SetActive(true);
            transform.Find("MofuMofuGroup/UICanvas/BackButton").GetComponent<Image>().sprite = Resources.Load<Sprite>("Countries/" + country + "/BackButton");

            ResetOsiri();
            Time.timeScale = App.Settings.GAME_SPEED;
        });
    }
    #endregion

    #region もふもふ
    public void StartMofuMofu(string name)
    {
        var current = GetComponentInChildren<Country>().Current;
        // Background and hidden effects are set before the transition, so the view opens without
        // leftovers from a previous visit.
        transform.Find("MofuMofuGroup/BGCanvas/Background").GetComponent<Image>().color = current.GroundColor;

        transform.Find("MofuMofuGroup/MofuMofuEffectParticle").gameObject.SetActive(false);
        transform.Find("MofuMofuGroup/UICanvas/LevelUpText").gameObject.SetActive(false);

        SceneTransition.Transit(() => {
            // Hiding the default canvas also makes FixedUpdate return early, pausing spawns and
            // country checks until EndMofuMofu shows it again.
            transform.Find("DefaultGroup/UICanvas").gameObject.SetActive(false);
            transform.Find("MofuMofuGroup").gameObject.SetActive(true);

            BroadcastMessage("OnStartMofuMofu", name, SendMessageOptions.DontRequireReceiver);
			App.PlayerStatus.EventCount++;
		});
    }

    public void EndMofuMofu()
    {
        SceneTransition.Transit(() => {
            transform.Find("DefaultGroup/UICanvas").gameObject.SetActive(true);
            transform.Find("MofuMofuGroup").gameObject.SetActive(false);

            BroadcastMessage("OnEndMofuMofu", null, SendMessageOptions.DontRequireReceiver);
			App.PlayerStatus.EventCount++;
		});
    }

    /// <summary>
    /// Unity calls this for presses on this object's collider; the heart particles play until
    /// OnMouseUp stops them.
    /// </summary>
    public void OnMouseDown()
    {
        BroadcastMessage("OnMouseDownScreen", null, SendMessageOptions.DontRequireReceiver);
        transform.Find("MofuMofuGroup/HeartEffectParticle").GetComponent<ParticleSystem>().Play();
    }

    public void OnMouseDrag()
    {
        BroadcastMessage("OnMouseDragScreen", null, SendMessageOptions.DontRequireReceiver);
    }

    public void OnMouseUp()
    {
        BroadcastMessage("OnMouseUpScreen", null, SendMessageOptions.DontRequireReceiver);
        transform.Find("MofuMofuGroup/HeartEffectParticle").GetComponent<ParticleSystem>().Stop();
    }

    public void DisplayLevelUpText(int level)
    {
        transform.Find("MofuMofuGroup/UICanvas/LevelUpText").GetComponent<Text>().text = "+" + level;
        transform.Find("MofuMofuGroup/UICanvas/LevelUpText").gameObject.SetActive(true);
    }

    public void ShowParticle(int index)
    {
        var mainModule = transform.Find("MofuMofuGroup/MofuMofuEffectParticle").GetComponent<ParticleSystem>().textureSheetAnimation;
        // The index picks the row of the texture sheet animation, choosing which frames the effect
        // particle shows.
        mainModule.rowIndex = index;
        transform.Find("MofuMofuGroup/MofuMofuEffectParticle").gameObject.SetActive(true);

        AudioManager.PlaySound("MofuMofuEffect");
    }
    #endregion
}
