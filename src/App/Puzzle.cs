namespace App
{
	/// <summary>
	/// パズル
	/// </summary>
	public static class Puzzle
	{
		//ブロック移動の分割数
		public static readonly int BLOCK_MOVE_COUNT = 10;
		//ブロック移動の１コマの待ち時間（秒）
		public static readonly float BLOCK_MOVE_WAIT = 0.02f;
	}
}
