/*
 * Holds asset download requests in one process-wide queue, created on the first GetInstance call.
 * Register appends a path and name pair, and Pop hands the pairs back in the same first-in,
 * first-out order.
 */
using System.Collections.Generic;

namespace GreatBattle
{
	/// <summary>
	/// RequestされたAssetBundleリソースのダウンロードを
	/// シーケンシャルにやっていくためのPool
	/// 
	/// GreatBattleSceneがこいつを用意して番兵として待機し、
	/// 他のクラスはRegisterをつかってリクエストを入れ、
	/// ダウンロードが終わったらLoadResourcesのなかで
	/// Popをつかって次のリソースを取得し、ダウンロードを継続する。
	/// </summary>
	public class AssetRequestPool
	{
		public class Data
		{
			public string path;
			public string name;
		}
		private Queue<Data> _requests = new Queue<Data>();

		private AssetRequestPool()
		{
		}

		private static AssetRequestPool _instance = null;
		public static AssetRequestPool GetInstance()
		{
			if (_instance == null) {
				_instance = new AssetRequestPool();
			}
			return _instance;
		}
		
		public void Register(string path, string name)
		{
			Data data = new Data();
			data.path = path;
			data.name = name;
			_requests.Enqueue(data);
		}

		/// <summary>
		/// Returns null rather than throwing on an empty queue, so a caller can keep popping until
		/// it gets null.
		/// </summary>
		public Data Pop()
		{
			if (_requests.Count == 0) {
				return null;
			}
			return _requests.Dequeue();
		}

		public bool IsEmpty()
		{
			return _requests.Count == 0;
		}
	}
}
