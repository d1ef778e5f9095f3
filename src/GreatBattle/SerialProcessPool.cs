using System;
using System.Collections.Generic;

namespace GreatBattle
{
	/// <summary>
	/// SerialProcessPoolはSerialProcessを集約するクラスです
	/// このクラスは連続処理のシーケンス制御に使います
	/// 
	/// 以下が使用例です
	///	     // 1:連続処理を記述する場合
	///		 SerialProcessPool processPool = new SerialProcessPool();
	///      processPool.Register((caller) => {
    ///          /// なんらかの処理
	///			 some process.
	///          caller.Finish(processPool);
	///      });
	///      processPool.Register((caller) => {
	///			 なんらかの処理に続く処理
	///          another process.
	///          caller.Finish(processPool);
	///      }, () => {
	///			 全ての処理が終わったあとの処理
    ///          some finished process.
	///      });
	/// 
	///      // 2:処理を開始する場合
	///      processPool.Next();
	/// </summary>
	public class SerialProcessPool
	{
		/// <summary>
		/// 処理キュー
		/// </summary>
		private Queue<SerialProcess> _processes = new Queue<SerialProcess>();
		
		/// <summary>
		/// 初期化処理のみ
		/// </summary>
		public SerialProcessPool()
		{
		}

		/// <summary>
		/// 処理を追加する
		/// </summary>
		/// <param name="process">実行する処理</param>
		/// <param name="finish">処理が終わったときの処理</param>
		public void Register(Action<SerialProcess> process, Action finish = null)
		{
			// The finish callback is only stored on the step. This class never invokes it.
			SerialProcess ret = new SerialProcess();
			ret.process = process;
			ret.finish = finish;
			_processes.Enqueue(ret);
		}

		/// <summary>
		/// SerialProcessを直接操作して処理を追加する場合
		/// </summary>
		/// <param name="serialProcess">処理構造</param>
		public void Register(SerialProcess serialProcess)
		{
			// Enqueued as is.
			_processes.Enqueue(serialProcess);
		}

		/// <summary>
		/// 処理を1つ進行する
		/// </summary>
		public void Next()
		{
			// Same as Flush, so it runs only one step.
			Flush();
		}

		/// <summary>
		/// 次の処理を取り出して実行する
		/// </summary>
		public void Flush()
		{
			// An empty queue makes this a no-op.
			if (_processes.Count == 0) {
				return;
			}
			SerialProcess process = _processes.Dequeue();
			// Only this one step runs. Later steps wait until Next or Flush is called again,
			// typically from the step through caller.Finish, as in the usage above.
			process.process(process);
		}
	}
}
