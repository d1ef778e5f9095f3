/*
 * Drives a character's legacy Animation component, and a horse's when one exists, from either a
 * motion type or a raw clip name. Initialize must run first: it takes the event handler, finds the
 * Animation components, and collects a MotionUtil on each weapon's parent. SetMotion remaps wait
 * and walk requests by status and HP, then plays the clip on the horse and then the body through
 * SetMotionImpl. It stores the resulting AnimationStates, records the type and asks the owner's
 * mover to refresh the move rate, which comes back through SetMoveRate. The stored states are the
 * shared handle that the stop, resume, time, speed, pause and query methods act on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// キャラクターのモーションクラス
/// </summary>
public class CharaMotion
{
	// ===============================================================
	// 変数

	// アニメイベント関係
	private CharaMotionEvent _motionEvent;

	//モーション関連
	private Animation _anim;
	/// <summary>
	/// Null when the character has no horse, so every horse call checks it first.
	/// </summary>
	private Animation _horseAnim;
	/// <summary>
	/// State of the last body clip started by SetMotion or SetSkillMotion. It is null if the clip
	/// was missing or there is no body Animation, and the getters then return their defaults.
	/// </summary>
	private AnimationState _animState;
	private AnimationState _horseAnimeState;
	/// <summary>
	/// Last motion set. It starts as None, which SetMotionImpl treats as a first play and uses a
	/// hard Play rather than a cross-fade. SetSkillMotion sets it to Skill.
	/// </summary>
	public CharaMotionType _type = CharaMotionType.None;

	/// <summary>
	/// Holds one entry per weapon whose parent exists, so at most two. Their scale is restored
	/// whenever the body motion changes.
	/// </summary>
	private List<MotionUtil>	_weaponResets = new List<MotionUtil>();
	private CharaBehavior		_myBehavior;
	//文字列テーブル
	private static readonly string[] StrMotionType =
	{
		"Walk",
		"WalkWarn",
		"Wait",
		"WaitWarn",
		"Attack",
		"Shot",
		"Guard",
		"Stun",
		"ColliHit",
		"DamageS",
		"DamageM",
		"DamageL",
		"Dead",
		"Win",
		"BlowAway",
		"Rise",
		"Fall",
		"KnockOut",
		"Blind",
		"Crackup",
		"Frozen",
		"EnemyAppear",
		"BossAppear",
		"ReviveIn",
		"ReviveOut",
		"Combo0",
		"Combo1",
		"Combo2",
		"Rush",
		"RushHit",
		"RushKnockback",
		"RiderBackWalk",
		"AnimalRun",
		"AnimalBite",
		"AnimalBackWalk",
		"Skill",
	};

	//キャラクターのモーション
	public CharaMotion( CharaBehavior parent )
	{
		// The owner supplies the character type, status, HP rate and mover that ConvertWaitAndWalk
		// and SetMotion read.
		_myBehavior = parent;
	}

	/// <summary>
	/// Indexes the name table by the enum's integer value, so the table order must follow the enum
	/// numbering; for example, index 2 gives "Wait". None returns null.
	/// </summary>
	public static string GetMotionName( CharaMotionType type )
	{
		string result = null;
		if( type != CharaMotionType.None )
		{
			result = StrMotionType[ ( int ) type ];
		}
		return result;
	}

	/// <summary>
	/// Must run before SetMotion or SetSkillMotion, which call the event handler without a null
	/// check. The weapon list is cleared first, and an existing MotionUtil is reused before one is
	/// added, so a second Initialize neither duplicates entries nor stacks components.
	/// </summary>
	public void Initialize( CharacterFactory.BodyWork work )
	{
		_motionEvent = work._event;

		//アニメーションを取得
		_anim = work._body.GetComponent< Animation >();
		if( work._horse != null )
		{
			_horseAnim = work._horse.GetComponent< Animation >();
		}
		else
		{
			_horseAnim = null;
		}

		_weaponResets.Clear();
		if( work._weapon1 != null && work._weapon1.parent != null )
		{
			Transform parent = work._weapon1.parent;
			MotionUtil motion = parent.GetComponent< MotionUtil >();
			if( motion == null )
			{
				motion = parent.gameObject.AddComponent< MotionUtil >();
			}
			_weaponResets.Add( motion );
		}
		if( work._weapon2 != null && work._weapon2.parent != null )
		{
			Transform parent = work._weapon2.parent;
			MotionUtil motion = parent.GetComponent< MotionUtil >();
			if( motion == null )
			{
				motion = parent.gameObject.AddComponent< MotionUtil >();
			}
			_weaponResets.Add( motion );
		}
	}

	/// <summary>
	/// モーションエフェクトを消す
	/// </summary>
	public void ClearMotionEffect()
	{
		// Destroys the effect the event handler spawned and blocks new ones until ResetParameter
		// runs at the next motion change.
		_motionEvent.ClearEffect();
	}

	/// <summary>
	/// 現在のタイプを返す
	/// </summary>
	public CharaMotionType GetMotionType()
	{
		return _type;
	}

	/// <summary>
	/// ステートを変更する
	/// </summary>
	public void SetMotion( CharaMotionType next_state, float speedScale = 1.0f, float totalTime = 0.0f )
	{
		//イベントフラグを切る
		_motionEvent.ResetParameter();

		//ライフ減少の警告
		next_state = ConvertWaitAndWalk( next_state );

		//馬がいたら
		if( _horseAnim != null )
		{
			// The horse goes first and passes false, so the weapons are reset only once per
			// change, by the body call.
			_horseAnimeState = SetMotionImpl( _horseAnim, next_state, speedScale, totalTime, false );
		}

		//人体のアニメーションをセット
		//ジャンプなどにより初期化に失敗している場合にnullで、処理を行うと
		//実行エラーが出てしまう
		if( _anim != null )
		{
			// The result is null when the clip for this type is absent, and later time and speed
			// calls then skip the body.
			_animState = SetMotionImpl( _anim, next_state, speedScale, totalTime, true );
		}
		// Updated only after both SetMotionImpl calls, because they read the previous type to
		// decide between Play and CrossFade.
		_type = next_state;

		//キャラにセットされた瞬間に移動速度の更新
		_myBehavior._move.UpdateMoveRate();
	}

	/// <summary>
	/// Returns null without playing anything when the clip is missing. Walk types keep speed 1
	/// here, and SetMoveRate scales them later. Other types use speedScale, or, when totalTime is
	/// nonzero, a speed that makes the clip last totalTime. For example, a length of 2 s,
	/// speedScale 1 and totalTime 0.5 give speed 4.
	/// </summary>
	private AnimationState SetMotionImpl( Animation anime, CharaMotionType next_state, float speedScale, float totalTime, bool isResetWeapon )
	{
		string name = GetMotionName( next_state );
		AnimationState state = anime[ name ];
		if( state == null )
		{
			return null;
		}

		//速度
		state.speed = 1.0f;

		//単純におけるタイプ
		if( CharaStateExt.IsWalk( next_state ) == false )
		{
			//アニメーションを調整する
			if( totalTime != 0.0f )
			{
				//合計時間に合わせて、速度調整
				state.speed = ( state.length * speedScale ) / totalTime;
			}
			else
			{
				state.speed = speedScale;
			}

			// A negative speedScale or totalTime gives a negative speed, so the clip starts at its
			// end and plays backwards.
			if( state.speed < 0.0f )
			{
				//リバースしている場合はリバース開始位置に数える
				state.time = state.length;
			}
		}

		// シュートとかでワンショットの指定があるので以下の条件分け
		if( state.wrapMode != WrapMode.Loop )
		{
			// Non-looping clips hold their last frame instead of stopping. Loop clips are left as
			// they are.
			state.wrapMode = WrapMode.ClampForever;
		}

		//フレーム調整用
		float fadeTime = 0.0f;

		//アニメーションのスタート
		switch( next_state )
		{
		// Idle and locomotion loops cut in hard after None or Dead, so there is no blend from
		// nothing or from the death pose. Otherwise they use Unity's default 0.3 s cross-fade, and
		// the weapon scale eases back over the same 0.3 s.
		case CharaMotionType.Walk:
		case CharaMotionType.WalkWarn:
		case CharaMotionType.Wait:
		case CharaMotionType.WaitWarn:
		case CharaMotionType.Blind:
		case CharaMotionType.Crackup:
		case CharaMotionType.Rush:
		case CharaMotionType.RiderBackWalk:
		case CharaMotionType.AnimalRun:
		case CharaMotionType.AnimalBackWalk:
			if( _type == CharaMotionType.None || _type == CharaMotionType.Dead ) // Noneは初期化時
			{
				anime.Play( name );
			}
			else
			{
				anime.CrossFade( name );
			}
			fadeTime = 0.3f;
			break;
		// One-shot actions rewind to 0 before fading, so repeating the same action restarts it.
		case CharaMotionType.Attack:
		case CharaMotionType.Shot:
		case CharaMotionType.Stun:
		case CharaMotionType.Win:
		case CharaMotionType.AnimalBite:
			state.time = 0.0f;
			anime.CrossFade(name);
			fadeTime = 0.3f;
			break;
		// Every other type, such as damage, death, appearances and combos, cuts in instantly with
		// no weapon easing. A reversed clip keeps the end time set above.
		default:
			if( state.speed >= 0.0f )
			{
				//リバースじゃなければ
				state.time = 0.0f;
			}
			anime.Play(name);	//アニメを再生
			fadeTime = 0.0f;
			break;
		}

		//ウェポンのリセット
		if( isResetWeapon )
		{
			// Only the body call passes true.
			WeaponReset( fadeTime );
		}

		return state;
	}

	/// <summary>
	/// Sets the current state to Once so that it ends and the queued clip follows. A nonzero time
	/// rescales the queued clip to last that many seconds. The stored states still refer to the
	/// earlier clip.
	/// </summary>
	public void PlayQueuedAnime( string animName, float time = 0.0f )
	{
		if( _animState != null ) _animState.wrapMode = WrapMode.Once;
		if( _anim != null )
		{
			AnimationState state = _anim.PlayQueued( animName );
			if( state != null && time != 0.0f )
			{
				state.time = 0.0f;
				state.speed = state.length / time;
			}

		}

		if( _horseAnim != null )
		{
			if( _horseAnimeState != null ) _horseAnimeState.wrapMode = WrapMode.Once;
			// The horse queues only clips it actually has.
			AnimationState state = _horseAnim[ animName ];
			if( state != null )
			{
				state = _horseAnim.PlayQueued( animName );
				if( state != null && time != 0.0f )
				{
					state.time = 0.0f;
					state.speed = state.length / time;
				}
			}
		}
	}

	/// <summary>
	/// Plays by clip name rather than through the type table. The type becomes Skill even when the
	/// clip is missing, so the wait, walk, blind and crackup updaters leave it alone.
	/// </summary>
	public void SetSkillMotion( string animName, float time = 0.0f, float fadeTime = 0.0f )
	{
		//イベントフラグを切る
		_motionEvent.ResetParameter();

		//人体のアニメーション
		if( _anim != null )
		{
			_animState = SetExtraMotionImpl(_anim, animName, time, fadeTime, true);
		}

		//馬にアニメーションをセット
		if( _horseAnim != null )
		{
			_horseAnimeState = SetExtraMotionImpl(_horseAnim, animName, time, fadeTime, false);
		}

		_type = CharaMotionType.Skill;
	}

	/// <summary>
	/// Always starts from time 0. A time above 0 stretches the clip to last that long. A fadeTime
	/// of 0 or less gives a hard Play, and otherwise a cross-fade of that length that the weapon
	/// reset also uses. A missing clip returns null and changes nothing.
	/// </summary>
	private AnimationState SetExtraMotionImpl( Animation anime, string animName, float time, float fadeTime, bool isResetWeapon )
	{
		AnimationState state = anime[animName];
		if( state != null )
		{
			//アニメーションを調整する
			state.time = 0.0f;
			if( time != 0.0f )
			{
				//合計時間に合わせて、速度調整
				state.speed = time == 0.0f ? 1.0f : state.length / time;
			}
			else
			{
				state.speed = 1.0f;
			}

			if( state.wrapMode != WrapMode.Loop )
			{
				state.wrapMode = WrapMode.ClampForever;
			}

			//アニメのフェードがあれば
			if( fadeTime <= 0.0f )
			{
				anime.Play(animName);
			}
			else
			{
				anime.CrossFade(animName, fadeTime);
			}

			//ウェポンのリセット
			if( isResetWeapon )
			{
				WeaponReset( fadeTime );
			}
		}
		return state;
	}

	/// <summary>
	/// With no fade, it snaps each weapon parent's scale to one at once. Otherwise MotionUtil
	/// restores the scale over the fade time.
	/// </summary>
	private void WeaponReset( float time )
	{
		//ウェポンのリセット
		foreach( MotionUtil util in _weaponResets )
		{
			if( time <= 0.0f )
			{
				util.Parent.localScale = Vector3.one;
			}
			else
			{
				util.Initialize( MotionUtil.eUtilMode.ResetScale, time );
			}
		}
	}

	/// <summary>
	//アニメを止める
	/// </summary>
	public void StopAnime()
	{
		// The stored states are kept, so PlayPrevAnime can start them again by name.
		if( _anim != null ) _anim.Stop();
		if( _horseAnim != null ) _horseAnim.Stop();
	}

	/// <summary>
	//アニメを再開する
	/// </summary>
	public void PlayPrevAnime()
	{
		// A side whose last clip was missing stays stopped.
		if ( _animState != null )
			_anim.Play( _animState.name );
		if ( _horseAnimeState != null )
			_horseAnim.Play( _horseAnimeState.name ); 
	}

	/// <summary>
	/// Both body and horse receive the same time.
	/// </summary>
	public void SetAnimeTime( float time )
	{
		if( _animState != null ) _animState.time = time;
		if( _horseAnimeState != null ) _horseAnimeState.time = time;
	}

	/// <summary>
	/// Every negative call jumps back to the clip's end, so repeated negative calls restart the
	/// reverse playback.
	/// </summary>
	public void SetAnimeSpeed( float speed )
	{
		if( _animState != null )
		{
			_animState.speed = speed;
			if( speed < 0.0f )
			{
				//リバースしている場合はリバース開始位置に数える
				_animState.time = _animState.length;
			}
		}
		if( _horseAnimeState != null )
		{
			_horseAnimeState.speed = speed;
			if( speed < 0.0f )
			{
				//リバースしている場合はリバース開始位置に数える
				_horseAnimeState.time = _horseAnimeState.length;
			}
		}
	}

	// アニメーションを返す
	public Animation GetAnime()
	{
		return _anim;
	}

	// アニメーションを返す
	public Animation GetHorseAnime()
	{
		return _horseAnim;
	}

	/// <summary>
	/// アニメーションが再生中かどうか
	/// </summary>
	public bool IsAnimePlaying()
	{
		// Checks only the body. With no body Animation it reports playing.
		if( _anim != null )
		{
			return _anim.isPlaying;
		}
		return true;
	}

	/// <summary>
	/// 再生時間を返す
	/// </summary>
	public float GetAnimeTime()
	{
		// Without a stored state, time and length read 0, speed reads 1 and the name reads null.
		float result = 0.0f;
		if( _animState != null )
		{
			result = _animState.time;
		}
		return result;
	}

	/// <summary>
	/// 再生速度を返す
	/// </summary>
	public float GetAnimeSpeed()
	{
		float result = 1.0f;
		if( _animState != null )
		{
			result = _animState.speed;
		}
		return result;
	}

	/// <summary>
	/// 再生長さを返す
	/// </summary>
	public float GetAnimeLength()
	{
		float result = 0.0f;
		if( _animState != null )
		{
			result = _animState.length;
		}
		return result;
	}

	/// <summary>
	/// カレントモーションの名称を返す
	/// </summary>
	public string GetAnimeName()
	{
		string result = null;
		if( _animState != null )
		{
			result = _animState.name;
		}
		return result;
	}

	/// <summary>
	/// 再生長さを返す
	/// </summary>
	public float GetAnimeLength( string motionName )
	{
		// Looks up any named clip on the body, not only the current one, and returns 0 if the clip
		// is absent.
		float result = 0.0f;
		if( _anim != null )
		{
			AnimationState state = _anim[ motionName ];
			if( state != null )
			{
				result = state.length;
			}
		}
		return result;
	}

	/// <summary>
	/// アニメクリップを返す
	/// </summary>
	public AnimationClip GetAnimeClip( string motionName )
	{
		if( _anim != null )
		{
			return _anim.GetClip( motionName );
		}
		return null;
	}

	/// <summary>
	/// アニメーションの再生フレームを進める移動モーションの場合スタックするため移動速度と被る
	/// </summary>
	public void SetMoveRate( float moveRate, CharaType type )
	{
		// Only walk-type motions get their playback speed matched to the move rate; for example, a
		// slow rate of 0.5 times a support rate of 1.2 gives 0.6.
		if( CharaStateExt.IsWalk( _type ) == true )
		{
			SetAnimeSpeed( moveRate );
		}
	}

	/// <summary>
	/// 歩くモーションの時にライフによって
	/// </summary>
	private CharaMotionType ConvertWaitAndWalk(CharaMotionType next_state)
	{
		//プレイヤーの評価が変わらない
		if( CharaTypeExt.IsPlayer( _myBehavior._type ) == true )
		{
			// For players, a wait request becomes Blind while blind, WaitWarn at an HP rate of 0.3
			// or less, and Wait otherwise. For example, an HP rate of 0.25 gives WaitWarn. A walk
			// request maps the same way, with Crackup in place of Blind.
			if( next_state == CharaMotionType.Wait || next_state == CharaMotionType.WaitWarn )
			{
				if( _myBehavior._status.IsBlind() == true )
				{
					next_state = CharaMotionType.Blind;
				}
				else if( _myBehavior._param.hpRate <= 0.3f )
				{
					next_state = CharaMotionType.WaitWarn;
				}
				else
				{
					next_state = CharaMotionType.Wait;
				}
			}
			else if ( next_state == CharaMotionType.Walk || next_state == CharaMotionType.WalkWarn )
			{
				if( _myBehavior._status.IsCrackup() == true )
				{
					next_state = CharaMotionType.Crackup;
				}
				else if( _myBehavior._param.hpRate <= 0.3f )
				{
					next_state = CharaMotionType.WalkWarn;
				}
				else
				{
					next_state = CharaMotionType.Walk;
				}
			}
		}
		else
		{
			// For non-players, only plain Wait and Walk are remapped, and the warning variants are
			// never chosen.
			if( next_state == CharaMotionType.Wait )
			{
				if( _myBehavior._status.IsBlind() == true )
				{
					next_state = CharaMotionType.Blind;
				}
				else
				{
					next_state = CharaMotionType.Wait;
				}
			}
			else if ( next_state == CharaMotionType.Walk )
			{
				if( _myBehavior._status.IsCrackup() == true )
				{
					next_state = CharaMotionType.Crackup;
				}
				else
				{
					next_state = CharaMotionType.Walk;
				}
			}
		}

		return next_state;
	}

	/// <summary>
	/// Reissues the current type so that ConvertWaitAndWalk picks the variant matching HP. It fires
	/// only when HP is on the other side of 0.3 from the current motion, so the motion is not
	/// restarted every call.
	/// </summary>
	public void UpdateLifeWarning()
	{
		if( CharaTypeExt.IsEnemy( _myBehavior._type ) == true )
		{
			return;
		}

		//通常と警告が順繰りに入れ替わる不具合
		if( _type == CharaMotionType.Wait || _type == CharaMotionType.Walk )
		{
			//ライフが減少状態になっていれば
			if( _myBehavior._param.hpRate <= 0.3f )
			{
				SetMotion( _type );
			}
		}
		else if ( _type == CharaMotionType.WaitWarn || _type == CharaMotionType.WalkWarn )
		{
			//ライフが回復してれば
			if( _myBehavior._param.hpRate > 0.3f )
			{
				SetMotion( _type );
			}
		}
	}

	/// <summary>
	/// 暗闇更新
	/// アイドルと歩くときが暗闇になっておりましたー
	/// </summary>
	public void UpdateBlind()
	{
		// Requesting Wait lets ConvertWaitAndWalk choose Blind while the status lasts, and Wait or
		// WaitWarn once it ends.
		if( _type == CharaMotionType.Wait || _type == CharaMotionType.WaitWarn )
		{
			if( _myBehavior._status.IsBlind() == true )
			{
				SetMotion( CharaMotionType.Wait );
			}
		}
		else if (_type == CharaMotionType.Blind )
		{
			if( _myBehavior._status.IsBlind() == false )
			{
				SetMotion( CharaMotionType.Wait );
			}
		}
	}

	public void UpdateCrackup()
	{
		// Requesting Walk lets ConvertWaitAndWalk choose Crackup while the status lasts, and Walk
		// or WalkWarn after it ends.
		if( _type == CharaMotionType.Walk || _type == CharaMotionType.WalkWarn )
		{
			if( _myBehavior._status.IsCrackup() == true )
			{
				SetMotion( CharaMotionType.Walk );
			}
		}
		else if (_type == CharaMotionType.Crackup )
		{
			if( _myBehavior._status.IsCrackup() == false )
			{
				SetMotion( CharaMotionType.Walk );
			}
		}
	}

	public void SetPauseUpdater(PauseUpdater pauseUpdater)
	{
		// Registers only the states current now, so clips started later are not added.
		if( _animState != null ) pauseUpdater.AddAnime( _animState );
		if( _horseAnimeState != null ) pauseUpdater.AddAnime( _horseAnimeState );
	}
}
