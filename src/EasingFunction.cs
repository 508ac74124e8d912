/// <summary>
/// イージング関数
/// </summary>
public static class EasingFunction
{
	public enum Ease
	{
		EaseInQuad,
		EaseOutQuad,
	}

	/// <summary>
	/// start～endの間で、value（0～1）に応じた値
	/// </summary>
	public delegate float Function(float start, float end, float value);

	public static float EaseInQuad(float start, float end, float value)
	{
		// Starts slowly: going from 0 to 10 at value 0.5 gives 0 + 10 * 0.25 = 2.5.
		return start + (end - start) * value * value;
	}

	public static float EaseOutQuad(float start, float end, float value)
	{
		// Starts fast and ends slowly: going from 0 to 10 at value 0.5 gives 0 + 10 * 0.5 * 1.5 =
		// 7.5.
		return start + (end - start) * value * (2 - value);
	}

	public static Function GetEasingFunction(Ease ease)
	{
		switch (ease)
		{
			case Ease.EaseInQuad:
				return EaseInQuad;
			// Every Ease value other than EaseInQuad lands here.
			default:
				return EaseOutQuad;
		}
	}
}
