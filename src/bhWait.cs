using UnityEngine;

/// <summary>
/// 待機行動.
/// </summary>
public class bhWait : bhBase
{
	/// <summary>
	/// Initializes a new instance of the <see cref="bhWait"/> class.
	/// </summary>
	public bhWait( CharaBehavior chr ) : base( chr )
	{
		mode = BehaviorState.Wait;
	}

	/// <summary>
	/// エントリーチェック.
	/// </summary>
	/// <returns></returns>
	public override bool CheckEntry()
	{
		// Always enterable, so this acts as the fallback when no other behaviour applies.
		return true;
	}

	/// <summary>
	/// タスク開始.
	/// </summary>
	public override void StartTask()
	{
		_chara._material.SetDirection( _chara._type );
		_chara.SetMotion( CharaMotionType.Wait );
	}

	/// <summary>
	/// タスク終了.
	/// </summary>
	public override void FinishTask()
	{
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override bool Execute()
	{
		// Never finishes on its own; it waits until another behaviour takes over.
		return false;
	}
}
