/// <summary>
/// 広告モジュール
/// </summary>
public abstract class AdModule
{
	/// <summary>
	/// 種類（AdManager.Show/Hideの名前が含まれるものが対象）
	/// </summary>
	public string Type;
	public bool IsLoaded;
	public bool IsRewarded;

	public abstract void Show ();

	/// <summary>
	/// 隠すものがない広告は何もしない
	/// </summary>
	public virtual void Hide ()
	{
	}

	public virtual bool IsReady ()
	{
		return IsLoaded;
	}

	/// <summary>
	/// 広告のイベント（OnFinishedで報酬あり）をAdManagerに渡す
	/// </summary>
	protected void OnEvent (string eventName)
	{
		if (eventName == "OnFinished") {
			IsRewarded = true;
		}
		AdManager.RaiseEvent (this, eventName);
	}
}
