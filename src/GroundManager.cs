/*
 * Runs the battle ground: it turns lane grid cells into world positions and back, checks whether
 * positions are in bounds, loads and instantiates the background prefab from an asset bundle, and
 * drives per-frame background colour and enemy warning plates. RequestAssetBundle queues the
 * bundle load, and Initialize later reads it through GetBundleBG; if no prefab comes back, the
 * background is skipped. During the Battle state, Update asks CheckEndline and CheckSummon for two
 * flags and steps a three-state colour mode from them. UpdateEnemyWarning places plates over lanes
 * that moving enemies hold unopposed. StartSummon and FinishSummon set _colorChangeRate, which
 * Update advances to blend the ground ambient colour.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;

/*
 * 地形マネージャ.
 */
public class GroundManager : SingletonMonoBehaviour<GroundManager>
{
	//=========================================================================
	// 定数.
	//=========================================================================

	/** アセットバンドルパス. */
	private const string AssetBundlePath = "Bundle/Prefab";

	/** ボックスサイズ. */
	public const float boxWidth = 1.5f;
	/// <summary>
	/// Cell size in world units; GetPos maps cell index n to its centre (n + 0.5) * 1.5, so cell 2
	/// maps to 3.75.
	/// </summary>
	public const float boxDepth = 1.5f;
	/** 地面レーン数. */
	public const int groundWidth = 8;
	/// <summary>
	/// Four lanes along z and eight columns along x, giving a playable area of 12 by 6 world units
	/// in IsInbound.
	/// </summary>
	public const int groundDepth = 4;
	/** 判定マージン. */
	private const float marginDepth = 0.1f;

	/** X座標最小値.(プレイヤー) */
	private const float playerMinX = 0.8f;

	/** X座標最小値.(敵) */
	private const float enemyMinX = 0.0f;

	//=========================================================================
	// public変数.
	//=========================================================================

	/** 背景グリッド. */
	public GameObject		_bgGrid;
	public TweenColor		_bgGridTween;
	public Transform		_nullEnemySign;

	/** ベースカラー. */
	public Color _bgBaseColor;
	/** 警告カラー. */
	public Color _bgWarnColor;
	/** 召喚カラー. */
	public Color _bgSummonColor;

	/** 環境カラー(空). */
	public Color _ambientSkyColorNormal;
	/** 環境カラー(中央). */
	public Color _ambientEquatorColorNormal;
	/** 環境カラー(地面). */
	public Color _ambientGroundColorNormal;
	/// <summary>
	/// Start colour of the ground ambient blend in SetShaderGlobalParam, used in full when
	/// _colorChangeRate is 0.
	/// </summary>
	public Color _ambientGroundColorSummon;

	//=========================================================================
	// private変数.
	//=========================================================================

	/** 背景. */
	private GameObject	_bgBack;
	/** 背景(エンドライン). */
	private GameObject	_bgEndLine;
	/** 背景(ゲージノード). */
	private GameObject	_bgFixedNode;

	/** 背景マテリアル.色味変化用. */
	private Material _bgBackMaterial;

	/** 現在の背景色. */
	private Color _bgColor;
	/** 背景色変化の目標値. */
	private Color _bgColorTarget;

	/** 背景色モード. */
	private eBgColorMode _bgColorMode;
	/** 背景色用カウンタ. */
	private float _bgColorCount;
	/** 背景色変化速度. */
	private float _bgColorSpeed;

	/**召喚主**/
	private CharaBehavior _summonChara = null;

	//=========================================================================
	// Mono.
	//=========================================================================

	/*
	 * 生成.
	 */
	void Awake()
	{
		// Current and target start equal, so CheckTargetColor reports the target as reached and
		// Normal mode can switch on the first frame.
		_bgColor = _bgColorTarget = _bgBaseColor;
		_bgColorMode = eBgColorMode.Normal;
		_bgColorCount = 0.0f;
		// Fraction of the remaining gap closed per frame; a channel gap of 1.0 shrinks as 0.9,
		// 0.81 and so on, falling within the 0.01 margin after 44 frames.
		_bgColorSpeed = 0.10f;
	}

	public void RequestAssetBundle()
	{
		//背景ロード
		LoadRequestAssetBundleBG(DataManager.battle.bg);
	}

	/*
	 * 初期化.
	 */
	public void Initialize()
	{
        // Globals are pushed before the background is built, so shaders have rim and hemisphere
        // values from the start.
        SetShaderGlobalParam();

		// ↓↓↓ 背景生成.

		// ロード処理.
		int bgno = DataManager.battle.bg;

		// On a null result nothing is created and the background fields stay null; SetScroll,
		// ChangeBGColor and SetDispEndLine check for that.
		GameObject bgObject = GetBundleBG(bgno) as GameObject;
		if (bgObject != null)
		{
			_bgBack = UnityEngine.Object.Instantiate(bgObject) as GameObject;
			_bgBack.transform.parent = this.transform;
			// Pads to three digits, so background 7 looks for a child named bg_plane_007.
			string bgnostr = string.Format("{0:D3}", bgno);
			GameObject bgplane = WidgetUtil.FindChildGameObject(_bgBack, "bg_plane_"+bgnostr);
			if (bgplane != null)
			{
				_bgBackMaterial = bgplane.GetComponent<Renderer>().material;
				// Renderer.material gives this renderer its own material instance, so later colour
				// and offset changes touch only this background; the render queue moves up by one.
				_bgBackMaterial.renderQueue++;
			}
			_bgEndLine = WidgetUtil.FindChildGameObject(_bgBack, "bg_barrier_a");
			// In PVP the end line is hidden and the reference is cleared, so SetDispEndLine can
			// never show it again.
			if (SingletonMonoBehaviour<BattleSettingManager>.Instance.PVP)
			{
				if (_bgEndLine != null)
				{
					_bgEndLine.SetActive(false);
				}
				_bgEndLine = null;
			}

			_bgFixedNode = WidgetUtil.FindChildGameObject(_bgBack, "eff_trans_along");
		}
	}

	public void Continue()
	{
		//召喚中を解除
		FinishSummon();
	}

	/*
	 * 更新.
	 */
	void Update()
	{
		// Outside the Battle state both flags stay false, which sends every colour mode back
		// toward the base colour.
		bool isEnd = false;
		bool isSummon = false;
		if (SingletonMonoBehaviour<BattleManager>.Instance.GetState() == BattleManager.State.Battle)
		{
			// エンドラインチェック.
			isEnd = this.CheckEndline();

			// エネミー警告.
			UpdateEnemyWarning();

			// 召喚チェック.
			isSummon = this.CheckSummon();
		}

		// 全体のシェーダーパラメータの更新.
		if (_colorChangeRate < 1.0f)
		{
			// While the rate is below 1, the globals are resent each frame and the rate grows by
			// deltaTime, so the ground ambient moves from summon to normal over about one second.
			SetShaderGlobalParam();
			_colorChangeRate += Time.deltaTime;
		}

		// Normal leaves only once the colour has reached its target; Summon holds the summon
		// colour; EndWarning pulses toward the warning colour.
		switch (_bgColorMode)
		{
			case eBgColorMode.Normal:
				bool isTargetColor = CheckTargetColor();
				if (isTargetColor)
				{
					if (isEnd)
					{
						// A count of 1 gives a lerp value of 1 - |cos(pi)| = 0, so the pulse
						// starts at the previous colour and does not jump.
						_bgColorCount = 1.0f;
						_bgColorMode = eBgColorMode.EndWarning;
					}
					else if (isSummon)
					{
						_bgColorMode = eBgColorMode.Summon;
					}
				}
				break;
			case eBgColorMode.Summon:
				if (isEnd)
				{
					_bgColorCount = 1.0f;
					_bgColorMode = eBgColorMode.EndWarning;
				}
				else if (isSummon)
				{
					// Set directly every frame, so entering Summon shows the summon colour at once
					// with no fade.
					ChangeBGColor(_bgSummonColor);
				}
				else
				{
					// Only the target changes here, so Normal's CheckTargetColor fades back to
					// base gradually.
					_bgColorTarget = _bgBaseColor;
					_bgColorMode = eBgColorMode.Normal;
				}
				break;
			case eBgColorMode.EndWarning:
				if (isEnd)
				{
					Color prevTargetColor = isSummon ? _bgSummonColor : _bgBaseColor;
					if (Time.timeScale > 0.01f)
					{
						// The step is divided by timeScale to undo slow-down scaling; below 0.01
						// the count is left alone, which freezes the pulse.
						_bgColorCount += PauseManager.GetDeltaTime() / Time.timeScale;
					}
					if (_bgColorCount > 1.0f)
					{
						// Keeps the count in (0, 1], one full pulse per unit.
						_bgColorCount -= 1.0f;
					}
					// A count of 0.5 gives 1 (full warning colour); a count of 1 gives 0 (previous
					// colour).
					float lerpValue = 1.0f - Mathf.Abs(Mathf.Cos(Mathf.PI * _bgColorCount));
					ChangeBGColor((1.0f-lerpValue) * prevTargetColor + lerpValue * _bgWarnColor);
				}
				else
				{
					// The exit goes through Normal, so the colour eases back to summon or base.
					_bgColorTarget = isSummon ? _bgSummonColor : _bgBaseColor;
					_bgColorMode = eBgColorMode.Normal;
				}
				break;
		}
	}

	//=========================================================================
	// Public.
	//=========================================================================

	/*
	 * ゴール到達のチェック.
	 */
	private bool CheckEndline()
	{
		List<CharaBehavior> enemys = SingletonMonoBehaviour<CharacterManager>.Instance.GetEnemies();
		foreach (CharaBehavior chara in enemys)
		{
			if (chara.CanAction() == false)
			{
				continue;
			}
			// Enemies that cannot act are skipped; any remaining enemy whose GroundX is 6 or more
			// triggers the warning.
			if (chara.GroundX() >= 6)
			{
				return true;
			}
		}
		return false;
	}

	/*
	 * 召喚チェック.
	 */
	private bool CheckSummon()
	{
		List<CharaBehavior> playersAct = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
		foreach (CharaBehavior chara in playersAct)
		{
			if (chara.CanAction() == false)
			{
				continue;
			}
			// A summon is active if a player reports IsSummon or is the character passed to
			// StartSummon.
			if (chara.IsSummon() || chara == _summonChara)
			{
				return true;
			}
		}
		return false;
	}

	/*
	 *エネミー警告表示.
	 */
	private void UpdateEnemyWarning()
	{
		List<CharaBehavior> enemys = SingletonMonoBehaviour<CharacterManager>.Instance.GetEnemies();
		List<CharaBehavior> players = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();

		List<float> tmpLinesTop = new List<float>();
		List<UnityEngine.Vector2> warningLines = new List<UnityEngine.Vector2>();

		// Pool of players free for auto assignment: able to act, not moving to a target and not
		// manually targeted. Entries leave the pool as they are found covering an enemy.
		List<CharaBehavior> allTargets = players.Where(pl => pl.CanAction() && (pl._moveReq != MoveReqType.Target) && (pl._manualTarget == false)).ToList();
		List<CharaBehavior> nullTargets = new List<CharaBehavior>();

		// 当たり判定検索.警告すべきエネミー検索.
		foreach (CharaBehavior enemy in enemys)
		{
			if (enemy.CanAction() == false)
			{
				continue;
			}

			// Only enemies in MoveToEndLine are considered for warnings.
			if (enemy.GetBehaviorState() != BehaviorState.MoveToEndLine)
			{
				continue;
			}
			CharaBehavior searchRadiusMin = null;
			CharaBehavior alrTarget = null;
			float searchdist = float.MaxValue;

			bool frame = false;
			foreach (CharaBehavior player in players)
			{
				if (player.IsTargetable() == false)
				{
					continue;
				}

				// Reach is the enemy's attack radius plus the player's body radius. A player
				// counts if it is within reach on z and no more than reach behind on x; the
				// nearest such player by distance wins.
				float radius = enemy._param.attackRadius + player._param.bodyRadius;

				float dz = player._transform.position.z - enemy._transform.position.z;
				float dx = player._transform.position.x - enemy._transform.position.x;
				if (Mathf.Abs(dz) < radius)
				{
					if(dx >= -radius)
					{
						float dist = (player._transform.position-enemy._transform.position).magnitude;
						if(searchRadiusMin == null || dist < searchdist)
						{
							searchRadiusMin = player;
							searchdist = dist;
						}
					}
				}
				// Tracks a player already targeting this enemy, apart from the reach test; if
				// several are, the last one wins.
				if (player._enemyTarget == enemy)
				{
					frame = true;
					alrTarget = player;
				}
			}

			// With no player in reach, the enemy's z becomes a warning line. An enemy nobody
			// targets is queued for auto assignment; otherwise its targeting player leaves the
			// free pool.
			if (searchRadiusMin == null)
			{
				tmpLinesTop.Add(enemy._transform.position.z);
				if(!frame)
				{
					nullTargets.Add(enemy);
				}
				else
				{
					allTargets.Remove(alrTarget);
				}
			}
			else
			{
				// The nearest player in reach is treated as busy with this enemy.
				allTargets.Remove(searchRadiusMin);
			}
		}
		// Sorted ascending so the merge below meets bands in z order.
		tmpLinesTop.Sort();

		// ライン作成.
		foreach (float line in tmpLinesTop)
		{
			// Each z gives a band [z-0.5, z+0.5] that extends any band it touches. For z 1.0 then
			// 1.8, the first band is (0.5, 1.5); 1.3 <= 1.5 <= 2.3 stretches it to (0.5, 2.3).
			bool flag = false;
			for (int n = 0; n < warningLines.Count; n++)
			{
				if (line - 0.5f <= warningLines[n].x)
				{
					if (warningLines[n].x <= line + 0.5f)
					{
						warningLines[n] = new Vector2(line - 0.5f, warningLines[n].y);
						flag = true;
					}
				}
				if (line - 0.5f <= warningLines[n].y)
				{
					if (warningLines[n].y <= line + 0.5f)
					{
						warningLines[n] = new Vector2(warningLines[n].x, line + 0.5f);
						flag = true;
					}
				}
			}
			if (!flag)
			{
				warningLines.Add(new Vector2(line - 0.5f, line + 0.5f));
			}
		}

		// パネル表示.
		int count = 0;
		foreach (var line in warningLines)
		{
			// Plates are pooled; a new yellow one is instantiated only when there are more bands
			// than plates.
			if (_warningPlates.Count <= count)
			{
				GameObject endobj = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<InterfaceManager>.Instance._objTargetEndline) as GameObject;
				endobj.GetComponent<Renderer>().material.color = Color.yellow;
				_warningPlates.Add(endobj.transform);
			}
			// The plate is centred on the band at x 13.5 and scaled to the band's depth; the band
			// (0.5, 2.3) gives z 1.4 and depth 1.8.
			_warningPlates[count].position = new Vector3(13.5f, 0, (line.x + line.y) * 0.5f);
			_warningPlates[count].localScale = new Vector3(3, 1, line.y - line.x);
			count++;
		}

		// Surplus plates are destroyed and removed, so the pool size matches the band count.
		if (count < _warningPlates.Count)
		{
			for (int n = count; n < _warningPlates.Count; n++)
			{
				GameObject.Destroy(_warningPlates[n].gameObject);
				_warningPlates[n] = null;
			}
			_warningPlates.RemoveAll(p => p == null);
		}

		// In auto play each unguarded enemy gets the free player with the smallest -x, that is the
		// largest x; that player is removed, so no player is assigned twice in a frame.
		if (SingletonMonoBehaviour<PlayerManager>.Instance.IsAutoPlay())
		{
			foreach (CharaBehavior chara in nullTargets)
			{
				float neardist = 0.0f;
				CharaBehavior near = null;
				foreach (CharaBehavior pl in allTargets)
				{
					float lengz = -pl._transform.position.x;
					if (near == null || lengz < neardist)
					{
						near = pl;
						neardist = lengz;
					}
				}
				if (near != null)
				{
					near.RequestEnemyTarget(chara, true);
					allTargets.Remove(near);
				}
			}
		}
	}

	/*
	 * 地形ポジションの取得.
	 * pos : 地形ポジション.
	 */
	public static Vector3 GetPos(int x, int z)
	{
		// Out-of-range cells snap to the nearest valid one: GetPos(12, 5) uses (10, 3) and returns
		// (15.75, 0, 5.25).
		x = Mathf.Clamp(x, -2, 10);
		z = Mathf.Clamp(z, 0, groundDepth-1);
		Vector3 actPos = Vector3.zero;
		actPos.x = (x + 0.5f) * boxWidth;
		actPos.z = (z + 0.5f) * boxDepth;
		return actPos;
	}

	/*
	 * 地形ポジションの取得.
	 * pos : 地形ポジション.
	 */
	public static Vector3 GetEnemyGoalPos(int z)
	{
		// Column 10 is the clamp's upper limit, 15.75 in world x.
		return GetPos(10, z);
	}

	/// <summary>
	/// Same mapping as GetPos without clamping, so negative or far cells give positions off the
	/// grid.
	/// </summary>
	public static Vector3 GetPosNoClamp(int x, int z)
	{
		Vector3 actPos = Vector3.zero;
		actPos.x = (x + 0.5f) * boxWidth;
		actPos.z = (z + 0.5f) * boxDepth;
		return actPos;
	}

	/*
	 * 地形ポジションの取得.
	 * pos : 地形ポジション.
	 */
	public static float GetPosX(int x)
	{
		x = Mathf.Clamp(x, -2, 10);
		float actPosX = (x + 0.5f) * boxWidth;
		return actPosX;
	}

	/*
	 * 地形ポジションの取得.
	 * pos : 地形ポジション.
	 */
	public static float GetPosZ(int z)
	{
		z = Mathf.Clamp(z, 0, groundDepth-1);
		float actPosZ = (z + 0.5f) * boxDepth;
		return actPosZ;
	}

	/*
	 * 地形ポジションミニマムの取得.
	 */
	public static float GetPosZMin()
	{
		float actPosZmin = (0 + 0.5f) * boxDepth;
		return actPosZmin;
	}

	/*
	 * 地形ポジションマキシマムの取得.
	 */
	public static float GetPosZMax()
	{
		// Lane 3's centre, (3 + 0.5) * 1.5 = 5.25.
		float actPosZmax = (groundDepth-1 + 0.5f) * boxDepth;
		return actPosZmax;
	}

	/*
	 * 地形ポジションXの取得.
	 * pos : 地形ポジション.
	 */
	public static int GetGroundX(float x)
	{
		// The cast truncates toward zero: 4.4 gives cell 2, and anything from -1.5 up to 0 gives
		// 0.
		return (int)(x * (1.0f / boxWidth));
	}

	/*
	 * 地形ポジションZの取得.
	 * pos : 地形ポジション.
	 */
	public static int GetGroundZ(float z)
	{
		return (int)(z * (1.0f / boxDepth));
	}

	/*
	 * 地形ポジションを返す.
	 * pos : 地形ポジション.
	 */
	public static Vector3 GetGroundPos(Vector3 pos)
	{
		int x = GetGroundX(pos.x);
		int z = GetGroundZ(pos.z);
		// Snaps to the centre of the containing cell and drops y; (4.4, y, 2.0) becomes (3.75, 0,
		// 2.25).
		return GetPos(x, z);
	}

	/*
	 * ターゲットできるか.
	 */
	public static bool IsTargetable(Vector3 pos)
	{
		// In auto play, positions left of x 0 cannot be targeted; otherwise the limit reaches one
		// cell further left, to -1.5.
		float minposx = SingletonMonoBehaviour<PlayerManager>.Instance.IsAutoPlay() ? 0.0f : -boxWidth;
		if (pos.x < minposx)
		{
			return false;
		}
		return true;
	}

	/*
	 * エンドラインか.
	 */
	public static bool IsLineOver(Vector3 pos)
	{
		// Past the eighth column, that is x greater than 12.
		if (pos.x > (boxWidth * 8.0f))
		{
			return true;
		}
		return false;
	}

	/*
	 * Z座標が有効地帯か.
	 */
	public static bool IsInboundZ(Vector3 pos)
	{
		// Strictly between 0 and 6; the float overload below uses the same bounds.
		if ((pos.z > 0) && (pos.z < (boxDepth * groundDepth)))
		{
			return true;
		}
		return false;
	}

	/*
	 * Z座標が有効地帯か.
	 */
	public static bool IsInboundZ(float posz)
	{
		if ((posz > 0) && (posz < (boxDepth * groundDepth)))
		{
			return true;
		}
		return false;
	}

	/*
	 * 座標が有効地帯か.
	 */
	public static bool IsInbound(Vector3 pos, CharaType type)
	{
		// Strict bounds: x above 0.8 for players or 0 for enemies and below 12, z between 0 and 6.
		float minposx = type.IsPlayer() ? playerMinX : enemyMinX;
		if ((pos.x > minposx) && (pos.x < (boxWidth * groundWidth)) &&
			(pos.z > 0) && (pos.z < (boxDepth * groundDepth)))
		{
			return true;
		}
		return false;
	}

	/*
	 * 有効矩形の取得.
	 */
	public static Rect GetInboundRect(CharaType type)
	{
		float minposx = type.IsPlayer() ? playerMinX : enemyMinX;
		// The height leaves a 0.1 margin, so the top edge is 5.9 against 6 in IsInbound; the
		// player rect starts at 0.8 with width 11.2.
		return new Rect(minposx, 0.0f, (boxWidth * groundWidth) - minposx, (boxDepth * groundDepth) - marginDepth);
	}

	/*
	 * 矩形内に収める.
	 */
	public static Vector3 ClampInbound(Vector3 pos, CharaType type)
	{
		// The rect is narrowed by 0.01 per side, so a player is held to x in [0.81, 11.99] and z
		// in [0.01, 5.89].
		Rect inboundRect = GetInboundRect(type);
		float marginz = 0.01f;
		float minz = inboundRect.y + marginz;
		float maxz = inboundRect.y + inboundRect.height - marginz;
		float minx = inboundRect.x + marginz;
		float maxx = inboundRect.x + inboundRect.width - marginz;
		Vector3 res = pos;
		res.x = WcMath.Clamp(res.x, minx, maxx);
		res.z = WcMath.Clamp(res.z, minz, maxz);
		return res;
	}

	/*
	 * ランダムなレーンを返す.
	 */
	public static int GetRandomLine()
	{
		return GetRandomLine(-1, 0);
	}

	/*
	 * ランダムなレーンを返す.
	 * __currentLine = 変更前のレーン.
	 * __diffMax = 変更前のレーンとの差分の最大値.
	 */
	public static int GetRandomLine(int currentLine, int diffMax)
	{
		// レーン情報が無い場合は完全適当.
		if (currentLine < 0)
		{
			// Integer Random.Range excludes its upper bound, giving lanes 0 to 3.
			return UnityEngine.Random.Range(0, groundDepth);
		}
		int minLine = Mathf.Max((currentLine - diffMax), 0);
		int maxLine = Mathf.Min((currentLine + diffMax), groundDepth-1);
		// The upper bound is excluded, so maxLine comes only from the collision rule. For current
		// 2 and diff 1, the range gives 1 or 2, and 2 becomes 3. With diff 0, min equals max and
		// the current lane is returned.
		int line = UnityEngine.Random.Range(minLine, maxLine);
		if (line == currentLine)
		{
			// 被った場合はズラす.
			line = maxLine;
		}
		return line;
	}

	/*
	 * キャラクタのオフセットの取得.
	 */
	public static Vector3 GetOffsetChara()
	{
		return new Vector3(0.0f, 0.0f, 0.0f);
	}

	/*
	 * エフェクトのオフセットの取得.
	 */
	public static Vector3 GetOffsetEffect()
	{
		return new Vector3(0.0f, 2.00f, -0.7f);
	}

	/*
	 * エフェクトのオフセットの取得.(被弾)
	 */
	public static Vector3 GetOffsetEffectHit()
	{
		return new Vector3(0.0f, 1.0f, -0.2f);
	}

	/*
	 * エフェクトのオフセットの取得.(弓)
	 */
	public static Vector3 GetOffsetEffectBow()
	{
		return new Vector3(0.0f, 2.0f, 0.0f);
	}

	/*
	 * 召喚ポイントエフェクトのオフセット.
	 */
	public static Vector3 GetOffsetBattlePoint()
	{
		return new Vector3(0.0f, 2.0f, -1.2f);
	}

	/*
	 * エフェクトのオフセットの取得.(背景用)
	 */
	public static Vector3 GetOffsetEffectBack()
	{
		return new Vector3(0.0f, -0.4f, 0.85f);
	}

	/*
	 * エフェクトのオフセットの取得.(状態異常用)
	 */
	public static Vector3 GetOffsetEffectStatus(CharaType type)
	{
		if (type.IsPlayer())
		{
			return new Vector3(-0.3f, 2.0f, -0.7f);
		}
		else
		{
			// The status offset is mirrored on x by side.
			return new Vector3(+0.3f, 2.0f, -0.7f);
		}
	}

	/*
	 * フィールドの中央値を返す.
	 */
	public static Vector3 GetFieldCenter()
	{
		// Counts times 0.75 equal half the world size (8 * 1.5 / 2 = 6, 4 * 1.5 / 2 = 3), which
		// gives the centre of the 12 by 6 field.
		return new Vector3(groundWidth * 0.75f, 0, groundDepth * 0.75f);
	}



	/*
	 * シェーダーで利用する全体パラメータのセット
	 */
	public void SetShaderGlobalParam()
    {
        // A rate of 0 gives the summon ground colour and 1 gives normal.
        Color ambientcolor = Color.Lerp(_ambientGroundColorSummon, _ambientGroundColorNormal, _colorChangeRate);

        Vector3 light = Vector3.down;
        // The rim vector is straight down, rotated about x by the characters' rotation angle.
        light = Quaternion.Euler(SingletonMonoBehaviour<CharacterManager>.Instance._charaRotate, 0f, 0f) * light;
        light.Normalize();
        Shader.SetGlobalVector("_RimCounterVector", light);
        Shader.SetGlobalColor("_HemisphereLightTop", _ambientSkyColorNormal);
        Shader.SetGlobalColor("_HemisphereLightMiddle", _ambientEquatorColorNormal);
        Shader.SetGlobalColor("_HemisphereLightBottom", ambientcolor);
    }

	/*
	 * 背景カラーを変更.
	 */
	private void ChangeBGColor(Color bgCol)
	{
		_bgColor = bgCol;
		if (_bgBackMaterial != null)
		{
			_bgBackMaterial.color = _bgColor;
		}
	}

	/*
	 * 目標カラーの計算.
	 */
	private bool CheckTargetColor()
	{
		bool isTarget = true;
		float marginColor = 0.01f;
		if (Mathf.Abs(_bgColor.r - _bgColorTarget.r) > marginColor ||
			Mathf.Abs(_bgColor.g - _bgColorTarget.g) > marginColor ||
			Mathf.Abs(_bgColor.b - _bgColorTarget.b) > marginColor)
		{
			// Closes _bgColorSpeed of the gap each call and reports false until every channel is
			// within 0.01.
			ChangeBGColor(_bgColor + (_bgColorTarget - _bgColor) * _bgColorSpeed);
			isTarget = false;
		}
		return isTarget;
	}

	/*
	 * スクロール設定.
	 */
	public void SetScroll(float scroll)
	{
		if (_bgBackMaterial != null)
		{
			// The texture offset is negated. The background moves 16 units per scroll unit,
			// shifted left by four cells (6 units); the fixed node and camera offset follow the
			// same 16-unit rate.
			_bgBackMaterial.mainTextureOffset = new Vector2(-scroll, 0.0f);
		}
		if (_bgBack != null)
		{
			_bgBack.transform.SetLocalPositionX((16.0f * -scroll) - (boxWidth * 4));
		}
		if (_bgFixedNode != null)
		{
			_bgFixedNode.transform.SetLocalPositionX((16.0f * -scroll));
		}
		CameraManager camera = SingletonMonoBehaviour<CameraManager>.Instance;
		camera.SetOffsetPosition(new Vector3((16.0f * -scroll), 0.0f, 0.0f));
	}

	/*
	 * ラインの描画表示.
	 */
	public void SetDispEndLine(bool disp)
	{
		// _bgGrid is used without a null check, so it must be assigned.
		_bgGrid.SetActive(disp);
		if (_bgEndLine != null)
		{
			_bgEndLine.SetActive(disp);
		}
	}

	/*
	 * グリッドの描画表示.
	 */
	public void SetDispGrid(bool disp)
	{
		if (_bgGridTween == null)
		{
			return;
		}

		if (disp)
		{
			_bgGridTween.PlayForward();
		}
		else
		{
			if (_bgGridTween.enabled)
			{
				// 中途で止まるならここで固定.
				_bgGridTween.tweenFactor = 1.0f;
			}
			_bgGridTween.PlayReverse();
		}
	}

	//=========================================================================
	// バンドル関係.
	//=========================================================================

	/*
	 * .bdl拡張子以外のファイル名を取得する.
	 */
	private static string GetFileNameBG(int bgNo)
	{
		// Background 12 gives bg_012.
		return string.Format("bg_{0:D3}", bgNo);
	}

	/*
	 * バンドルリクエスト.
	 */
	public static void LoadRequestAssetBundleBG(int bgNo)
	{
		string fileName = GetFileNameBG(bgNo);
		AssetBundleManager.Instance.LoadRequest(
			typeof(GameObject),
			GroundManager.AssetBundlePath,
			fileName);
	}

	/*
	 * バンドルが存在しているか.
	 */
	public static bool DoesBundleExistBG(int bgNo)
	{
		string fileName = GetFileNameBG(bgNo);
		// The existence check uses the Prefab/ prefix and the .bdl extension, not AssetBundlePath.
		string assetPath = "Prefab/" + fileName;
		return AssetBundleManager.Instance.DoesBundleExist(assetPath, ".bdl");
	}

	/*
	 * 背景プレハブを取得する.
	 */
	public static UnityEngine.Object GetBundleBG(int bgNo)
	{
		string fileName = GetFileNameBG(bgNo);
		return AssetBundleManager.Instance.GetObject(
			typeof(GameObject),
			fileName,
			GroundManager.AssetBundlePath);
	}

	//=========================================================================
	// 召喚関係.
	//=========================================================================

	public void StartSummon(CharaBehavior chara)
	{
		_summonChara = chara;
		// Rate 1 pushes the normal ground ambient at once and stops Update from resending globals.
		_colorChangeRate = 1f;

        SetShaderGlobalParam();
	}

	public void FinishSummon()
	{
		// Clears only when SummonManager reports no summon; a rate of 0 then makes Update blend
		// the ground colour from summon back to normal.
		if (!SingletonMonoBehaviour<SummonManager>.Instance.IsSummon())
		{
			_colorChangeRate = 0;
			_summonChara = null;
		}
	}

	//=========================================================================
	// 背景シェーダー用
	//=========================================================================

	enum eBgColorMode
	{
		Normal = 0,
		EndWarning,
		Summon,
	}

	/// <summary>
	/// Starts at 1, so no ambient blending runs until FinishSummon resets it.
	/// </summary>
	float _colorChangeRate =1f;

	/// <summary>
	/// Plate pool reused across frames by UpdateEnemyWarning.
	/// </summary>
	List<Transform> _warningPlates = new List<UnityEngine.Transform>();
}
