/*
 * Shared helpers: attribute lookups for display titles and value lists, Shift-JIS lines to JSON,
 * coroutine waits and easing, sprite fades, a shuffle, the mouse world position, a share link, a
 * list shift, and posting to and fetching from the GAS URL. The coroutines do nothing until run
 * with StartCoroutine or yielded from another coroutine. Fade builds on MoveEasingFloat, FadeIn
 * and FadeOut on Fade, DelayAction on Wait, and GetGSSData on GetWWWData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// アプリ共通のユーティリティ
/// </summary>
public static class AppUtil
{
	#region 属性
	/// <summary>
	/// デバッグメニュー等に表示する名前
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
	public class TitleAttribute : Attribute
	{
		public readonly string Title;
		public TitleAttribute(string title) { Title = title; }
	}

	/// <summary>
	/// 値の候補となる、同じクラスのstatic string[]の名前
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ArrayValueAttribute : Attribute
	{
		public readonly string Name;
		public ArrayValueAttribute(string name) { Name = name; }
	}

	/// <summary>
	/// Min～Maxの番号ごとにGet/Setするクラス
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class DataRangeAttribute : Attribute { }

	public static string GetTitle(PropertyInfo property)
	{
		TitleAttribute title = property.GetCustomAttribute<TitleAttribute>();
		// Falls back to the property's own name when it has no TitleAttribute.
		return title != null ? title.Title : property.Name;
	}

	public static string[] GetValueArray(PropertyInfo property)
	{
		ArrayValueAttribute array = property.GetCustomAttribute<ArrayValueAttribute>();
		if (array == null) return null;
		// The attribute's name must be a static field of the declaring type; otherwise GetField
		// returns null and GetValue throws.
		return (string[])property.DeclaringType.GetField(array.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	}

	public static bool HasDataRangeAttribute(Type type)
	{
		// With false, an attribute on a base class does not count.
		return type.IsDefined(typeof(DataRangeAttribute), false);
	}
	#endregion

	#region データ
	[Serializable]
	public class JsonString
	{
		public string[] string_array;
	}

	/// <summary>
	/// Shift-JISの行データをJsonStringのJsonにする（空行は除く）
	/// </summary>
	public static string ConvertSJISToJson(byte[] data)
	{
		// Registering the provider makes code-page encodings such as shift_jis available on
		// runtimes that do not include them by default.
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		string text = Encoding.GetEncoding("shift_jis").GetString(data);
		JsonString json = new JsonString();
		// Splits on '\n' and strips '\r', so CRLF and LF both work; for "a\r\n\r\nb" the array is
		// ["a","b"].
		json.string_array = text.Split('\n').Select(row => row.TrimEnd('\r')).Where(row => row != string.Empty).ToArray();
		return JsonUtility.ToJson(json);
	}
	#endregion

	#region 待ち
	public static IEnumerator Wait(float seconds)
	{
		// Scaled time, so the wait stops while timeScale is 0.
		yield return new WaitForSeconds(seconds);
	}

	public static IEnumerator DelayAction(float seconds, Action action)
	{
		yield return Wait(seconds);
		action();
	}

	public static IEnumerator DelayAction(float seconds, IEnumerator routine)
	{
		yield return Wait(seconds);
		// Yielding the routine runs it nested, so the caller resumes only after it ends.
		yield return routine;
	}

	/// <summary>
	/// 現在のステートを一回再生し終わるまで待つ
	/// </summary>
	public static IEnumerator WaitAnimation(Animator animator, Action onEnd)
	{
		// Measured from the current point, so starting at 0.4 waits until 1.4; normalizedTime goes
		// past 1 for looping states.
		float start = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime - start < 1)
		{
			yield return null;
		}
		if (onEnd != null) onEnd();
	}

	/// <summary>
	/// fromからtoまでseconds秒かけてイージングで値を渡す（realtimeならtimeScaleに関係なく進む）
	/// </summary>
	public static IEnumerator MoveEasingFloat(float from, float to, Action<float> action, bool realtime, float seconds, EasingFunction.Ease ease, Action onEnd = null)
	{
		EasingFunction.Function function = EasingFunction.GetEasingFunction(ease);
		// Scaled time stops advancing at timeScale 0, so only a realtime call finishes while the
		// game is paused.
		for (float time = 0; time < seconds; time += realtime ? Time.unscaledDeltaTime : Time.deltaTime)
		{
			// The fraction runs from 0 up to just below 1.
			action(function(from, to, time / seconds));
			yield return null;
		}
		// Applies the exact end value, which the loop never reaches; with seconds of 0 only this
		// step runs.
		action(to);
		if (onEnd != null) onEnd();
	}
	#endregion

	#region フェード
	public static IEnumerator FadeIn(Object target, float seconds, Action<Object> onEnd = null)
	{
		return Fade(target, 0, 1, seconds, EasingFunction.Ease.EaseOutQuad, onEnd);
	}

	public static IEnumerator FadeOut(Object target, float seconds, Action<Object> onEnd = null)
	{
		return Fade(target, 1, 0, seconds, EasingFunction.Ease.EaseInQuad, onEnd);
	}

	/// <summary>
	/// SpriteRenderer、またはGameObject以下の全SpriteRendererのアルファを変える
	/// </summary>
	private static IEnumerator Fade(Object target, float from, float to, float seconds, EasingFunction.Ease ease, Action<Object> onEnd)
	{
		GameObject targetObject = target as GameObject;
		// A GameObject fades all child SpriteRenderers, including inactive ones; any other target
		// is cast to a SpriteRenderer, and the cast throws for other types.
		SpriteRenderer[] renderers = targetObject != null ? targetObject.GetComponentsInChildren<SpriteRenderer>(true) : new SpriteRenderer[] { (SpriteRenderer)target };
		yield return MoveEasingFloat(from, to, (float alpha) => {
			foreach (SpriteRenderer renderer in renderers)
			{
				// Renderers destroyed during the fade are skipped.
				if (renderer == null) continue;
				Color color = renderer.color;
				color.a = alpha;
				renderer.color = color;
			}
		}, false, seconds, ease);
		if (onEnd != null) onEnd(target);
	}
	#endregion

	#region その他
	/// <summary>
	/// 0～n-1をシャッフルした配列
	/// </summary>
	public static int[] RandomArray(int n)
	{
		int[] array = Enumerable.Range(0, n).ToArray();
		// Fisher–Yates: each index from the end swaps with a random index at or below it; Range's
		// upper bound is exclusive, hence i + 1; n of 0 or 1 returns the array unchanged.
		for (int i = n - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			int tmp = array[i];
			array[i] = array[j];
			array[j] = tmp;
		}
		return array;
	}

	/// <summary>
	/// マウス位置のワールド座標
	/// </summary>
	public static Vector3 GetMousePosition()
	{
		// Needs a camera tagged MainCamera; Camera.main is null otherwise.
		return Camera.main.ScreenToWorldPoint(Input.mousePosition);
	}

	/// <summary>
	/// SNSシェア（シェア画面のURLを開く）
	/// </summary>
	public static IEnumerator ShowShareDialog(string text, string url, Sprite image)
	{
		// 画面の描画を待ってから開く
		yield return null;
		// Text and url are escaped separately so their characters cannot break the query string.
		Application.OpenURL("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(text) + "&url=" + Uri.EscapeDataString(url));
	}

	/// <summary>
	/// 先頭の要素を取り除いて返す
	/// </summary>
	public static T Shift<T>(this List<T> list)
	{
		// An empty list throws ArgumentOutOfRangeException here before anything is removed.
		T first = list[0];
		list.RemoveAt(0);
		return first;
	}
	#endregion

	#region 通信
	/// <summary>
	/// GASにスプレッドシートの行を送る
	/// </summary>
	public static void PostData(string ssid, string sheet, string data, string extra)
	{
		WWWForm form = new WWWForm();
		form.AddField("ssid", ssid);
		form.AddField("sheet", sheet);
		form.AddField("data", data);
		form.AddField("extra", extra);
		// The request is started and not awaited; its response is never read.
		new WWW(App.AppInfo.GAS_URL, form);
	}

	/// <summary>
	/// GASからスプレッドシートのシートを取得する
	/// </summary>
	public static IEnumerator GetGSSData(string ssid, string sheet, Action<byte[]> callback)
	{
		// Both values are escaped, so sheet names with spaces or Japanese characters survive the
		// query.
		return GetWWWData(App.AppInfo.GAS_URL + "?ssid=" + Uri.EscapeDataString(ssid) + "&sheet=" + Uri.EscapeDataString(sheet), callback);
	}

	/// <summary>
	/// URLのデータを取得する（エラーでもサーバーの返した内容を渡す）
	/// </summary>
	public static IEnumerator GetWWWData(string url, Action<byte[]> callback)
	{
		WWW www = new WWW(url);
		yield return www;
		// An error is only logged; the callback below still receives whatever body the server
		// sent.
		if (www.error != null)
		{
			Debug.LogWarning("GetWWWData " + url + " : " + www.error);
		}
		callback(www.bytes);
	}
	#endregion
}
