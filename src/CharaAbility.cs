/*
 * Keeps track of the ability effects that act on one battle character and turns them into stat
 * modifiers, statuses and heals. Each frame, Update re-checks the character's AbilityInfos against
 * their activation conditions. Each active info is handed to this character, or to every
 * character, whose AddEffect filters it by scope, receive condition and target and creates
 * AbilityEffect entries. New effects are started once, then ticked every frame. Any add or removal
 * sets a dirty flag, which makes the owner's parameters recalculate and rebuilds a bit array used
 * for fast HasAbility lookups. Combat code reads the result through query methods such as
 * GetAttack, GetDefense and the kill, hit and drain hooks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Each battle character holds one instance, which other code reaches as chara._ability; effects in
/// its list may come from another character's ability, recorded as the effect's parent.
/// </summary>
public class CharaAbility
{
	/// <summary>
	/// Number of derive levels FinishEffect walks when it removes derived extra abilities; it
	/// matches the four integer slots (0 to 3) that GetDeriveAbilityID can return.
	/// </summary>
	public const int DeriveAbilityMax = 4;


	/// <summary>
	/// Owning character; every condition, position, status and parameter read in this class goes
	/// through it unless another character is passed in explicitly.
	/// </summary>
	private CharaBehavior _myBehavior;

	/// <summary>
	/// Effects currently applied to this character, in insertion order; lookups that return "the
	/// first match" depend on this order.
	/// </summary>
	private List<AbilityEffect> _effects = new List<AbilityEffect>();

	/// <summary>
	/// Set whenever an effect is added or removed; Update and UpdateParameter test it to decide
	/// whether CalcAbility and SetupFlag must run, then clear it.
	/// </summary>
	private bool _dirty;

	/// <summary>
	/// One bit per AbilitySkillType value, set by SetupFlag for every enabled effect so HasAbility
	/// avoids scanning the list; types numbered 405 or higher are never flagged.
	/// </summary>
	private BitArray _abilityHaveFlag = new BitArray ( 405 );

	/// <summary>
	/// Count of AbilityDeadUp calls for this character, read by the DeadEnemyLower and
	/// DeadEnemyHigher conditions.
	/// </summary>
	private int _deadEnemyNum;


	public CharaAbility( CharaBehavior parent )
	{
		this._myBehavior = parent;
	}

	/// <summary>
	/// Returns the live list, so anything a caller adds or removes changes this object's state
	/// directly.
	/// </summary>
	public List<AbilityEffect> Effects
	{
		get
		{
			return this._effects;
		}
	}

	/// <summary>
	/// An outside setter can force CalcAbility and SetupFlag on the next Update by setting this to
	/// true.
	/// </summary>
	public bool Dirty
	{
		get
		{
			return this._dirty;
		}
		set
		{
			this._dirty = value;
		}
	}

	/// <summary>
	/// Every info of the owner ends up disabled. Its effects are taken out of this character's own
	/// list only while a BattleManager singleton exists, so outside battle the flags are cleared
	/// without finishing any effect.
	/// </summary>
	public void DisableAll()
	{
		bool exist = SingletonMonoBehaviour<BattleManager>.Exists();

		foreach( var i in _myBehavior._param.AbilityInfos )
		{
			if (exist)
			{
				this.RemoveEffect(i);
			}
			i.Enable = false;
		}
	}

	/// <summary>
	/// The bit array lets a missing type return null at once. Otherwise the first enabled effect of
	/// that type in list order is returned. The bit array reflects the last SetupFlag call, so an
	/// effect added since then is not found until the next recalculation.
	/// </summary>
	public AbilityEffect GetAbility( AbilitySkillType type )
	{
		if ( HasAbility( type ) == false ) return null;

		for( int i = 0; i < this._effects.Count; i++ )
		{
			var effect = this._effects[i];
			var param = effect._param;
			if ( param.ability_effect_type == type && effect._info.Enable ) return effect;
		}

		return null;
	}

	/// <summary>
	/// Returns null, not an empty list, when the type's bit is clear, which is why every caller
	/// null-checks. If the bit is set but no enabled effect matches, the result is an empty list.
	/// </summary>
	public List<AbilityEffect> GetAbilityList( AbilitySkillType type )
	{
		if ( HasAbility( type ) == false ) return null;

		var result = new List<AbilityEffect>();
		for( int i = 0; i < this._effects.Count; i++ )
		{
			var effect = this._effects[i];
			var param = effect._param;
			if ( param.ability_effect_type == type && effect._info.Enable ) result.Add( effect );
		}
		return result;
	}

	/// <summary>
	/// Scans the list directly without the bit-array check, and the "as" cast yields null when the
	/// effect has no logic object or its logic is of another class.
	/// </summary>
	public T GetAbilityClass<T>( AbilitySkillType type ) where T : abBase
	{
		for( int i = 0; i < this._effects.Count; i++ )
		{
			var effect = this._effects[i];
			if ( effect._param.ability_effect_type == type && effect._info.Enable ) return effect._ability as T;
		}
		return null;
	}

	/// <summary>
	/// BitArray.Get throws ArgumentOutOfRangeException for indexes outside 0 to 404, so only type
	/// values below 405 may be passed.
	/// </summary>
	public bool HasAbility( AbilitySkillType ab )
	{
		return _abilityHaveFlag.Get( (int)ab );
	}

	/// <summary>
	/// Rebuilds the lookup from scratch: everything is cleared first so bits of removed or disabled
	/// effects cannot linger.
	/// </summary>
	void SetupFlag()
	{
		this._abilityHaveFlag.SetAll(false);
		for( int i = 0; i < this._effects.Count; i++ )
		{
			var effect = this._effects[i];
			int a = (int)effect._param.ability_effect_type;
			if ( effect._info.Enable && a < this._abilityHaveFlag.Length ) this._abilityHaveFlag.Set( a, true );
		}
	}

	public void Update(bool updateEffect = true)
	{
		// Re-evaluates every info first, so effects for newly active abilities exist before
		// removal and derive handling run below.
		this.UpdateParameter(false);

		// Scans from the end and stops after the first disabled or no-longer-qualifying effect.
		// RemoveEffect can drop several entries sharing that info, which would invalidate the
		// index, so at most one info is removed per call. Because CheckRecieveCondition fails
		// while this character is inactive, inactive characters shed effects one info per frame.
		for( int i = this._effects.Count - 1; i >= 0; i-- )
		{
			var effect = this._effects[i];
			if ( effect._info.Enable == false || CheckRecieveCondition( effect._info, effect._parent ) == false )
			{
				this.RemoveEffect( effect._info );
				this._dirty = true;
				break;
			}
		}

		// Derive abilities are resolved only while an effect has not started yet. Each resulting
		// ID is added as an Extra ability on the owner, and UpdateParameter runs again so the new
		// infos are distributed in this same call.
		var deriveList = false;
		for( int i = 0; i < this._effects.Count; i++ )
		{
			var effect = this._effects[i];
			if (effect._isStart == false)
			{
				var deviveIds = GetDeriveID(effect._param);
				if (deviveIds != null)
				{
					foreach(var deviveId in deviveIds )
					{
						AddExtraAbility( deviveId, effect._param );
						deriveList = true;
					}
				}
			}
		}
		if (deriveList) this.UpdateParameter(false);

		// Passing false skips starting and ticking effects, leaving newly added ones unstarted, so
		// their derive IDs are evaluated again on the next call.
		if (updateEffect)
		{
			this.UpdateEffect();
		}
		// Catches the dirty flag set by the removal loop above when no second UpdateParameter ran
		// to clear it.
		if( this._dirty )
		{
			this._myBehavior._param.CalcAbility( this._effects );
			this.SetupFlag();
			this._dirty = false;
		}
	}

	/// <summary>
	/// StartEffect runs before _isStart is set, so each effect gets exactly one start call and is
	/// then ticked every frame after that, including this one.
	/// </summary>
	public void UpdateEffect()
	{
		for( int i = 0; i < this._effects.Count; i++ )
		{
			var effect = this._effects[i];
			if (effect._isStart == false)
			{
				this.StartEffect(effect);
				effect._isStart = true;
			}
			this.UpdateEffect(effect);
		}
	}

	/// <summary>
	/// Walks backwards because infos flagged Remove are deleted in place.
	/// </summary>
	void UpdateParameter(bool force)
	{
		for( int i = this._myBehavior._param.AbilityInfos.Count - 1; i >= 0; i-- )
		{
			var info = this._myBehavior._param.AbilityInfos[i];
			if ( info.Remove )
			{
				this._myBehavior._param.AbilityInfos.RemoveAt( i );
				continue;
			}

			// The info's Enable flag is overwritten with this result after distribution, so Enable
			// always holds the last activation check.
			var sendCondition = CheckSendCondition(info); //適用条件があるか

			info.CheckFirst( sendCondition );	//ファーストターゲットの判定をするフラグのリセット

			// Distribute runs every frame while active; AddEffect's duplicate check keeps repeated
			// calls from creating more effects.
			if (sendCondition)
			{
				this.Distribute( info );
			}
			else
			{
				// Only infos that were enabled last frame have effects to remove, so a
				// still-inactive info causes no removal work.
				if ( info.Enable ) this.RemoveEffect( info );
			}

			info.Enable = sendCondition;
		}

		// force lets Reset recalculate even when nothing changed; the flag is cleared in every
		// case.
		if ( force || this._dirty )
		{
			this._myBehavior._param.CalcAbility( this._effects );
			this.SetupFlag();
		}
		this._dirty = false;
	}

	/// <summary>
	/// Self-scoped abilities go to the owner only. Any other scope is offered to every character
	/// from GetCharas, the owner included, and each receiver's AddEffect decides per effect slot
	/// whether it applies.
	/// </summary>
	void Distribute( AbilityInfo info )
	{
		if ( info.Param.scope == AbilityScopeType.Self )	//自分しか適用しないスキル
		{
			this.AddEffect( info, this._myBehavior );
		}
		else
		{
			var allChara = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas();//全キャラ適用するスキル

			for( int i = 0; i < allChara.Count; i++ )
			{
				var chara = allChara[i];
				chara._ability.AddEffect( info, this._myBehavior );
			}
		}
	}

	/// <summary>
	/// The new info is stored in the owner's AbilityInfos with type Extra and the deriving
	/// parameter attached, so the next UpdateParameter distributes it like any other ability.
	/// </summary>
	public void AddExtraAbility( int abilityId, abilityEffectParameter derived = null )
	{
		this._myBehavior._param.AddAbility( abilityId, AbilityAddType.Extra, derived );
	}

	public void RemoveExtraAbility( int abilityId )
	{
		this._myBehavior._param.RemoveAbility( abilityId, AbilityAddType.Extra );
	}

	/// <summary>
	/// Creates at most one AbilityEffect per effect slot of the info for this receiver. Some checks
	/// reject the whole info by returning: the duplicate check, the extra-scope check and the
	/// receive-condition check. Others skip just one slot: scope, effect target, update and first
	/// target. The dirty flags are set only when the loop runs to the end, even if no slot passed.
	/// </summary>
	void AddEffect( AbilityInfo info, CharaBehavior parent )
	{
		//アビリティとして適用する条件を満たしているか（対象か、条件に合っているかなど）
		bool isAddEffect = false;
		bool isRecieveCondition = false;
		bool isExtraScope = false;

		// Kept for the duplicate comparison below; because the same info object is also compared,
		// the id test only adds to a match that is already exact.
		int abilityId = info.Param.ability_id;

		//スキル効果は４個あるので、それぞれ で繰り返し
		for( int j = 0; j < info.Param.Effects.Length; j++ )
		{
			var param = info.Param.Effects[j];
			if ( param == null ) continue;

			// The duplicate check runs at the first non-null slot only. If this parent already has
			// an effect from this info here, the whole info is ignored, so a parent-and-info pair
			// is applied once until RemoveEffect takes it out.
			if (isAddEffect == false)	//まだアビリティ適用の判定が一回も呼ばれてない場合のみ通る
			{
				for( int i = 0; i < this._effects.Count; i++ )
				{
					var exist = this._effects[i];

					//親も、AbilityInfoも、スキルIDも同じなら.（つまり同じアビリティなら）
					if ( exist._parent == parent && exist._info == info && exist._info.Param.ability_id == abilityId )
					{
						return;
					}
				}

				isAddEffect = true;
			}

			//効果番号ごとの範囲に自分が含まれないならcontinue
			if (CheckScope( info.Param.scope, parent, this._myBehavior, j) == false) continue;

			// The extra-scope and receive-condition checks run once, at the first slot whose scope
			// matches; a failure there abandons every later slot too.
			if (isExtraScope == false)
			{
				// Extra Scope Check
				if (CheckExtraScope(info, parent) == false) return ;

				isExtraScope = true;
			}

			//自分が獲得した時の条件チェック
			if (isRecieveCondition == false)
			{
				if ( CheckRecieveCondition( info, parent ) == false ) return ;

				isRecieveCondition = true;
			}

			//スキル内容のチェック
			//自分に対して効果を出すかの判定（自分に１０％バフのスキル、敵に１０％バフのスキルなら敵に対して適用されてる場合）
			if ( this.CheckEffectTarget( param ) == false ) continue;

			//いかす・セリフなどのように、一度だけ効果を及ぼす
			if (this.CheckEffectUpdate(param, info) == false ) continue;

			//ここのスキル効果は対象でない場合に適用しないのでcontinue！
			if ( this.CheckTargetScope( info.Param, param, parent, j, info.IsFirst ) == false ) continue;

			//↑の条件をすべてクリアしていたらアビリティ用クラスを生成、設定
			var effect = new AbilityEffect();
			// Reaching here means every check passed for slot j; one effect is made per passing
			// slot, so a single ability can add several entries to the list.
			effect.Initialize( info, param, this._myBehavior, parent );
			this._effects.Add( effect );
		}
		// The owner's status is also marked dirty because the new effects can change its displayed
		// or computed status.
		this._dirty = true;
		this._myBehavior._status.Dirty = true;
	}

	//アビリティ効果対象チェック
	public bool CheckEffectTarget( abilityEffectParameter param )
	{
		if ( param == null ) return false;
		if ( param.target == 0 ) return true;

		//パラメータ補正(ブーストとか)系で対象を指定していない場合、判定しない（ブーストアップアビリは、targetで「魔剣士に影響を与える」という設定しかされてないから、魔剣士以外を対象にしたらfalseで、ブーストアップ効果を及ぼすクラスが生成、実行されない）
		//聖者が味方支援で魔剣士にブーストアップであれば、魔剣士にはClassが生成されて、動く
		var effectType = param.ability_effect_type;

		if ( effectType == AbilitySkillType.ParamUp ||
			 effectType == AbilitySkillType.Regenerate ||
			 effectType == AbilitySkillType.Heal ||
			 effectType == AbilitySkillType.AttackFlag ||
			 effectType == AbilitySkillType.GuardFlag )
		{
			if (CheckTarget(param.target, this._myBehavior ) == false ) return false;
		}

		return true;
	}

	//アビリティ効果更新判定
	public bool CheckEffectUpdate( abilityEffectParameter param, AbilityInfo info )
	{
		if (param == null) return false;

		var effectType = param.ability_effect_type;

		// 初回は無条件
		if (info.IsFirst) return true;

		//バッドステータス効果に関しては「効果中は再度かからない」
		if ( effectType == AbilitySkillType.BadStatus && param.GetInt(0) != 1 ) return false;

		//HP回復に関しては「発動時点に回復のみ。以降は重複しない」
		if ( effectType == AbilitySkillType.Heal ||
			 effectType == AbilitySkillType.RescueHeal ||
			 effectType == AbilitySkillType.Resurrection ) return false;

		return true;
	}

	/// <summary>
	/// ability.ability_scopeに合致してるかチェック ＋ IsFirst
	/// 自分適用効果の範囲スキル、聖者の如くチェック
	/// </summary>
	public bool CheckTargetScope( abilityParameter ability, abilityEffectParameter effect, CharaBehavior parent, int no, bool IsFirst )
	{
		if ( ability == null || effect == null ) return false;

		AbilityFirstTarget firstTarget = effect.target_scope;
		if ( firstTarget != AbilityFirstTarget.None )
		{
			//ファーストターゲットの指定がされていることになる

			if ( IsFirst )
			{
				//対象になり得るキャラを全て取得する
				List<CharaBehavior> charas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas( this._myBehavior._type );
				List<CharaBehavior> targets = new List<CharaBehavior>();
				foreach ( CharaBehavior chara in charas )
				{
					//parent自身は除外
					if (chara == parent) continue;

					if (chara.IsTargetable() == false) continue;

					//現時点で対象になってるか	自分＝攻撃者（ブーストとか）
					if (CheckScope(ability.scope, parent, chara, no) == false) continue;

					//対象の発動条件のチェック
					if (chara._ability.CheckCondition( ability.ReceiveCondition, parent, true ) == false) continue;

					//対象の効果に問題が無いか
					if (chara._ability.CheckEffectTarget(effect) == false) continue;

					//ここに来たcharaたちが対象になり得るキャラたち

					targets.Add( chara );
				}

				//上記の対象者の中から優先ターゲットを判定
				return this.CheckFirstTargetImpl(firstTarget, targets);
			}
			return false;
		}

		return true;
	}


	//優先ターゲットの判定(HP率最低とか、レベル最低とか)
	bool CheckFirstTargetImpl( AbilityFirstTarget target, List<CharaBehavior> charas )
	{
		CharaBehavior result = null;

		switch( target )
		{
		case AbilityFirstTarget.HpRateLowest:
			{
				//HP最低を選択
				float minRate = float.MaxValue;
				foreach ( var chara in charas )
				{
					if( chara._param.hpRate < minRate )
					{
						result = chara;
						minRate = chara._param.hpRate;
					}
				}
			}
			break;
			
		case AbilityFirstTarget.HpRateHighest:
			{
				//HP最大を選択
				float maxRate = float.MinValue;
				foreach ( var chara in charas )
				{
					if( maxRate < chara._param.hpRate )
					{
						result = chara;
						maxRate = chara._param.hpRate;
					}
				}
			}
			break;
		
		case AbilityFirstTarget.AtkLowest:
			{
				//攻撃力最低を選択
				int minAtk = int.MaxValue;
				foreach ( var chara in charas )
				{
					// Effective attack is the floored product of base attack and the support rate;
					// attack 100 with rate 1.25 compares as 125.
					int atk = Mathf.FloorToInt( chara._param.atk * chara._support.GetSupportAttackRate() );
					if( atk < minAtk )
					{
						result = chara;
						minAtk = atk;
					}
				}
			}
			break;

		case AbilityFirstTarget.AtkHighest:
			{
				//攻撃力最大を選択
				int maxatk = 0;
				foreach ( var chara in charas )
				{
					int atk = Mathf.FloorToInt( chara._param.atk * chara._support.GetSupportAttackRate() );
					if( maxatk < atk )
					{
						result = chara;
						maxatk = atk;
					}
				}
			}
			break;

		case AbilityFirstTarget.LvLowest:
			{
				//レベル最低を選択
				int minLv = int.MaxValue;
				foreach ( var chara in charas )
				{
					int lv = chara._param.level;
					if( lv < minLv )
					{
						result = chara;
						minLv = lv;
					}
				}
			}
			break;

		case AbilityFirstTarget.LvHighest:
			{
				//Lv最大を選択
				int maxLv = 0;
				foreach ( var chara in charas )
				{
					int lv = chara._param.level;
					if( maxLv < lv )
					{
						result = chara;
						maxLv = lv;
					}
				}
			}
			break;
		}

		return ( result == this._myBehavior );
	}



	/// <summary>
	/// Removes every effect created from this info, whatever its parent. FinishEffect runs before
	/// each entry leaves the list, so starting logic, visibility and derived extras are undone
	/// first.
	/// </summary>
	void RemoveEffect( AbilityInfo info )
	{
		for( int i = this._effects.Count - 1; i >= 0; i-- )
		{
			if ( this._effects[i]._info == info )
			{
				this.FinishEffect( this._effects[i] );
				this._effects.RemoveAt( i );
				this._dirty = true;
				this._myBehavior._status.Dirty = true;
			}
		}
	}

	/// <summary>
	/// Dirty flags are set only when the list was non-empty; the bit array is not rebuilt here, so
	/// HasAbility stays stale until the next recalculation.
	/// </summary>
	public void RemoveAllEffect()
	{
		for( int i = this._effects.Count - 1; i >= 0; i-- )
		{
			this.FinishEffect( this._effects[i] );
			this._dirty = true;
			this._myBehavior._status.Dirty = true;
		}
		this._effects.Clear();
	}

	/// <summary>
	/// Builds new AbilityInfo objects for the derive IDs of every slot without adding them to the
	/// owner. It returns null when no slot derives anything, and an empty list when derive slots
	/// exist but none of their IDs are found in DataManager. Results depend on current battle state
	/// through GetDeriveID.
	/// </summary>
	public List<AbilityInfo> GetDerive( AbilityInfo info )
	{
		if (info == null)
		{
			return null;
		}

		List<AbilityInfo> result = null;
		foreach( var param in info.Param.Effects )
		{
			if ( param == null ) continue;

			var devive = this.GetDeriveID(param);
			if (devive != null)
			{
				if( result == null ) result = new List<AbilityInfo>();

				foreach( var id in devive )
				{
					var abilityParam = DataManager.ability.GetAbility( id );
					if ( abilityParam == null ) continue;

					var subInfo = new AbilityInfo();
					subInfo.Initialize( abilityParam, AbilityAddType.Extra, param );
					result.Add( subInfo );
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns null for non-derive types, otherwise a new list of ability IDs chosen by live battle
	/// state. The chosen IDs depend on state at the moment of the call, so different calls can pick
	/// different levels.
	/// </summary>
	List<int> GetDeriveID( abilityEffectParameter param )
	{
		List<int> result = null;
		bool hit = false;
		switch (param.ability_effect_type)
		{
		// Counts dead player characters that are not helper summons. Exactly 3 dead picks integer
		// slot 0, 2 picks slot 1, 1 picks slot 2, and 0 or more than 3 fall to slot 3.
		case AbilitySkillType.PlayerDeadCount:	//聖者の如く
			hit = true;
			{
				int deadCount = 0;
				var playerCharas = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
				foreach (var chara in playerCharas)
				{
					if (chara.IsHelperSummon == false && chara.IsAlive() == false)
						deadCount++;
				}

				result = new List<int>();

				switch (deadCount)
				{
				case 3:
					result.Add(param.GetInt(0));
					break;
				case 2:
					result.Add(param.GetInt(1));
					break;
				case 1:
					result.Add(param.GetInt(2));
					break;
				default:
					result.Add(param.GetInt(3));
					break;
				}
			}
			break;

		// Counts other player characters that can act and are not helper summons, grouped by job;
		// one ID is added per job present, so up to three IDs can be returned.
		case AbilitySkillType.Job:
			{
				hit = true;
				int attacker = 0;
				int rider = 0;
				int shooter = 0;

				var playerCharas = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
				foreach (var chara in playerCharas)
				{
					if (chara != this._myBehavior && chara.CanAction() && chara.IsHelperSummon == false)
					{
						bool check = true;
						// Integer slot 3 filters the counted characters: 1 counts only
						// non-summons, 2 only summons, any other value counts both.
						switch (param.GetInt(3))
						{
						case 1:
							check = (chara.IsSummon() == false);
							break;
						case 2:
							check = (chara.IsSummon() == true);
							break;
						}

						if (check)
						{
							switch (chara._param.jobType)
							{
							case JobType.Attacker:
								attacker++;
								break;
							case JobType.Rider:
								rider++;
								break;
							case JobType.Shooter:
								shooter++;
								break;
							}
						}
					}
				}
				result = new List<int>();
				if (attacker > 0)
				{
					result.Add(param.GetInt(0));
				}
				if (rider > 0)
				{
					result.Add(param.GetInt(1));
				}
				if (shooter > 0)
				{
					result.Add(param.GetInt(2));
				}
			}
			break;

		// Counts non-helper player summons that can act. A count of 4 or 5 picks slot 0, 3 picks
		// slot 1, 2 picks slot 2, and 0, 1 or 6 and above pick slot 3.
		case AbilitySkillType.RevenantCount:	//像の如く
			{
				hit = true;
				int revenantCount = 0;

				var playerCharas = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
				foreach (var chara in playerCharas)
				{
					if (chara.CanAction() && chara.IsSummon() && chara.IsHelperSummon == false )
						revenantCount++;
				}
				result = new List<int>();

				switch (revenantCount)
				{
				case 4:
				case 5:
					result.Add(param.GetInt(0));
					break;
				case 3:
					result.Add(param.GetInt(1));
					break;
				case 2:
					result.Add(param.GetInt(2));
					break;
				default:
					result.Add(param.GetInt(3));
					break;
				}
			}
			break;

		case AbilitySkillType.RangeCountFirst:	//天の海の如く
		case AbilitySkillType.RangeCount: // 神の希望の如く
			hit = true;
			{
				// Integer slot 0 holds a scope type, slot 1 a threshold, and slots 2 and 3 the
				// IDs. A character is counted when it is in that scope relative to this one, can
				// act, matches target, and is inside Range when one is set; with threshold 3 and a
				// count of 2, slot 2 is chosen, otherwise slot 3.
				AbilityScopeType targetScope = (AbilityScopeType)param.GetInt(0);
				int count = 0;

				var targets = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas();
				foreach (var target in targets)
				{
					if (CheckScope(targetScope, this._myBehavior, target) == false)
					{
						continue;
					}

					if (target.CanAction() == false)
					{
						continue;
					}
					if (CheckTarget(param.target, target) == false)
					{
						continue;
					}

					if (param.Range != null)
					{
						if (this._myBehavior._range.IsRangeIn( param.Range, target, this._myBehavior._transform.position, this._myBehavior._type.IsPlayer() ) == false)
						{
							continue;
						}
					}

					count++;
				}

				result = new List<int>();
				if (count < param.GetInt(1))
				{
					result.Add(param.GetInt(2));
				}
				else
				{
					result.Add(param.GetInt(3));
				}
			}
			break;

		// Every positive integer slot is returned as an ID, so up to four derived abilities can be
		// granted together.
		case AbilitySkillType.Range:	//黄昏の如く
			hit = true;
			result = new List<int>();
			if (param.GetInt(0) > 0)
			{
				result.Add(param.GetInt(0));
			}
			if (param.GetInt(1) > 0)
			{
				result.Add(param.GetInt(1));
			}
			if (param.GetInt(2) > 0)
			{
				result.Add(param.GetInt(2));
			}
			if (param.GetInt(3) > 0)
			{
				result.Add(param.GetInt(3));
			}
			break;
		}

		return result;
	}

	/// <summary>
	/// Applies one-shot side effects when an effect begins. The caller sets _isStart, so this guard
	/// only matters for direct calls. Effects act on the holding character, not the parent, except
	/// RescueHeal and Resurrection, which pick another target.
	/// </summary>
	void StartEffect( AbilityEffect effect )
	{
		if (effect._isStart == false)
		{
			//アビリティ開始
			if( effect._ability != null )
				effect._ability.Start();

			var param = effect._param;	//アビリティパラメータ

			switch( param.ability_effect_type )
			{
			case AbilitySkillType.Invisible: //姿を消す
				this._myBehavior.SetVisible( false );
				break;

			case AbilitySkillType.AttackFlag://ブイドロ状態
				// Only non-boss enemies get the tint and gauge note, and only when the effect's
				// attack flag counts as a bad status.
				if ( this._myBehavior._type.IsEnemy() && this._myBehavior.IsBoss() == false && CharaStatus.CheckBadStatus( param.attack_flag ) )
				{
					this._myBehavior._material.BaseColor = new Color( 0.41f, 0.31f, 0.57f, 1.0f );
					this._myBehavior._statusGauge.SetExtraDescription( param.attack_flag, false, false );
				}
				break;

			case AbilitySkillType.AttackParamUp://竜の竜巻3
				if ( this._myBehavior._type.IsEnemy() && this._myBehavior.IsBoss() == false )
				{
					this._myBehavior._material.BaseColor = new Color( 0.41f, 0.31f, 0.57f, 1.0f );
					// The gauge marks a stat as lowered when float slot 0 or float slot 2 is
					// negative.
					bool down1 = ( param.GetFloat( 0 ) < 0 );
					bool down2 = ( param.GetFloat( 2 ) < 0 );
					this._myBehavior._statusGauge.SetExtraDescription( 0, down1, down2 );
				}
				break;

			case AbilitySkillType.BadStatus:	//ブイドロ
				{
					//誰も設定してなければ、無限時間で効果持続（毒とか）
					var time = param.GetFloat( 0 );

					// A duration of 0 means "not set". From a summon it becomes the summon's
					// remaining time; from anyone else, or with no parent, it becomes -1, which
					// the code treats as lasting forever. Non-zero durations are used as given.
					if (effect._parent != null && effect._parent.IsSummon())//効果をかけたキャラが召喚獣ならば
					{
						if (time == 0)//ここのスキルで発動するバッドステータス効果が0のばあい
						{
							time = effect._parent.SummonTime;//召喚時間を設定
						}
					}
					else if( time == 0 )
					{
						time = -1;	//永続状態
					}

					this._myBehavior._status.AddBadStatus( param.attack_flag, effect._parent, time );
				}
				break;

			case AbilitySkillType.Heal: //ケアル	fixed check
				this.AbilityHeal( param, effect._parent );
				break;

			// Heals the living, non-helper character of this character's type that has the lowest
			// absolute HP among those below max HP. Float slot 1 is an HP-rate cap, and a value of
			// 1 or more disables the cap. Ties keep the earlier character.
			case AbilitySkillType.RescueHeal: //ケアルラ2
				{
					CharaBehavior target = null;
					int minHp = int.MaxValue;

					var charas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas( this._myBehavior._type );
					foreach( var chara in charas )
					{
						//対象となるかチェック(死亡、召喚獣除外、最大HPだったら終了、あったら継続)
						if (chara.IsAlive() && chara.IsHelperSummon == false && chara._param.hp < minHp && chara._param.hp < chara._param.hpMax)
						{
							if (chara._param.hpRate <= param.GetFloat(1) || param.GetFloat(1) >= 1.0f)
							{
								if (CheckTarget(param.target, chara) == true)
								{
									target = chara;
									minHp = chara._param.hp;
								}
							}
						}
					}
					if ( target != null )
					{
						target._ability.AbilityHeal( param, effect._parent );
						target._statusGauge.SetStatusText( CharaStatus.StatusType.Heal, CharaStatus.StatusType.None );
					}
				}
				break;

			// Revives the non-helper player who died most recently. The comparison is strict and
			// starts from 0, so a character whose recorded death time is 0 is never chosen.
			case AbilitySkillType.Resurrection: //オセロトル
				{
					CharaBehavior target = null;
					float recentlyDead = 0;

					var items = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();

					foreach( var chara in items )
					{
						//死亡しているか、召喚獣除外、最も最近死亡したキャラ
						if ( chara.IsAlive() == false && chara.IsHelperSummon == false && recentlyDead < chara._lastDeadTime )
						{
							target = chara;
							recentlyDead = chara._lastDeadTime;
						}
					}

					if( target != null )
					{
						target.ReqResurrect( param.GetFloat( 0 ), param.GetInt( 0), false );
					}
				}
				break;

			// Converts each guard bit into the matching attack-flag bit and clears those bad
			// statuses from this character. Guard bits with no attack counterpart here, such as
			// knockback guard and invincibility, cause no removal.
			case AbilitySkillType.GuardFlag:	//やまいよけ5	//除去
				{
					int flag = 0;
					if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Poison ) )
						flag = Constants.AddAttackFlag( flag, AttackFlag.Poison );
					if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Wound ) )
						flag = Constants.AddAttackFlag( flag, AttackFlag.Wound );
					if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Crackup ) )
						flag = Constants.AddAttackFlag( flag, AttackFlag.Crackup );
					if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Slow ) )
						flag = Constants.AddAttackFlag( flag, AttackFlag.Slow );
					if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Blind ) )
						flag = Constants.AddAttackFlag( flag, AttackFlag.Blind );
					if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Provoke ) )
						flag = Constants.AddAttackFlag( flag, AttackFlag.Provoke );
					if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Silent ) )
						flag = Constants.AddAttackFlag( flag, AttackFlag.Silent );
					if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Stun ) )
						flag = Constants.AddAttackFlag( flag, AttackFlag.Stun );
					if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.DeathCount ) )
						flag = Constants.AddAttackFlag( flag, AttackFlag.DeathCount );

					if (flag != 0)
						this._myBehavior._status.RemoveBadStatus( flag );
				}
				break;

			// The rush distance is overwritten, not added to, so when several Rush effects start,
			// the last one to start sets the value.
			case AbilitySkillType.Rush://影殺人疾駆  check
				this._myBehavior._param.rushDistance = param.GetFloat( 1 );
				break;

			case AbilitySkillType.SummonHeal:	//伝説の人の如く
				this.AbilitySummonHeal( param.GetInt( 0 ), param.GetFloat( 0 ) );
				break;
			}
		}
	}

	/// <summary>
	/// AI-state and ex-attack cleanup happens even for effects that never started. Everything after
	/// the _isStart check undoes StartEffect and runs only for started effects.
	/// </summary>
	void FinishEffect( AbilityEffect effect )
	{
		if ( effect._ai != null )
		{
			this._myBehavior.RemoveAIState( effect._ai );
			effect._ai = null;
		}

		//EXアビリティ解除
		if ( effect._ability != null )
		{
			// Clears the owner's single ex-attack slot whenever any attack-type effect with logic
			// ends, whichever effect set that slot.
			if( effect._param.ability_effect_type.IsAttack() )
			{
				this._myBehavior._exAttack = null;
			}
		}

		// アビリティが開始していない場合は、ここでの解除処理はしない。
		if (effect._isStart == false) return;

		//アビリティ終了
		if( effect._ability != null )
			effect._ability.Finish();

		var param = effect._param;

		switch( param.ability_effect_type )
		{
		case AbilitySkillType.Invisible: //見えなくする
			this._myBehavior.SetVisible( true );
			break;
		}


		//Deriveの場合は付与されている派生アビリティを削除
		if (param.ability_effect_type.IsDerive())
		{
			// Removes the Extra ability for every possible derive level, not only the level chosen
			// when the effect started, so a change in battle state cannot leave an old derived
			// ability behind.
			for (int i = 0; i < DeriveAbilityMax; i++)
			{
				var abilityId = GetDeriveAbilityID(param, i);
				if (abilityId > 0)
				{
					this.RemoveExtraAbility(abilityId);
				}
			}
		}
	}

	/// <summary>
	/// Maps a level to the integer slot holding that level's derived ID. RangeCount types use slots
	/// 2 and 3 because slots 0 and 1 hold the scope and threshold. Unlisted types and out-of-range
	/// levels return -1, which the caller ignores because it is not positive.
	/// </summary>
	public static int GetDeriveAbilityID(abilityEffectParameter param, int level)
	{
		switch (param.ability_effect_type)
		{
		case AbilitySkillType.RevenantCount:
		case AbilitySkillType.Range:
		case AbilitySkillType.PlayerDeadCount:
			if (level == 0)
			{
				return param.GetInt(0);
			}
			if (level == 1)
			{
				return param.GetInt(1);
			}
			if (level == 2)
			{
				return param.GetInt(2);
			}
			if (level == 3)
			{
				return param.GetInt(3);
			}
			break;

		case AbilitySkillType.RangeCountFirst:
		case AbilitySkillType.RangeCount:
			if (level == 0)
			{
				return param.GetInt(2);
			}
			if (level == 1)
			{
				return param.GetInt(3);
			}
			break;

		case AbilitySkillType.Job:
			if (level == 0)
			{
				return param.GetInt(0);
			}
			if (level == 1)
			{
				return param.GetInt(1);
			}
			if (level == 2)
			{
				return param.GetInt(2);
			}
			break;
		}


		return -1;
	}

	/// <summary>
	/// Effects are not ticked while the owner is inactive; during a wave interval the logic gets
	/// UpdateWaveInterval instead of Update.
	/// </summary>
	void UpdateEffect( AbilityEffect effect )
	{
		if ( this._myBehavior.IsActive() == false ) return;

		if ( effect._ability != null )
		{
			if ( SingletonMonoBehaviour<EnemyManager>.Instance.IsWaveInterval() )
            {
                effect._ability.UpdateWaveInterval();
            }
			else {
				effect._ability.Update ();
			}
		}
	}

	/// <summary>
	/// Sends gauge texts based on the sign of each parameter slot. Each direction is tested
	/// separately, so one ParamUp with mixed signs can show, for example, both attack-up and
	/// HP-down texts.
	/// </summary>
	public void StartStatusMessage( AbilityEffect effect )
	{
		var param = effect._param;

		switch( param.ability_effect_type )
		{
		case AbilitySkillType.ParamUp:
		case AbilitySkillType.ParamUpPartyTargetCount:
		case AbilitySkillType.ParamUpEnemyCount:
			{
				// Slot layout for the ParamUp family: integer 0 is flat HP, floats 0 to 2 are
				// attack, defense and speed, float 3 is a percent HP change and integer 1 a
				// further HP value.
				int hpUp = param.GetInt( 0 );
				float atkUp = param.GetFloat( 0 );
				float defUp = param.GetFloat( 1 );
				float speedUp = param.GetFloat( 2 );
				float percentHP = param.GetFloat( 3 );
				int percentDown = param.GetInt( 1 );

				if ( atkUp > 0f || hpUp > 0 )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.AttackUp, CharaStatus.StatusType.None );
				}
				if ( atkUp < 0f || hpUp < 0 )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.AttackDown, CharaStatus.StatusType.None );
				}
				if ( defUp > 0f )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.DefenseUp, CharaStatus.StatusType.None );
				}
				if ( defUp < 0f )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.DefenseDown, CharaStatus.StatusType.None );
				}
				if ( speedUp > 0f )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.SpeedUp, CharaStatus.StatusType.None );
				}
				if ( speedUp < 0f )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.SpeedDown, CharaStatus.StatusType.None );
				}
				if ( percentDown > 0 || percentHP > 0f )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.HpUp, CharaStatus.StatusType.None );
				}
				if ( percentDown < 0 || percentHP < 0f )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.HpDown, CharaStatus.StatusType.None );
				}
			}
			break;
		
		case AbilitySkillType.Heal:
			{
				// The heal percent includes the position-dependent rate read from float slots 2 to
				// 4, the same sum AbilityHeal uses, so the text matches whether a heal will
				// actually occur.
				float percentHP = param.GetFloat( 0 ) + this.GetPositionRate( param, 2 );
				int fixedHP = param.GetInt( 0 );
				if ( percentHP > 0f || fixedHP > 0 )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.Heal, CharaStatus.StatusType.None );
				}
			}
			break;

		case AbilitySkillType.Regenerate:
			{
				float percentHP = param.GetFloat( 0 ) + this.GetPositionRate( param, 2 );
				int fixedHP = param.GetInt( 0 );
				if ( percentHP > 0f || fixedHP > 0 )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.Regenerate, CharaStatus.StatusType.None );
				}
			}
			break;

		case AbilitySkillType.Resurrection:
			break;

		case AbilitySkillType.Invisible:
			this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.Invisible, CharaStatus.StatusType.None );
			break;

		case AbilitySkillType.GuardFlag:
			{
				if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Poison ) )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.ResistPoison, CharaStatus.StatusType.None );
				}
				if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Wound ) )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.ResistWound, CharaStatus.StatusType.None );
				}
				if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Crackup ) )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.ResistCrackup, CharaStatus.StatusType.None );
				}
				if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Slow ) )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.ResistSlow, CharaStatus.StatusType.None );
				}
				if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Blind ) )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.ResistBlind, CharaStatus.StatusType.None );
				}
				if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Provoke ) )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.ResistProvoke, CharaStatus.StatusType.None );
				}
				if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Silent ) )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.ResistSilent, CharaStatus.StatusType.None );
				}
				if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Stun ) )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.ResistStun, CharaStatus.StatusType.None );
				}
				if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.DeathCount ) )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.ResistDeathCount, CharaStatus.StatusType.None );
				}
				if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.GuardKnockBack ) )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.GuardKnockback, CharaStatus.StatusType.None );
				}
				if ( Constants.GetGuardFlag( param.guard_flag, GuardFlag.Invincible ) )
				{
					this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.Invincible, CharaStatus.StatusType.None );
				}
			}
			break;

		case AbilitySkillType.SummonHeal:
			this._myBehavior._statusGauge.SetStatusText( CharaStatus.StatusType.SummonTimeUp, CharaStatus.StatusType.None );
			break;
		}
	}

	/// <summary>
	/// Returns a damage multiplier for attacking target, built from enabled effects. Bonuses
	/// multiply together; the AttackUpSpecific factor then scales only the part above 1, and the
	/// position factor is applied last. For example, 0.2 and 0.1 bonuses give 1.32; a 0.5 specific
	/// bonus makes 1 + 0.32 × 1.5 = 1.48, and a 0.1 position rate gives 1.628. A total of 1 or less
	/// ignores the specific bonus.
	/// </summary>
	public float GetAttack( CharaBehavior target )
	{
		if ( target == null ) return 1f;

		float result = 1f;
		float up = 1f;
		float attackArea = 1f;

		foreach( var effect in this._effects )
		{
			var param = effect._param;
			if ( effect._info.Enable == false ) continue;

			switch( param.ability_effect_type )
			{
			case AbilitySkillType.AttackUpTarget:	//ガーンドラガ
				if (CheckTarget(param.target, target) == true)
				{
					result *= ( 1f + param.GetFloat( 0 ) );
				}
				break;

			case AbilitySkillType.AttackUpSpecific:	//水晶の威光
				up *= ( 1f + param.GetFloat( 0 ) );
				break;
			
			case AbilitySkillType.LeftAttackUp:	//蒼混沌
				float leftRate = GetPositionRate(param);
				attackArea *= (1f + leftRate);
				break;
			
			case AbilitySkillType.TargetCid:	//壊滅の魔槍	キャラ相性
				int cid = target._param.cid;
				if( param.GetInt( 0 ) == cid || param.GetInt( 1 ) == cid || param.GetInt( 2 ) == cid ||  param.GetInt( 3 ) == cid )
				{
					result *= ( 1f + param.GetFloat( 0 ) );
				}
				break;

			case AbilitySkillType.TargetBadStatus:	//弱りのクリスタル	状態異常で相性
				if ( target._status.IsBad( param.attack_flag ) )
				{
					result *= ( 1f + param.GetFloat( 0 ) );
				}
				break;
			}
		}

		if ( result > 1f )
		{
			result = 1f + ( result - 1f )*up;
		}

		result *= attackArea;

		return result;
	}

	/// <summary>
	/// Returns a multiplier where each applicable value v scales the result by (1 - v); 0.2 and 0.1
	/// give 0.8 × 0.9 = 0.72. TargetCid and TargetBadStatus read float slot 1 here but float slot 0
	/// in GetAttack, and the Rush reduction applies only while the current motion is Rush.
	/// </summary>
	public float GetDefense( CharaBehavior attacker )
	{
		if ( attacker == null ) return 1f;

		float result = 1f;

		foreach( var effect in this._effects )
		{
			var param = effect._param;
			if ( effect._info.Enable == false ) continue;

			switch( param.ability_effect_type )
			{
			case AbilitySkillType.DefenseUpTarget:	//熱湯攻め勇者マジック
				if (CheckTarget(param.target, attacker) == true)
				{
					result *= (1f - param.GetFloat( 0 ));
				}
				break;
			case AbilitySkillType.LeftDefenseUp:
				float leftRate = GetPositionRate(param);
				result *= (1f - leftRate);
				break;
			case AbilitySkillType.Rush:	//影殺人疾駆
				if (this._myBehavior.GetMotion( ) == CharaMotionType.Rush )
				{
					result *= (1f - param.GetFloat( 3 ));
				}
				break;
			case AbilitySkillType.TargetCid: // 壊滅の魔槍
				int cid = attacker._param.cid;
				if (param.GetInt(0) == cid || param.GetInt(1) == cid || param.GetInt(2) == cid || param.GetInt(3) == cid )
				{
					result *= (1f - param.GetFloat(1));
				}
				break;
			case AbilitySkillType.TargetBadStatus: // 弱りのクリスタル
				if (attacker._status.IsBad(param.attack_flag))
				{
					result *= (1f - param.GetFloat( 1 ));
				}
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Combines the attack-flag bits of every enabled AttackFlagTarget effect whose target matches,
	/// by bitwise OR.
	/// </summary>
	public int GetAttackFlag( CharaBehavior target )
	{
		if ( target == null ) return 0;

		int attackFlag = 0;

		foreach( var effect in this._effects )
		{
			var param = effect._param;
			if ( effect._info.Enable == false ) continue;

			switch( param.ability_effect_type )
			{
			case AbilitySkillType.AttackFlagTarget:	//ヘッドバッド
				if (CheckTarget(param.target, target) == true)
				{
					attackFlag |= param.attack_flag;
				}
				break;
			}
		}

		return attackFlag;
	}

	/// <summary>
	/// Adds up attack_down from every matching AttackDownTarget effect; 0 means no reduction or a
	/// null target.
	/// </summary>
	public int GetAttackDown( CharaBehavior target )
	{
		if ( target == null ) return 0;

		int attackDown = 0;

		foreach( var effect in this._effects )
		{
			var param = effect._param;
			if ( effect._info.Enable == false ) continue;

			switch( param.ability_effect_type )
			{
			case AbilitySkillType.AttackDownTarget:	//石化の女神像　ダメージ軽減
				if (CheckTarget(param.target, target) == true)
				{
					attackDown += param.attack_down;
				}
				break;
			}
		}

		return attackDown;
	}

	/// <summary>
	/// Adds flat Rush reductions and whatever each rider-spear logic reports; unlike GetAttackDown
	/// there is no target filter.
	/// </summary>
	public int GetRushAttackDown()
	{
		int attackDown = 0;

		foreach( var effect in this._effects )
		{
			var param = effect._param;
			if ( effect._info.Enable == false ) continue;

			switch( param.ability_effect_type )
			{
			case AbilitySkillType.Rush:
				attackDown += param.attack_down;	//影殺人突撃
				break;

			case AbilitySkillType.RushSpear:
				{
					var spear = effect._ability as abRiderSpear;
					if ( spear != null )
					{
						attackDown += spear.GetAttackDown();
					}
				}
				break;
			}
		}

		return attackDown;
	}

	/// <summary>
	/// Returns -1 when no PenetrateShot is enabled; with several, the last enabled one in list
	/// order wins.
	/// </summary>
	public int GetLimitHitCount()
	{
		int count = -1;

		foreach( var effect in this._effects )
		{
			var param = effect._param;
			if ( effect._info.Enable == false ) continue;

			switch( param.ability_effect_type )
			{
			case AbilitySkillType.PenetrateShot:	//主の如く一射
				count = param.GetInt( 1 );
				break;
			}
		}
		
		return count;
	}

	/// <summary>
	/// 場所で変わる割合補正
	/// パラメータ[0]がマイナス、[2]がプラスの時、プレイヤーは[0]～[2]を補間した値、敵は[2]～[0]を補間した値になる
	/// 逆なら逆になる
	/// </summary>
	public float GetPositionRate( abilityEffectParameter param, int offset = 0 )
	{
		float rate1 = param.GetFloat( offset );
		float center = param.GetFloat( offset + 1 );
		float rate2 = param.GetFloat( offset + 2 );

		float wall = 6f; // ステージ中央位置
		float pos = this._myBehavior._transform.position.x;
		float result = 0f;

		if ( this._myBehavior._type.IsPlayer() )
		{
			if ( pos <= wall )
			{
				result = Mathf.Lerp( rate1, center, pos/wall );
			}
			else
			{
				result = Mathf.Lerp( center, rate2, (pos - wall)/wall );
			}
		}
		else
		{
			if ( pos <= wall )
			{
				result = Mathf.Lerp( rate2, center, pos/wall );
			}
			else
			{
				result = Mathf.Lerp( center, rate1, (pos - wall)/wall );
			}
		}

		return result;
	}

	/// <summary>
	/// Heals or damages this character by integer slot 0 plus the floor of max HP times (float slot
	/// 0 plus the position rate from slot 2). A positive float slot 5, or a forced 2 for
	/// non-Regenerate heals cast by an enemy in PVP, sets an HP-rate cap. Characters that cannot
	/// act are skipped.
	/// </summary>
	public void AbilityHeal( abilityEffectParameter effect, CharaBehavior parent )
	{
		if ( effect == null || this._myBehavior.CanAction() == false ) return;

		float percent = effect.GetFloat( 0 ) + this.GetPositionRate( effect, 2 );
		int fixedAmount = effect.GetInt( 0 );
		int healAmount = fixedAmount + Mathf.FloorToInt( this._myBehavior._param.hpMax * percent );
		
		var pvpRate = effect.GetFloat( 5 );

		// PVPでは敵がかけた回復の上限率を固定
		if ( SingletonMonoBehaviour<BattleSettingManager>.Instance.PVP && effect.ability_effect_type != AbilitySkillType.Regenerate && parent != null && parent._type.IsEnemy() )
		{
			pvpRate = 2f;
		}

		int oldMax = 0;

		if ( pvpRate > 0.0f )
		{
			float hpRate = this._myBehavior._param.hpRate;


			// Negative amounts cannot push HP below the cap rate and do nothing if HP is already
			// at or below it. With max HP 1000, HP 800, cap 0.5 and amount -400, the result is
			// clamped to -300.
			if ( healAmount < 0 ) //buster damageの時、回復凍結
			{
				if ( pvpRate < hpRate )
				{
					int min = Mathf.FloorToInt( this._myBehavior._param.hpMax * pvpRate );
					if ( this._myBehavior._param.hp + healAmount < min )
					{
						int resultHeal = min - this._myBehavior._param.hp;
						healAmount = resultHeal;
					}
				}
				else
				{
					healAmount = 0;
				}
			}
			else
			{
				// Positive amounts cannot raise HP past max HP times the cap rate and do nothing
				// at or above it. With max HP 1000, HP 300, cap 0.5 and heal 400, the heal becomes
				// 200. oldMax is the part of the cap above max HP, which is 1000 when the cap is
				// 2.
				if ( hpRate < pvpRate )
				{
					int max = Mathf.FloorToInt( this._myBehavior._param.hpMax * pvpRate );
					if ( this._myBehavior._param.hp + healAmount > max )
					{
						int resultHeal = max - this._myBehavior._param.hp;
						healAmount = resultHeal;
					}
					oldMax = Math.Max( max - this._myBehavior._param.hpMax, 0 );
				}
				else
				{
					healAmount = 0;
				}
			}
		}

		if ( healAmount != 0 )
		{
			// A ChangeHealRate ability on this character scales the final amount and floors it,
			// and this applies to negative amounts too.
			AbilityEffect effect2 = this._myBehavior._ability.GetAbility(AbilitySkillType.ChangeHealRate);
			if (effect2 != null)
			{
				healAmount =  Mathf.FloorToInt( healAmount * effect2._param.GetFloat(0));
			}
			this._myBehavior.Heal( healAmount, effect.attack_flag, parent, oldMax );
		}
	}

	/// <summary>
	/// Only summons are affected. Type 1 adds time without a limit; any other type clamps the
	/// result to SummonTimeMax.
	/// </summary>
	void AbilitySummonHeal( int type, float healTime )
	{
		if (this._myBehavior.IsSummon() == false) return;

		if ( type == 1 )
		{
			this._myBehavior.SummonTime = this._myBehavior.SummonTime + healTime;
		}
		else
		{
			this._myBehavior.SummonTime = Math.Min( this._myBehavior.SummonTime + healTime, this._myBehavior.SummonTimeMax );
		}
	}

	/// <summary>
	/// Runs kill-triggered abilities. Integer slot 1 of 0 applies the heal or stat boost to this
	/// character only; any other value applies it to every character of this character's type, this
	/// one included. KillUp passes fixed 0 in two positions where HitUp and the other hooks pass
	/// float slots 3 and 7.
	/// </summary>
	public void AbilityKillUp()
	{
		//敵を倒したときの自己回復
		var killHeals = this.GetAbilityList( AbilitySkillType.KillHeal );
		if ( killHeals != null )
		{
			foreach( var killHeal in killHeals )
			{
				if ( killHeal._param.GetInt( 1 ) == 0 )
				{
					this.AbilityHeal( killHeal._param, this._myBehavior );
				}
				else
				{
					var myCharas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas( this._myBehavior._type );
					foreach( var chara in myCharas )
					{
						chara._ability.AbilityHeal( killHeal._param, this._myBehavior );
					}
				}
			}
		}

		//敵を倒したときのパラメータ上昇
		var killUps = this.GetAbilityList( AbilitySkillType.KillUp );
		if ( killUps != null )
		{
			foreach( var killUp in killUps )
			{
				if ( killUp._param.GetInt( 1 ) == 0 )
				{
					this._myBehavior._support.SetSupportPermanent(
						killUp._param.GetFloat( 0 ), killUp._param.GetFloat( 1 ),
						killUp._param.GetFloat( 2 ), 0f,
						killUp._param.GetFloat( 3 ), killUp._param.GetFloat( 4 ),
						killUp._param.GetFloat( 5 ), 0f,
						killUp._param.GetInt( 0 ) == 0,  //親が生涯有効設定でないときのフラグ
						killUp._parent , killUp._info.Param.ability_id,   // 親のAbi_id 多段ブーストの判定用
						true);
				}
				else
				{
					var myCharas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas( this._myBehavior._type );
					foreach( var chara in myCharas )
					{
						chara._support.SetSupportPermanent(
							killUp._param.GetFloat( 0 ), killUp._param.GetFloat( 1 ),
							killUp._param.GetFloat( 2 ), 0f,
							killUp._param.GetFloat( 3 ), killUp._param.GetFloat( 4 ),
							killUp._param.GetFloat( 5 ), 0f,
							killUp._param.GetInt( 0 ) == 0,  //親が生涯有効設定でないときのフラグ
							killUp._parent , killUp._info.Param.ability_id,   // 親のAbi_id 多段ブーストの判定用
							true);
					}
				}
			}
		}
	}

	/// <summary>
	/// A hit boost is granted only when the effect's abHitUp logic reports a hit, so effects
	/// without that logic class never trigger.
	/// </summary>
	public void AbilityHitUp()
	{
		//ヒットアップ
		var hitUps = this.GetAbilityList( AbilitySkillType.HitUp );
		if ( hitUps != null )
		{
			foreach( var hitUp in hitUps )
			{
				var logic = hitUp._ability as abHitUp;
				if ( logic != null && logic.Hit() )
				{
					if ( hitUp._param.GetInt( 1 ) == 0 )
					{
						this._myBehavior._support.SetSupportPermanent(
							hitUp._param.GetFloat( 0 ), hitUp._param.GetFloat( 1 ),
							hitUp._param.GetFloat( 2 ), hitUp._param.GetFloat( 3 ),
							hitUp._param.GetFloat( 4 ), hitUp._param.GetFloat( 5 ),
							hitUp._param.GetFloat( 6 ), hitUp._param.GetFloat( 7 ),
							hitUp._param.GetInt( 0 ) == 0,  //親が生涯有効設定でないときのフラグ
							hitUp._parent , hitUp._info.Param.ability_id,   // 親のAbi_id 多段ブーストの判定用
							false);
					}
					else
					{
						var myCharas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas( this._myBehavior._type );
						foreach( var chara in myCharas )
						{
							chara._support.SetSupportPermanent(
								hitUp._param.GetFloat( 0 ), hitUp._param.GetFloat( 1 ),
								hitUp._param.GetFloat( 2 ), hitUp._param.GetFloat( 3 ),
								hitUp._param.GetFloat( 4 ), hitUp._param.GetFloat( 5 ),
								hitUp._param.GetFloat( 6 ), hitUp._param.GetFloat( 7 ),
								hitUp._param.GetInt( 0 ) == 0,  //親が生涯有効設定でないときのフラグ
								hitUp._parent , hitUp._info.Param.ability_id,   // 親のAbi_id 多段ブーストの判定用
								false);
						}
					}
				}
			}
		}
	}

	public void AbilityDeadUp()
	{
		// The count is raised before the handlers run, so DeadEnemy conditions already see this
		// kill on the next check.
		this._deadEnemyNum++;

		//誰かが倒したときの自己回復
		var deadHeals = this.GetAbilityList( AbilitySkillType.EnemyDeadHeal );
		if ( deadHeals != null )
		{
			foreach( var deadHeal in deadHeals )
			{
				if ( deadHeal._param.GetInt( 1 ) == 0 )
				{
					this.AbilityHeal( deadHeal._param, this._myBehavior );
				}
				else
				{
					var myCharas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas( this._myBehavior._type );
					foreach( var chara in myCharas )
					{
						chara._ability.AbilityHeal( deadHeal._param, this._myBehavior );
					}
				}
			}
		}

		//誰かが倒したときのパラメータ上昇
		var deadUps = this.GetAbilityList( AbilitySkillType.EnemyDeadUp );

		if (deadUps != null)
		{
			foreach (var deadUp in deadUps)
			{
				if (deadUp._param.GetInt(1) == 0)
				{
					this._myBehavior._support.SetSupportPermanent(
						deadUp._param.GetFloat(0), deadUp._param.GetFloat(1),
						deadUp._param.GetFloat(2), deadUp._param.GetFloat(3),
						deadUp._param.GetFloat(4), deadUp._param.GetFloat(5),
						deadUp._param.GetFloat(6), deadUp._param.GetFloat(7),
						deadUp._param.GetInt(0) == 0,  //親が生涯有効設定でないときのフラグ
						deadUp._parent, deadUp._info.Param.ability_id,   // 親のAbi_id 多段ブーストの判定用
						true);
				}
				else
				{
					var myCharas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas(this._myBehavior._type);
					foreach (var chara in myCharas)
					{
						chara._support.SetSupportPermanent(
							deadUp._param.GetFloat(0), deadUp._param.GetFloat(1),
							deadUp._param.GetFloat(2), deadUp._param.GetFloat(3),
							deadUp._param.GetFloat(4), deadUp._param.GetFloat(5),
							deadUp._param.GetFloat(6), deadUp._param.GetFloat(7),
							deadUp._param.GetInt(0) == 0,  //親が生涯有効設定でないときのフラグ
							deadUp._parent, deadUp._info.Param.ability_id,   // 親のAbi_id 多段ブーストの判定用
							true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Same self-or-party split as the other hooks, controlled by integer slot 1, with all eight
	/// float slots passed through.
	/// </summary>
	public void AbilitySummonUp()
	{
		var summonUps = this.GetAbilityList( AbilitySkillType.SummonUp );

		if (summonUps != null)
		{
			foreach (var summonUp in summonUps)
			{
				if (summonUp._param.GetInt(1) == 0)
				{
					this._myBehavior._support.SetSupportPermanent(
						summonUp._param.GetFloat(0), summonUp._param.GetFloat(1),
						summonUp._param.GetFloat(2), summonUp._param.GetFloat(3),
						summonUp._param.GetFloat(4), summonUp._param.GetFloat(5),
						summonUp._param.GetFloat(6), summonUp._param.GetFloat(7),
						summonUp._param.GetInt(0) == 0,  //親が生涯有効設定でないときのフラグ
						summonUp._parent, summonUp._info.Param.ability_id,   // 親のAbi_id 多段ブーストの判定用
						true);
				}
				else
				{
					var myCharas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas(this._myBehavior._type);
					foreach (var chara in myCharas)
					{
						chara._support.SetSupportPermanent(
							summonUp._param.GetFloat(0), summonUp._param.GetFloat(1),
							summonUp._param.GetFloat(2), summonUp._param.GetFloat(3),
							summonUp._param.GetFloat(4), summonUp._param.GetFloat(5),
							summonUp._param.GetFloat(6), summonUp._param.GetFloat(7),
							summonUp._param.GetInt(0) == 0,  //親が生涯有効設定でないときのフラグ
							summonUp._parent, summonUp._info.Param.ability_id,   // 親のAbi_id 多段ブーストの判定用
							true);

					}
				}
			}
		}
	}

	/// <summary>
	/// Sums the floor of damage times each drain rate. For damage 50 with rates 0.1 and 0.05, the
	/// total is 5 + 2 = 7. Any total below 1, including 0 damage, is raised to 1, so an active
	/// drain always heals.
	/// </summary>
	public void AbilityDrain( int damage )
	{
		var drains = this.GetAbilityList( AbilitySkillType.Drain );
		if ( drains != null )
		{
			int healTotal = 0;
			int attackFlag = 0;
			foreach( var effect in drains )
			{
				healTotal += Mathf.FloorToInt( damage * effect._param.GetFloat( 0 ) );
				attackFlag |= effect._param.attack_flag;
			}
			// ドレイン回復は最低でも1回復する。
			if ( healTotal < 1 ) healTotal = 1;
			if ( healTotal != 0 )
			{
				this._myBehavior.Heal( healTotal, attackFlag, this._myBehavior, 0 );
			}
		}
	}

	/// <summary>
	/// Each effect's logic receives the damage left by the previous one, so list order decides how
	/// reductions stack; the Enable flag is not checked here.
	/// </summary>
	public int Attacked( CharaBehavior attacker, int damage, int attackFlag, Bullet bullet )
	{
		int result = damage;

		foreach( var effect in this._effects )
		{
			if( effect._ability != null )
				result = effect._ability.Attacked( attacker, result, attackFlag, bullet );
		}

		return result;
	}

	public void RequestMove( bool isEnemyTarget, bool isAuto )
	{
		foreach( var effect in this._effects )
		{
			if( effect._ability != null )
				effect._ability.RequestMove( isEnemyTarget, isAuto );
		}
	}

	/// <summary>
	/// Forces a full re-evaluation and recalculation even when nothing is marked dirty.
	/// </summary>
	public void Reset()
	{
		this.UpdateParameter( true );
	}

	/// <summary>
	/// Decides whether the owner currently activates an ability. Musou-type abilities never do; an
	/// inactive owner fails unless checkSummon is false. The active condition is evaluated with the
	/// owner as its own parent.
	/// </summary>
	public bool CheckSendCondition( AbilityInfo info, bool checkSummon = true )
	{
		//パラメータはInfoから取得（条件も）
		var ability = info.Param;
		if ( ability.ability_type == AbilityType.Musou ) return false;
		if ( checkSummon && this._myBehavior.IsActive() == false ) return false;

		var condition = ability.ActiveCondition;
		return CheckCondition( condition, this._myBehavior, checkSummon );
	}

	/// <summary>
	/// Evaluates the receive condition on this character with the ability's parent passed along;
	/// force skips the check that this character is active.
	/// </summary>
	public bool CheckRecieveCondition( AbilityInfo info, CharaBehavior parent, bool force = false )
	{
		var ability = info.Param;
		if (force == false)
		{
			if (this._myBehavior.IsActive() == false)
				return false;
		}
		battleCondition condition = ability.ReceiveCondition;
		return CheckCondition(condition, parent);
	}

	/// <summary>
	/// A null condition passes. The chain through Next is checked first, and every linked condition
	/// must pass. Within one node, and_or 0 joins the two sub-conditions with AND, any other value
	/// with OR; with OR, a None second slot makes the node always pass.
	/// </summary>
	public bool CheckCondition( battleCondition condition, CharaBehavior parent = null, bool checkSummon = true )
	{
		//バトル条件がからならtrue
		if( condition == null ) return true;

		//プレイヤーで召喚条件が振ってあるなら.
		if ( checkSummon && this._myBehavior._type.IsPlayer() )
		{
			// Only for players with checkSummon set: Live-type conditions fail on summons and
			// Hero-type conditions fail on non-summons.
			if (condition.chara_type == AbilityCharaType.Live && this._myBehavior.IsSummon() ||
				condition.chara_type == AbilityCharaType.Hero && this._myBehavior.IsSummon() == false )
			{
				return false;
			}
		}

		//次の条件の判定
		if (CheckCondition(condition.Next, parent, checkSummon) == false) return false;

		bool a = CheckConditionImpl( condition.condition_type[0], condition.condition_flag[0], condition.param_f[0], condition.param_i[0], condition.Range0, parent );
		bool b = true;

		//Andだったら && し、Orだったら || する
		b = CheckConditionImpl( condition.condition_type[1], condition.condition_flag[1], condition.param_f[1], condition.param_i[1], condition.Range1, parent );
		if( condition.and_or == 0 )
		{
			//And
			return ( a && b );
		}

		//Or
		return ( a || b );
	}

	/// <summary>
	/// Evaluates one condition against this character; parentWork is this character, not the parent
	/// argument. Cases whose data is missing fall through, as do unlisted conditions, and they
	/// return false. HpLower with max HP 1000 and paramf 0.3 passes at HP 300 or less.
	/// </summary>
	private bool CheckConditionImpl( AbilityCondition condition, int target, float paramf, int parami, skillRange range, CharaBehavior parent )
	{
		var parentWork = this._myBehavior;
		var param = parentWork._param;

		switch( condition )
		{
		case AbilityCondition.None:
			return true;

		case AbilityCondition.HpLower:	//HP◯◯パーセント以下の場合
			return param.hp <= Mathf.FloorToInt( param.hpMax * paramf );

		case AbilityCondition.HpHigher:	//HP◯◯パーセント以上の場合
			return param.hp >= Mathf.FloorToInt( param.hpMax * paramf );

		case AbilityCondition.FixHpLower:	//HP固定値以下の場合
			return param.hp <= parami;

		case AbilityCondition.FixHpHigher:	//HP固定値以上の場合
			return param.hp >= parami;


		case AbilityCondition.NearAttack:
			return parentWork._nearAttacked;

		case AbilityCondition.NearEnemy:
			// A non-zero paramf is used as a search distance for opposing characters; 0 falls back
			// to the character's current nearest enemy.
			if ( paramf != 0 )
			{
				var enemys = SingletonMonoBehaviour<CharacterManager>.Instance.FindNear( parentWork, parentWork._type.GetOpposition(), paramf );
				return ( enemys != null && enemys.Count > 0 );
			}
			return ( parentWork.GetNearEnemy() != null );

		case AbilityCondition.TimeBefore:
			return parentWork._aliveTime < paramf;

		case AbilityCondition.TimeAfter:
			return parentWork._aliveTime >= paramf;

		case AbilityCondition.Target:	//attack
			return CheckTarget(target, parentWork);

		case AbilityCondition.FinalWave:
			return SingletonMonoBehaviour<EnemyManager>.Instance.GetCurrentWave() == SingletonMonoBehaviour<EnemyManager>.Instance.GetMaxWave();

		case AbilityCondition.BadStatus:
			return parentWork._status.IsBad( parami );

		case AbilityCondition.PositionBackCid:
			// Looks up the same-side character with cid parami and passes if that character is
			// behind this one: lower x for players, higher x for enemies. It fails if no such
			// character is found.
			var backUnit = SingletonMonoBehaviour<CharacterManager>.Instance.FindChara( parentWork._type, parami );
			if ( backUnit != null )
			{
				if (parentWork._type.IsPlayer())
				{
					return backUnit._transform.position.x < parentWork._transform.position.x;
				}
				return parentWork._transform.position.x < backUnit._transform.position.x;
			}
			break;
		
		case AbilityCondition.PositionLeft:
			if ( parent != null )
			{
				return parentWork._transform.position.x < parent._transform.position.x;
			}
			break;
		
		case AbilityCondition.PositionRight:
			if( parent != null )
			{
				return ( parentWork._transform.position.x > parent._transform.position.x );
			}
			break;

		case AbilityCondition.AliveEnemyLower:
			int min = SingletonMonoBehaviour<CharacterManager>.Instance.GetEnemyCount();
			return ( min <= parami );

		case AbilityCondition.AliveEnemyHigher:
			int max = SingletonMonoBehaviour<CharacterManager>.Instance.GetEnemyCount();
			return ( max >= parami );

		case AbilityCondition.DeadEnemyLower:
			return ( this._deadEnemyNum <= parami );

		case AbilityCondition.DeadEnemyHigher:
			return ( this._deadEnemyNum >= parami );

		case AbilityCondition.EnesetRateLower:
			if (DataManager.battle.rule != null)
			{
				return ( DataManager.battle.rule.strength_hp <= paramf );
			}
			break;

		case AbilityCondition.EnesetRateHigher:
			if (DataManager.battle.rule != null)
			{
				return ( DataManager.battle.rule.strength_hp >= paramf );
			}
			break;

		case AbilityCondition.RangeIn:
			if ( parent != null )
			{
				return parent._range.IsRangeIn( range, parentWork, parent._transform.position, parent._type.IsPlayer() );
			}
			break;

		case AbilityCondition.OddWave: // 姫様
			return ( SingletonMonoBehaviour<EnemyManager>.Instance.GetCurrentWave() % 2 == 1 );

		case AbilityCondition.EvenWave: // 姫様
			return ( SingletonMonoBehaviour<EnemyManager>.Instance.GetCurrentWave() % 2 == 0 );	//2で割って割り切れたら偶数

		case AbilityCondition.RevenantCid: // 運の悪さ
			if ( parentWork._heroWork._battleParam != null )
			{
				return DataManager.ability.FindConditionScope(parami, 0, parentWork._heroWork._battleParam.cid);
			}
			break;

		case AbilityCondition.RevenantTarget: // 運の悪さ
			// The hero battle param may be null; the BattleParam overload returns false in that
			// case.
			return CheckTarget(target, parentWork._heroWork._battleParam, false);

		case AbilityCondition.RevenantTargetPartyLower:
			int count = GetTargetCount( target );
			return ( count <= parami );
		
		case AbilityCondition.WeaponType:
			return ( param.weaponType == (WeaponType)parami );	//指定した武器と装備武器が合っているかどうか

		case AbilityCondition.MainQuestTarget:
			if ( DataManager.quest.lastPlayedQuest != null )
			{
				var info = QuestProgressInfo.Create( DataManager.quest.lastPlayedQuest.quest_id );
				if ( info.IsValid() )
				{
					// CheckQuestTarget fixes gender to Male and job to Max, so a Male flag always
					// matches, job flags never do, and world flags compare against the quest's
					// area.
					return info.type == QuestType.Main && CheckQuestTarget(target, info.area_id);
				}
			}
			break;

		case AbilityCondition.QuestID:
			if( DataManager.quest.lastPlayedQuest != null )
			{
				return ( DataManager.quest.lastPlayedQuest.quest_id == parami );
			}
			break;

		case AbilityCondition.GreatBattle:
			if ( GreatBattle.TransitionManager.GetInstance().isBattle )
			{
				return ( GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId() == parami );
			}
			break;
		}

		return false;
	}

	/// <summary>
	/// Target 0 matches anyone and a null character matches nothing. For players, the Rewriter flag
	/// matches non-summons and the Revenant flag matches summons, returning true at once even in
	/// AND mode; otherwise the attribute flags are tested against the character's battle params.
	/// </summary>
	public static bool CheckTarget(int target, CharaBehavior chara, bool and = false)
	{
		if (target == 0)
		{
			return true;
		}
		if (chara == null)
		{
			return false;
		}

		if (chara._type.IsPlayer())
		{
			if (Constants.GetAbilityTargetFlag(target, AbilityTarget.Rewriter))
			{
				if (chara.IsSummon() == false)
				{
					return true;
				}
			}
			if (Constants.GetAbilityTargetFlag(target, AbilityTarget.Revenant))
			{
				if (chara.IsSummon() == true)
				{
					return true;
				}
			}
		}
		bool hit = CheckTarget(target, chara._param, and);

		return hit;
	}

	public static bool CheckTarget(int target, BattleParam param, bool and = false)
	{
		if (param == null)
		{
			return false;
		}

		var gender = param.genderType;
		var job = param.jobType;
		var world = param.areaID;

		return CheckTargetImpl(target, gender, job, world, and);
	}

	/// <summary>
	/// Applies the same flag test to hero master data fields, always in OR mode.
	/// </summary>
	public static bool CheckHeroTarget(int target, heroCharaParameter param)
	{
		var gender = param.sex;
		var job = param.job_type;
		var world = param.area_id;

		return CheckTargetImpl(target, gender, job, world, false);
	}

	private static bool CheckQuestTarget( int target, int area_id )
	{
		return CheckTargetImpl(target, GenderType.Male, JobType.Max, (MapConstants.AreaID)area_id, false);
	}

	/// <summary>
	/// Tests each flag present in target against gender, job and world. In OR mode the first match
	/// returns true and no match returns false; in AND mode the first miss returns false and all
	/// matches return true. For Male plus JobRider and a female rider, OR returns true at JobRider
	/// while AND returns false at Male. With no recognised flags, the result equals and.
	/// </summary>
	private static bool CheckTargetImpl(int target, GenderType gender, JobType job, MapConstants.AreaID world, bool and = false)
	{
		if (Constants.GetAbilityTargetFlag(target, AbilityTarget.Male))
		{
			bool couldan = (gender == GenderType.Male);
			if (couldan && !and) return true;
			if (!couldan && and) return false;
		}
		if (Constants.GetAbilityTargetFlag(target, AbilityTarget.Female))
		{
			bool couldan = (gender == GenderType.Female);
			if (couldan && !and) return true;
			if (!couldan && and) return false;
		}

		if (Constants.GetAbilityTargetFlag(target, AbilityTarget.JobAttacker))
		{
			bool couldan = (job == JobType.Attacker);
			if (couldan && !and) return true;
			if (!couldan && and) return false;
		}
		if (Constants.GetAbilityTargetFlag(target, AbilityTarget.JobRider))
		{
			bool couldan = (job == JobType.Rider);
			if (couldan && !and) return true;
			if (!couldan && and) return false;
		}
		if (Constants.GetAbilityTargetFlag(target, AbilityTarget.JobShooter))
		{
			bool couldan = (job == JobType.Shooter);
			if (couldan && !and) return true;
			if (!couldan && and) return false;
		}
		if (Constants.GetAbilityTargetFlag(target, AbilityTarget.JobGolem))
		{
			bool couldan = (job == JobType.Golem);
			if (couldan && !and) return true;
			if (!couldan && and) return false;
		}
		if ( Constants.GetAbilityTargetFlag( target, AbilityTarget.WorldYorozu ) )
		{
			bool couldan = (world == MapConstants.AreaID.Yorozu);
			if (couldan && !and) return true;
			if (!couldan && and) return false;
		}
		if ( Constants.GetAbilityTargetFlag( target, AbilityTarget.WorldSengoku ) )
		{
			bool couldan = (world == MapConstants.AreaID.Sengoku);
			if (couldan && !and) return true;
			if (!couldan && and) return false;
		}
		if (Constants.GetAbilityTargetFlag(target, AbilityTarget.WorldRoma))
		{
			bool couldan = (world == MapConstants.AreaID.Roma);
			if (couldan && !and) return true;
			if (!couldan && and) return false;
		}
		if ( Constants.GetAbilityTargetFlag( target, AbilityTarget.WorldThreeKingdoms ) )
		{
			bool couldan = (world == MapConstants.AreaID.ThreeKingdoms);
			if (couldan && !and) return true;
			if (!couldan && and) return false;
		}
		if ( Constants.GetAbilityTargetFlag( target, AbilityTarget.WorldHundredWar ) )
		{
			bool couldan = (world == MapConstants.AreaID.HundredYearsWar);
			if (couldan && !and) return true;
			if (!couldan && and) return false;
		}
		if (Constants.GetAbilityTargetFlag(target, AbilityTarget.WorldSyunjyu))
		{
			bool couldan = (world == MapConstants.AreaID.Syunjyu);
			if (couldan && !and) return true;
			if (!couldan && and) return false;
		}
		if (Constants.GetAbilityTargetFlag(target, AbilityTarget.WorldBakumatsu))
		{
			bool couldan = (world == MapConstants.AreaID.Bakumatsu);
			if (couldan && !and) return true;
			if (!couldan && and) return false;
		}
		if ( Constants.GetAbilityTargetFlag( target, AbilityTarget.WorldIbunroku ) )
		{
			bool couldan = (world == MapConstants.AreaID.Ibunroku);
			if (couldan && !and) return true;
			if (!couldan && and) return false;
		}
		return and;
	}

	/// <summary>
	/// With a gender flag, each player's live and hero battle params are tested separately, so one
	/// player can count twice. Otherwise each player is tested once through the character overload,
	/// which also honours the Rewriter and Revenant flags.
	/// </summary>
	public static int GetTargetCount( int target )
	{
		int count = 0;

		if (Constants.GetAbilityTargetFlag(target, AbilityTarget.Male) ||
			Constants.GetAbilityTargetFlag(target, AbilityTarget.Female))
		{
			var playerCharas = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
			foreach( var chara in playerCharas )
			{
				if (CheckTarget(target, chara._liveWork._battleParam, false) == true)
				{
					count++;
				}

				if (CheckTarget(target, chara._heroWork._battleParam, false) == true)
				{
					count++;
				}
			}
		}
		else
		{
			var playerCharas = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
			foreach( var chara in playerCharas )
			{
				if (CheckTarget(target, chara, false) == true)
				{
					count++;
				}
			}
		}
		return count;
	}
	

	/// <summary>
	/// Only applies to infos derived from a Range or RangeCountFirst parameter, which pass only on
	/// their first pass, inside the parent's derived range (or with no range set), and for a
	/// matching derived target. Every other info passes.
	/// </summary>
	public bool CheckExtraScope( AbilityInfo info, CharaBehavior parent )
	{
		if (info == null || parent == null || info.Derived == null) return true;

		var derived = info.Derived;

		switch (info.Derived.ability_effect_type)
		{
		case AbilitySkillType.Range://感傷の如く
		case AbilitySkillType.RangeCountFirst://天の海の如く
			if (info.IsFirst)
			{
				if ( derived.Range == null || parent._range.IsRangeIn( derived.Range, this._myBehavior, parent._transform.position, parent._type.IsPlayer()) )
				{
					return CheckTarget( derived.target, this._myBehavior );
				}
			}
			return false;
		}

		return true;
	}

	/// <summary>
	/// Basic scope test from parent to target. Party and All include the parent itself. Composite
	/// per-slot scopes and unknown values return false here, so they must go through the slot-aware
	/// overload.
	/// </summary>
	public static bool CheckScope( AbilityScopeType scope, CharaBehavior parent, CharaBehavior target )
	{
		switch( scope )
		{
		case AbilityScopeType.Self:
			return ( parent == target );
		
		case AbilityScopeType.Party:
			return ( parent._type == target._type );

		case AbilityScopeType.IgnoreHelperParty:
			return ( parent._type == target._type && target.IsHelperSummon == false );

		case AbilityScopeType.IgnoreSelfParty:
			return ( parent._type == target._type && parent != target );

		case AbilityScopeType.Enemy:
			return ( parent._type != target._type );

		case AbilityScopeType.SelfAndEnemy:
			return ( parent == target || parent._type != target._type );

		case AbilityScopeType.Helper:
			return target.IsHelperSummon;

		case AbilityScopeType.Rewriter:
			return target._type.IsPlayer() && target.IsSummon() == false;

		case AbilityScopeType.Revenant:
			return target._type.IsPlayer() && target.IsSummon() == true;

		case AbilityScopeType.All:
			return true;
		}
		return false;
	}

	/// <summary>
	/// Splits composite scopes by zero-based slot index. For Effect0Self12Party34Enemy, slot 0 is
	/// the parent only, slots 1 and 2 are the party, and higher slots are enemies. Non-composite
	/// scopes fall back to the basic test for every slot.
	/// </summary>
	public static bool CheckScope( AbilityScopeType scope, CharaBehavior parent, CharaBehavior target, int no )
	{
		switch( scope )
		{
		case AbilityScopeType.Effect0Self1234Party:
			if (no == 0)
			{
				return CheckScope(AbilityScopeType.Self, parent, target);
			}
			return CheckScope(AbilityScopeType.Party, parent, target);

		case AbilityScopeType.Effect0Self1234Enemy:					//gold guardian
			if (no == 0)
			{
				return CheckScope(AbilityScopeType.Self, parent, target);
			}
			return CheckScope(AbilityScopeType.Enemy, parent, target);

		case AbilityScopeType.Effect0Self1234IgnoreSelfParty:
			if (no == 0)
			{
				return CheckScope(AbilityScopeType.Self, parent, target);
			}
			return CheckScope(AbilityScopeType.IgnoreSelfParty, parent, target);

		case AbilityScopeType.Effect0Self1Party2Enemy:	//tratleaf
			if (no == 0)
			{
				return CheckScope(AbilityScopeType.Self, parent, target);
			}
			if (no == 1)
			{
				return CheckScope(AbilityScopeType.Party, parent, target);
			}
			return CheckScope(AbilityScopeType.Enemy, parent, target);

		case AbilityScopeType.Effect0Self12Party34Enemy:				//buster guard axe
			if (no == 0)
			{
				return CheckScope(AbilityScopeType.Self, parent, target);
			}
			if (no == 1 || no == 2)
			{
				return CheckScope(AbilityScopeType.Party, parent, target);
			}
			return CheckScope(AbilityScopeType.Enemy, parent, target);

		case AbilityScopeType.Effect0Self123Party4Enemy:				//hs step, robinhood
			if (no == 0)
			{
				return CheckScope(AbilityScopeType.Self, parent, target);
			}
			if (no == 1 || no == 2 || no == 3)
			{
				return CheckScope(AbilityScopeType.Party, parent, target);
			}
			return CheckScope(AbilityScopeType.Enemy, parent, target);

		case AbilityScopeType.Effect01Self23Party4Enemy:				//dragon wind 3
			if (no == 0 || no == 1)
			{
				return CheckScope(AbilityScopeType.Self, parent, target);
			}
			if (no == 2 || no == 3)
			{
				return CheckScope(AbilityScopeType.Party, parent, target);
			}
			return CheckScope(AbilityScopeType.Enemy, parent, target);

		case AbilityScopeType.Effect012Self3Party4Enemy:
			if (no == 0 || no == 1 || no == 2)
			{
				return CheckScope(AbilityScopeType.Self, parent, target);
			}
			if (no == 3)
			{
				return CheckScope(AbilityScopeType.Party, parent, target);
			}
			return CheckScope(AbilityScopeType.Enemy, parent, target);

		case AbilityScopeType.Effect012Self34Party:
			if (no == 0 || no == 1 || no == 2)
			{
				return CheckScope(AbilityScopeType.Self, parent, target);
			}
			return CheckScope(AbilityScopeType.Party, parent, target);

		case AbilityScopeType.Effect012Self34Enemy:
			if (no == 0 || no == 1 || no == 2)
			{
				return CheckScope(AbilityScopeType.Self, parent, target);
			}
			return CheckScope(AbilityScopeType.Enemy, parent, target);

		case AbilityScopeType.Effect012Party34Enemy:
			if (no == 0 || no == 1 || no == 2)
			{
				return CheckScope(AbilityScopeType.Party, parent, target);
			}
			return CheckScope(AbilityScopeType.Enemy, parent, target);

		case AbilityScopeType.Effect0123Self4Party:					//tora punch gun
			if (no == 0 || no == 1 || no == 2 || no == 3)
			{
				return CheckScope(AbilityScopeType.Self, parent, target);
			}
			return CheckScope(AbilityScopeType.Party, parent, target);

		case AbilityScopeType.Effect0123Self4Enemy:
			if (no == 0 || no == 1 || no == 2 || no == 3)
			{
				return CheckScope(AbilityScopeType.Self, parent, target);
			}
			return CheckScope(AbilityScopeType.Enemy, parent, target);

		case AbilityScopeType.Effect01Self234Party:
			if (no == 0 || no == 1)
			{
				return CheckScope(AbilityScopeType.Self, parent, target);
			}
			return CheckScope(AbilityScopeType.Party, parent, target);
		}

		return CheckScope(scope, parent, target);
	}

	/// <summary>
	/// Returns whether a target falls under any part of a composite scope, whatever the slot; for
	/// Effect012Party34Enemy that means the parent's side or the opposing side.
	/// </summary>
	public static bool CheckScopeAll( AbilityScopeType scope, CharaBehavior parent, CharaBehavior target )
	{
		switch( scope )
		{
		case AbilityScopeType.Effect0Self1234Party:
		case AbilityScopeType.Effect012Self34Party:
		case AbilityScopeType.Effect0123Self4Party:
		case AbilityScopeType.Effect01Self234Party:
			return ( CheckScope( AbilityScopeType.Self, parent, target ) || CheckScope( AbilityScopeType.Party, parent, target ) );

		case AbilityScopeType.Effect0Self1234Enemy:
		case AbilityScopeType.Effect012Self34Enemy:
		case AbilityScopeType.Effect0123Self4Enemy:
			return ( CheckScope( AbilityScopeType.Self, parent, target ) || CheckScope( AbilityScopeType.Enemy, parent, target ) );

		case AbilityScopeType.Effect0Self1234IgnoreSelfParty:
			return ( CheckScope( AbilityScopeType.Self, parent, target ) || CheckScope( AbilityScopeType.IgnoreSelfParty, parent, target ) );

		case AbilityScopeType.Effect0Self1Party2Enemy:
		case AbilityScopeType.Effect0Self12Party34Enemy:
		case AbilityScopeType.Effect0Self123Party4Enemy:
		case AbilityScopeType.Effect01Self23Party4Enemy:
		case AbilityScopeType.Effect012Self3Party4Enemy:
			return ( CheckScope( AbilityScopeType.Self, parent, target ) || CheckScope( AbilityScopeType.Party, parent, target ) || CheckScope( AbilityScopeType.Enemy, parent, target ) );

		case AbilityScopeType.Effect012Party34Enemy:
			return ( CheckScope( AbilityScopeType.Party, parent, target ) || CheckScope( AbilityScopeType.Enemy, parent, target ) );
		}

		return CheckScope( scope, parent, target );
	}


	/// <summary>
	/// Returns the type of the first effect in list order that is an attack type or
	/// DashAttackAction, without checking Enable; None when there is none.
	/// </summary>
	public AbilitySkillType AttackAbility
	{	//fixed check
		get
		{
			for( int i = 0; i < this._effects.Count; i++ )
			{
				var effect = this._effects[i];
				if ( effect != null )
				{
					if ( effect._param.ability_effect_type.IsAttack() ||
						 effect._param.ability_effect_type == AbilitySkillType.DashAttackAction )
					{
						return effect._param.ability_effect_type;
					}
				}
			}

			return AbilitySkillType.None;
		}
	}

	/// <summary>
	/// Only attack-type effects count here, so a DashAttackAction reported by AttackAbility has no
	/// range returned, and this gives null.
	/// </summary>
	public skillRange AttackRange
	{	//fixed check
		get
		{
			for( int i = 0; i < this._effects.Count; i++ )
			{
				var effect = this._effects[i];
				if ( effect != null )
				{
					if ( effect._param.ability_effect_type.IsAttack() )
					{
						return effect._param.Range;
					}
				}
			}

			return null;
		}
	}

	/// <summary>
	/// Returns the first action-type effect in list order, ignoring Enable, or None.
	/// </summary>
	public AbilitySkillType ActionAbility
	{	//fixed check
		get
		{
			for( int i = 0; i < this._effects.Count; i++ )
			{
				var effect = this._effects[i];
				if ( effect != null )
				{
					if ( effect._param.ability_effect_type.IsAction() )
					{
						return effect._param.ability_effect_type;
					}
				}
			}

			return AbilitySkillType.None;
		}
	}
}
