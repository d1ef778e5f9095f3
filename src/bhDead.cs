/*
 * Handles a character's death. CheckEntry fires at zero hp, and StartTask runs the one-time death
 * effects unless the Dead motion is already set. Execute waits for the clip to end and, for
 * enemies, a minimum delay, after which FinishTask deactivates, queues or deletes the character.
 * For enemies, StartDead counts living big and middle bosses to decide whether this death finishes
 * the battle, ends enemy generation or shakes the camera, and whether to slow the death animation.
 * Summon thieves may drop a summon icon after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

///////////////////////////////////////////////////////////////////////////

/// <summary>
/// 死亡ビヘイビア.
/// </summary>
public class bhDead : bhBase
{
	bool _deadSlow;
	/// <summary>
	/// Self-resurrections used so far, set from outside through the property and compared with the
	/// ability's int 1 limit.
	/// </summary>
	int _resurrectCount;

	public bhDead( CharaBehavior chr )
		: base( chr )
	{
		mode = BehaviorState.Dead;
	}
	public int ResurrectCount
	{
		get
		{
			return _resurrectCount;
		}
		set
		{
			_resurrectCount = value;
		}
	}

	public override bool CheckEntry()
	{
		if( _chara._param.hp <= 0 )
		{
			return true;
		}
		return false;
	}

	public override void StartTask()
	{
		// Skipping this when Dead is already the motion keeps the one-time effects from running
		// twice; hp, death time and effect clearing run every time.
		if( _chara.GetMotion() != CharaMotionType.Dead )
		{
			AbilityEffect ability = _chara._ability.GetAbility( AbilitySkillType.ResurrectSelf );
			// For example, a limit of 1 queues a resurrection only while the count is 0.
			if( ability != null &&
				_resurrectCount < ability._param.GetInt( 1 ) )
			{
				SingletonMonoBehaviour<CharacterManager>.Instance.AddResurrect( _chara,
					ability._param.GetFloat( 1 ),
					ability._param.GetFloat( 0 ),
					ability._param.GetInt( 0 ) );
			}
			StartDead();
			_ctr = 0f;
			_chara._material.InitDirection( _chara._type, true );
			if( _chara._marker != null )
			{
				_chara._marker.SetVisible( false );
			}
		}

		_chara._param.hp = 0;
		_chara._lastDeadTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime();
		_chara._effect.Clear( false );
	}

	void StartDead()
	{
		if( _chara._type.IsPlayer() )
		{
			SingletonMonoBehaviour<InterfaceManager>.Instance.StartDeadCutIn( _chara );
			
			if( _chara.IsSummon() )
			{
				SingletonMonoBehaviour<SummonManager>.Instance.FinishSummon();
			}
			if( SingletonMonoBehaviour<InterfaceManager>.Instance.GetCurrentChara() == _chara )
			{
				SingletonMonoBehaviour<InterfaceManager>.Instance.UnselectChara();
			}
		}else
		{
			// シーフであればキャラスキルによるアップはかからないので.
			if( !JobTypeExt.IsThief( _chara._param.jobType ) )
			{
				List<CharaBehavior> players = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas();
				foreach( CharaBehavior player in players )
				{
					if( player.CanAction() )
					{
						player._ability.AbilityDeadUp();
					}
				}
			}

			_chara.SetMotion( CharaMotionType.Dead, 1f, 0f );

			EnemyManager enemyManager = SingletonMonoBehaviour<EnemyManager>.Instance;

			Vector3 itemDropPos = _chara._bodyTransform.position;
			itemDropPos.y += 1f;

			Collider col = _chara._bodyTransform.GetComponent<Collider>();
			col.enabled = false;

			// 宝箱落とす.
			if( _chara._enemyInfo != null && _chara._enemyInfo.treasure != TreasureType.None &&
				GreatBattle.TransitionManager.GetInstance().isBattle == false )
			{
				SingletonMonoBehaviour<BattleManager>.Instance.ProduceTreasureBox( itemDropPos, _chara._enemyInfo.treasure, _chara._enemyInfo.enemyIdx );
				// Cleared so the same enemy cannot drop its treasure again.
				_chara._enemyInfo.treasure = TreasureType.None;
			}

			_deadSlow = false;
			{
				List<CharaBehavior> enemies = SingletonMonoBehaviour<CharacterManager>.Instance.GetEnemies();
				bool bighit = false;
				int bigBossRest = 0;
				int mddleBossRest = 0;
				foreach( var enemy in enemies ){
					if( enemy._param.bossFlag == BossFlag.Big ){
						bighit = true;
						if( enemy.IsAlive() ){
							++bigBossRest;
						}
					}else if ( enemy._param.bossFlag == BossFlag.Middle ){
						if( enemy.IsAlive() ){
							++mddleBossRest;
						}
					}
				}
				// The cases are checked in order. With no big boss, final wave done and every
				// enemy dead, the battle finishes with a slowed death. If a big boss exists and
				// none is alive, the result is recorded and finished the same way. With no big
				// boss, when this was a middle boss and none remain, everyone is killed and
				// generation stops. Otherwise, if all enemies are dead, only generation stops.
				if( !bighit && (enemyManager.IsFinalWaveFinish() && enemies.All( enemy => !enemy.IsAlive() ) ) ){
					
					
					_chara._motion.SetAnimeSpeed( 0.3f );
					_deadSlow = true;
					enemies.ForEach( enemy => enemy.ForceDead() );

					enemyManager.FinishGenerate();

					SingletonMonoBehaviour<BattleManager>.Instance.BossFinish( _chara );
				}else if( bighit && bigBossRest == 0 ){
					SingletonMonoBehaviour<RecordManager>.Instance.SetDummyE( _chara._param.cid, _chara._enemyInfo.hp, DataManager.battle.rule.strength_hp, _chara._param.hpMax );
					_chara._motion.SetAnimeSpeed( 0.3f );
					_deadSlow = true;
					enemies.ForEach( enemy => enemy.ForceDead() );
					
					enemyManager.FinishGenerate();
					
					SingletonMonoBehaviour<BattleManager>.Instance.BossFinish( _chara );
				}
				else if ( !bighit && _chara._param.bossFlag == BossFlag.Middle && mddleBossRest == 0 ){
					enemies.ForEach( enemy => enemy.ForceDead() );
					enemyManager.FinishGenerate();
					
					SingletonMonoBehaviour<CameraManager>.Instance.SetShake( 1f, 1f );
				}
				else if(enemies.All( enemy => !enemy.IsAlive() ) )
				{
					// ファイナルウェーブ出現前に即死させた場合にFinishGenerateが呼ばれないので.
					enemyManager.FinishGenerate();

					SingletonMonoBehaviour<CameraManager>.Instance.SetShake( 1f, 1f );
				}
			}
		}

		if( _chara._param.IsSummonThief() )
		{
			// A summon thief drops an icon unless the final wave has already finished generating.
			if( !SingletonMonoBehaviour<EnemyManager>.Instance.IsFinalWave() || !SingletonMonoBehaviour<EnemyManager>.Instance.IsEndGenerate )
			{
				_chara.StartCoroutine( CreateSummonIcon() );
			}
		}
	}

	public override void FinishTask()
	{
		base.FinishTask();
		
		// Players are deactivated with abilities and status reset; enemies with a repeat type are
		// queued and hidden; all others are deleted.
		if( _chara._type.IsPlayer() )
		{
			_chara.SetActive( false );
			_chara._ability.RemoveAllEffect();
			_chara._ability.Update( false );
			_chara.ResetStatus();

			SingletonMonoBehaviour<EnemyManager>.Instance.CreateThief( true );
			SingletonMonoBehaviour<SummonManager>.Instance.RemoveFreeSummon( _chara );
		}else if( _chara._enemyInfo != null && _chara._enemyInfo.repeat_type > 0 )
		{
			SingletonMonoBehaviour<CharacterManager>.Instance.AddRepeat( _chara );
			_chara.SetActive( false );
		}else
		{
			//消す.
			SingletonMonoBehaviour<CharacterManager>.Instance.DeleteCharaBehavior( _chara, false );
		}

		if( _chara._marker != null )
		{
			_chara._marker.SetVisible( true );
		}
	}

	IEnumerator CreateSummonIcon()
	{
		float wait = 0.7f;

		yield return new WaitForSeconds( wait );
		
		Vector3 pos3d = _chara._transform.position;
		if( _chara._param.IsSummonThief() )
		{
			pos3d = _chara._horseTransform.GetChild( 0 ).position;
		}

		Vector3 pos2d = SingletonMonoBehaviour<CameraManager>.Instance.GetPositionWorldToGui( pos3d );
		pos2d.z = 0f;

		// Outside PVP, a 25 percent roll (0 to 99 below 25) gives a type 0 icon tied to a random
		// living non-helper player, and nothing if no such player exists; otherwise a type 2 icon
		// with no player.
		if (!SingletonMonoBehaviour<BattleSettingManager>.Instance.PVP && Random.Range (0, 100) < 25) 
		{

			List<CharaBehavior> players = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers().Where( x => x.IsHelperSummon == false && x.IsAlive() ).ToList();

			int select = Random.Range( 0, players.Count );
			if( select < players.Count && players.Count > 0 )
			{
				SingletonMonoBehaviour<SummonManager>.Instance.CreateSummonIcon( 
					pos2d,
					0,
					players[ select ],
					0,
					0f );
			}
		} else 
		{
			SingletonMonoBehaviour<SummonManager>.Instance.CreateSummonIcon( 
				pos2d,
				2,
				null,
				0,
				0f );
		}
	}

	public override bool Execute()
	{
		_ctr += Time.deltaTime;

		// 死亡モーションが途中で止まることがあるので再生する.
		if( !_chara._motion.IsAnimePlaying() )
		{
			_chara.SetMotion( CharaMotionType.Dead, 1f, 0f );
		}
		// True while the clip time is still below its length, so !bEndDeadMotion means the clip
		// has reached its end.
		bool bEndDeadMotion = _chara._motion.GetAnimeTime() < _chara._motion.GetAnimeLength();

		// A player finishes as soon as the clip ends, with no minimum wait.
		if( _chara._type == CharaType.Player )
		{
			return !bEndDeadMotion;
		}

		// Enemy status gauges are hidden once one second has passed.
		if( _ctr > 1.0f ){
			if( _chara._statusGauge != null ){
				_chara._statusGauge.SetActive( false );
			}
		}

		// Enemies end only when both the minimum time has passed (4 s after a slowed finish, 2 s
		// otherwise) and the clip has ended.
		bool timeSpan = _deadSlow ? _ctr > 4f : _ctr > 2f;
		return timeSpan && !bEndDeadMotion;
	}
};
