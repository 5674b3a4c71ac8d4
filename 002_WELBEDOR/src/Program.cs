namespace WELBEDOR
{
	/// <summary>
	/// プログラム本体クラス
	/// </summary>
	static class Program
	{
		/// <summary>
		/// メインメソッド
		/// </summary>
		/// <param name="args">コマンドライン引数</param>
		static void Main(string[] args)
		{
			// The using block disposes the game once Run returns.
			using(WELBEDORGame game = new WELBEDORGame())
			{
				game.Run();
			}
		}
	}
}
