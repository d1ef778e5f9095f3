using UnityEngine;

/// <summary>
/// 次元の隙間.
/// </summary>
public class exDimensionHole : bhBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="exDimensionHole"/> class.
    /// </summary>
	/// <param name="chr">キャラ.</param>
	public exDimensionHole( CharaBehavior chr ) : base( chr )
	{
		mode = BehaviorState.exDimensionHole;
		// The character stays hidden for 1 second, set once here and never reset in StartTask.
		_ctr = 1.0f;
	}

	/// <summary>
	/// 実行チェック.
	/// </summary>
	/// <returns></returns>
	public override bool CheckEntry()
	{
		return true;
	}

	/// <summary>
	/// セットアップ.
	/// </summary>
	public override void StartTask()
	{
		Transform parent = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(
			"be_dimension_hole_a", null, true, true, false );

		parent.position = _chara._transform.position + GroundManager.GetOffsetEffect();

		_chara.SetVisible( false );
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override bool Execute()
	{
		_ctr -= Time.deltaTime;
		if( _ctr < 0.0f )
		{
			_chara.SetVisible( true );
			return true;
		}
		return false;
    }
}
