namespace GreatBattle
{
	/// <summary>
	/// プレイヤーパーティに編成されたリライター
	/// ゲームとしてのプレイヤーパーティは
	/// 四組のPlayerPartyRewriterのみで表す(PlayerPartyクラス)
	/// </summary>
	public class PlayerPartyRewriter
	{
		/// <summary>
		/// データ
		/// </summary>
		private Data _data = null;
		public class Data
		{
			/// <summary>
			/// Both ids default to 0. PlayerParty treats a rewriterId of 0 or less as no rewriter
			/// set.
			/// </summary>
			public int id = 0;
			public int rewriterId = 0;
		}
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PlayerPartyRewriter()
		{
		}
		
		/// <summary>
		/// 作成
		/// </summary>
		/// <returns>RewriterData</returns>
		public static PlayerPartyRewriter Create()
		{
			PlayerPartyRewriter rewriter = new PlayerPartyRewriter();
			return rewriter;
		}
		
		/// <summary>
		/// データのセット
		/// </summary>
		/// <param name="data">データ</param>
		public PlayerPartyRewriter SetData(Data data)
		{
			_data = data;
			return this;
		}

		public int id { get { return _data.id; } }
		public int rewriterId { get { return _data.rewriterId; } }
	}
}
