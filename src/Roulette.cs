/*
 * Runs a twelve-slot roulette: `Create` instantiates the prefab, `Initialize` fills the slots and
 * their icons and returns the picked character id, and `Update` drives a state machine through In,
 * Rotate, Stop, Fix, Out and End. The spin ends when its timer runs out or when `OnClickStop` is
 * tapped at full speed. `EnterStop` then picks a target angle centred on a slot. `ExitFix` turns
 * the three slots around the stop position into summon icons for mana or characters. Callers poll
 * `IsRotate` and `IsFinish`.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// ルーレット演出クラス
/// </summary>
public class Roulette : MonoBehaviour
{
	private const int slotMax = 12;
	/// <summary>
	/// The initial pattern here is replaced on every `Initialize` call, which rewrites each slot's
	/// type.
	/// </summary>
	private SlotInfo[] slot = new SlotInfo[]
	{
		new SlotInfo{ type = SlotType.Mana },
		new SlotInfo{ type = SlotType.Empty },
		new SlotInfo{ type = SlotType.Mana },
		new SlotInfo{ type = SlotType.Empty },
		new SlotInfo{ type = SlotType.Mana },
		new SlotInfo{ type = SlotType.Mana },
		new SlotInfo{ type = SlotType.Empty },
		new SlotInfo{ type = SlotType.Mana },
		new SlotInfo{ type = SlotType.Mana },
		new SlotInfo{ type = SlotType.Mana },
		new SlotInfo{ type = SlotType.Empty },
		new SlotInfo{ type = SlotType.Empty },
	};
	/// <summary>
	/// Base spin time in seconds, lengthened by `rotAdd`; `UpdateRotate` also uses it as the
	/// acceleration factor.
	/// </summary>
	private const float RotateTime = 2.0f;
	/// <summary>
	/// Degrees per second at full rate; each slot spans 360/12 = 30 degrees.
	/// </summary>
	private const float MaxSpeed = 540f;
	/// <summary>
	/// Slots to advance past the current angle before a stop may begin: four after a timeout, two
	/// after a tap.
	/// </summary>
	private const int RotSlipAuto = 4;
	private const int RotSlipManual = 2;
	/// <summary>
	/// Seconds after which `UpdateStop` snaps to the target even if it has not reached it.
	/// </summary>
	private const float StopLimit = 5f;
	/// <summary>
	/// Lowest rate allowed while decelerating, so the wheel keeps creeping toward the target.
	/// </summary>
	private const float StopRate = 0.025f;

	/// <summary>外部表示用アニメーション</summary>
	[SerializeField] Animation myAnim;
	/// <summary>ルーレット回転部分</summary>
	[SerializeField] Transform rotateTransform;
	/// <summary>全アイコン</summary>
	[SerializeField] Transform iconRoot;
	/// <summary>停止時エフェクト</summary>
	[SerializeField] GameObject stopEffect;
	/// <summary>停止時アニメーション</summary>
	[SerializeField] Animation stopAnim;

	/// <summary>
	/// Multiplier applied to `Time.deltaTime` by `GetDeltaTime`, set from `Initialize`'s speed
	/// argument.
	/// </summary>
	private float rotSpeed = 1f; // 演出スピード

	/// <summary>ルーレットの動作</summary>
	private StateMachine<Mode> stateMachine;
	/// <summary>回転スピード</summary>
	private float rotRate;
	/// <summary>回転値</summary>
	private float rotValue;
	/// <summary>動作時間</summary>
	private float rotTime;
	/// <summary>次に来る項目</summary>
	private int rotSlip;
	/// <summary>停止目標値１</summary>
	private float rotTarget1;
	/// <summary>停止目標値２</summary>
	private float rotTarget2;
	/// <summary>停止位置</summary>
	private int rotIndex;
	/// <summary>
	/// Extra spin seconds added to `RotateTime`, set from `Initialize`.
	/// </summary>
	private float rotAdd;

	private enum SlotType
	{
		Empty, // 空白
		Mana, // マナ増加
		Chara, // キャラ出現
		Max,
	}

	private struct SlotInfo
	{
		public SlotType type;
		public CharaBehavior chara;
		public Transform root;
	}

	private enum Mode
	{
		In,
		Rotate,
		Stop,
		Fix,
		Out,
		End
	}

	/// <summary>
	/// 生成（Static）
	/// </summary>
	public static Roulette Create(GameObject parent)
	{
		string path = "2D_WC/Prefab/Battle/Panel_Roulette";
		GameObject obj = NGUITools.AddChild(parent, SingletonMonoBehaviour<ResourceManager>.Instance.Load(path) as GameObject);
		obj.name = "Roulette";
		return obj.GetComponent<Roulette>();
	}

	private void Awake()
	{
		// ステートマシーン初期化
		stateMachine = new StateMachine<Mode>(Mode.End, "No Name");
		// In and Out each play an animation and advance only once it has finished.
		stateMachine.Add(Mode.In,
			delegate
			{
				myAnim.Play("Roulette_In");
				Sound.SE.PlaySE("SE_BATTLE_ROULETTE_IN");
			},
			delegate
			{
				// アニメーション終了で回転開始
				if (!myAnim.isPlaying)
				{
					stateMachine.SetNextState(Mode.Rotate);
				}
			},
			null);
		stateMachine.Add(Mode.Rotate, EnterRotate, UpdateRotate, ExitRotate);
		stateMachine.Add(Mode.Stop, EnterStop, UpdateStop, null);
		stateMachine.Add(Mode.Fix, EnterFix, UpdateFix, ExitFix);
		stateMachine.Add(Mode.Out,
			delegate
			{
				myAnim.Play("Roulette_Out");
			},
			delegate
			{
				// アニメーション終了
				if (!myAnim.isPlaying)
				{
					stateMachine.SetNextState(Mode.End);
				}
			},
			null);
		stateMachine.Add(Mode.End, delegate { }, null, null);

		stopEffect.SetActive(false);
	}

	/// <summary>
	/// 状態更新
	/// </summary>
	private void Update()
	{
		// ゲーム中以外は動作しない
		if (!SingletonMonoBehaviour<BattleManager>.Instance.IsBattleTime()) return;

		// While `IsBattleTime` is false the state machine is not ticked, so the roulette freezes
		// in whatever state it is in.
		stateMachine.Update();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public int Initialize(int preChara, bool isContinue, float speed=1f, float add=0f)
	{
		rotSpeed = speed;
		rotAdd = add;
		// スロットを空にする
		for (var i = 0; i < slotMax; ++i)
		{
			slot[i].type = SlotType.Empty;
		}

		// For example, at current wave 3 the value is min(8, 10) = 8. A continue always uses all
		// 12, placing the character slot last.
		int wave = isContinue ? slotMax :
			Mathf.Min(SingletonMonoBehaviour<EnemyManager>.Instance.GetCurrentWave() + 5, 10);
		//出現キャラを仮決め
		var players = (from x in SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers() where !x.IsHelperSummon && x.IsAlive() select x);
		var charas = players;
		// The previous pick is excluded only when another candidate exists, so the same character
		// can repeat only when it is the sole one. At least one living non-helper player is
		// expected here.
		if (charas.Count() > 1)
		{
			charas = (from x in charas where x._param.cid != preChara select x);
		}
		var CharaEle = charas.ElementAt(UnityEngine.Random.Range(0, charas.Count())); ;
		// The caller gets this id back and can pass it in next time as `preChara`.
		preChara = CharaEle._param.cid;

		//spによるルーレット上限追加はPVPではない
		if (SingletonMonoBehaviour<BattleSettingManager>.Instance.PVP)
		{
			wave = slotMax;

			// すべてマナスロット
			for (int i = 0; i < slotMax; ++i)
			{
				slot[i].type = SlotType.Mana;
			}
		}
		else
		{

			// ウェーブ数分のスロットを有効化
			for (int i = 0; i < slotMax; ++i)
			{
				// With wave 8, slots 0–6 become mana, slot 7 the chosen character, and 8–11 empty.
				if (i < wave - 1)
				{
					// マナスロット
					slot[i].type = SlotType.Mana;
				}
				else if (i == wave - 1)
				{
					// キャラスロット
					slot[i].type = SlotType.Chara;
					
					slot[i].chara = CharaEle;
				}
				else
				{
					// 空きスロット
					slot[i].type = SlotType.Empty;
				}
			}

			// スキルによる抽選追加
			int index = 0;
			foreach (var chara in players)
			{
				AbilityEffect roulette = chara._ability.GetAbility(AbilitySkillType.AddRoulette);
				// Each player whose AddRoulette ability passes a percent roll turns the next mana
				// slot from index 0 into its own character slot. It stops before index wave-1, so
				// the main character slot is never overwritten.
				if (index < wave - 1 && roulette != null && UnityEngine.Random.Range(0, 100) < roulette._param.GetInt(0))
				{
					slot[index].type = SlotType.Chara;
					slot[index].chara = chara;
					index++;
				}
			}
		}

		// どこかのスロットと入れ替える
		for (int i = 0; i < 100; ++i)
		{
			// Only the type and character are exchanged, 100 times with a random slot from 1 to
			// 11. The roots are reassigned per index below.
			int swap = UnityEngine.Random.Range(1, slotMax);
			var tmp = slot[0];
			slot[0].type = slot[swap].type;
			slot[0].chara = slot[swap].chara;
			slot[swap].type = tmp.type;
			slot[swap].chara = tmp.chara;
		}

		//PVP時はプレイヤースロットを固定配置
		if (SingletonMonoBehaviour<BattleSettingManager>.Instance.PVP)
		{
			for (var i = 0; i < slotMax; ++i)
			{
				// In PVP, slots 0, 3, 6 and 9 hold the players in order, as far as the player
				// count reaches; the rest stay mana.
				if (i % 3 == 0 && i < players.Count() * 3)
				{
					slot[i].type = SlotType.Chara;
					slot[i].chara = players.ElementAt(i / 3);
				}
			}
		}

		// アイコンを更新
		for (int i = 0; i < slotMax; ++i)
		{
			// Slot objects are looked up by two-digit child names, "01" through "12".
			slot[i].root = iconRoot.Find((i + 1).ToString("00"));
			var icon = slot[i].root.Find("Icon");
			var tex = slot[i].root.Find("Tex");

			switch (slot[i].type)
			{
				case SlotType.Empty:
					slot[i].root.gameObject.SetActive(false);
					break;
				case SlotType.Mana:
					tex.gameObject.SetActive(false);
					break;
				case SlotType.Chara:
					icon.gameObject.SetActive(false);
					//デフォルトマテリアル流用にはできない
					Material mat = new Material(tex.GetComponent<UITexture>().material);
					// A material copy is made so that each character slot can show its own face
					// textures without altering the shared material.
					Material partyfaceMat = TextureManager.GetMaterial(TextureManager.GetPartyCharaFaceFileName(slot[i].chara._liveWork._battleParam.cid));
					mat.SetTexture("_MainTex", partyfaceMat.GetTexture("_MainTex"));
					mat.SetTexture("_ChromaTex", partyfaceMat.GetTexture("_ChromaTex"));
					tex.GetComponent<UITexture>().material = mat;
					break;
			}
		}

		// GUI上部の取得CoinGaugeをインされた状態にする
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SetGUITopIn();

		// 開始状態へ移行
		stateMachine.SetNextStateImmediate(Mode.In);
		return preChara;
	}

	private void EnterRotate()
	{
		// 演出中は通常速度に設定
		SingletonMonoBehaviour<BattleManager>.Instance.SetFastSpeedValue(1f);
		SingletonMonoBehaviour<BattleManager>.Instance.SetBattleSpeed(1f);

		rotTime = RotateTime + rotAdd;
		rotRate = 0f;
		PlayRotateSE();
	}
	private void UpdateRotate()
	{
		float deltaTime = GetDeltaTime();
		// The rotation time counts down in scaled time, so `rotSpeed` shortens or lengthens the
		// spin.
		rotTime -= deltaTime;

		// 加速して回転する
		rotRate = Mathf.Min(1f, rotRate + deltaTime * RotateTime);
		// The rate climbs by deltaTime × 2, reaching 1 after half a second. At full rate the wheel
		// turns 540 degrees per second.
		rotValue += rotRate * MaxSpeed * deltaTime;
		rotateTransform.rotation = Quaternion.Euler(0f, 0f, rotValue);

		// 時間経過で停止
		if (rotTime <= 0f)
		{
			// A timeout stops further ahead than a tap does (4 slots versus 2).
			rotSlip = RotSlipAuto;
			stateMachine.SetNextState(Mode.Stop);
			Sound.SE.Stop();
		}
	}
	private void ExitRotate()
	{
		// 演出が終わったら戻す
		SingletonMonoBehaviour<BattleManager>.Instance.SetFastSpeedValue(2f);
		if (PlayerPrefs.GetInt("BattleFastButton") != 0)
		{
			SingletonMonoBehaviour<BattleManager>.Instance.SetBattleFastSpeed();
		}
	}

	public void OnClickStop()
	{
		// 最高速度で止められる
		if (rotRate >= 1f)
		{
			// A tap stops the wheel only once it is at full rate. The stop effect below plays on
			// every tap regardless.
			rotSlip = RotSlipManual;
			stateMachine.SetNextState(Mode.Stop);
			Sound.SE.Stop();
			Sound.SE.PlaySE("SE_BATTLE_ROULETTE_TAP");
		}
		stopEffect.SetActive(true);
		stopAnim.Rewind();
		stopAnim.Play();
	}

	private void EnterStop()
	{
		rotTarget1 = rotValue;

		// 停止目標値を決める
		for (int i = 0; i < slotMax; ++i)
		{
			// The candidate slot index is floor(angle/30) + slip + i, and it grows until a usable
			// window is found. For example, at angle 400 with slip 4 and i = 0, it is 13 + 4 = 17,
			// checking slots 16–18, which wrap to 4–6.
			rotIndex = (int)(rotValue / 30f) + rotSlip + i;

			bool isCheck = false;
			for (int j = rotIndex - 1; j <= rotIndex + 1; ++j)
			{
				int ind = j % slotMax;
				isCheck = slot[ind].type != SlotType.Empty;
				if (isCheck)
					break;
			}
			// In tutorial cheat mode, the window needs at least two non-empty slots instead of
			// one.
			if (SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsRouletteCheat)
			{
				int cnt = 0;
				for (int j = rotIndex - 1; j <= rotIndex + 1; ++j)
				{
					int ind = j % slotMax;
					if (slot[ind].type != SlotType.Empty)
						++cnt;
				}

				isCheck = (cnt >= 2);
			}

			// キャラがいたらここに決定
			if (isCheck)
			{
				// The target is the centre of slot `rotIndex`, so 17 gives 15 + 510 = 525 degrees.
				rotTarget2 = 15 + rotIndex * 30;
				break;
			}
		}
		rotTime = 0f;
	}
	private void UpdateStop()
	{
		float deltaTime = GetDeltaTime();
		rotTime += deltaTime;

		// 減速して停止位置で止める
		rotRate = Mathf.Max(StopRate, (rotTarget2 - rotValue) / (rotTarget2 - rotTarget1));
		// The rate is the remaining fraction of the stop distance. From 400 to 525, at 462.5 the
		// rate is 0.5, or 270 degrees per second.
		rotValue += rotRate * MaxSpeed * deltaTime;

		// The angle is snapped to the target on arrival or after five seconds. A zero rate then
		// moves the machine on to Fix.
		if (rotValue >= rotTarget2 || rotTime >= StopLimit)
		{
			rotRate = 0f;
			rotValue = rotTarget2;
		}
		rotateTransform.rotation = Quaternion.Euler(0f, 0f, rotValue);

		// 完全に停止したら次へ
		if (rotRate <= 0f)
		{
			stateMachine.SetNextState(Mode.Fix);
		}
	}

	private void EnterFix()
	{
		// 停止音を直後に再開
		int count = 0;
		for (int j = rotIndex - 1; j <= rotIndex + 1; ++j)
		{
			int ind = j % slotMax;
			if (slot[ind].type != SlotType.Empty)
				++count;
		}
		// The hit sound plays only when all three slots in the stop window are filled.
		if (count == 3)
			Sound.SE.PlaySE("SE_BATLLE_ROULETTE_HIT");
		else
			Sound.SE.PlaySE("SE_BATTLE_ROULETTE_STOP");

		// 全画面でエフェクト表示
		myAnim.Play("Roulette_Hit");
		var obj = NGUITools.AddChild(
			SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI()._nullCutIn,
			SingletonMonoBehaviour<ResourceManager>.Instance.Load("2D_WC/Prefab/Battle/Panel_Roulette_Eff") as GameObject);
		// The full-screen effect is removed after four seconds.
		Destroy(obj, 4f);
	}
	private void UpdateFix()
	{
		if (!myAnim.isPlaying)
		{
			stateMachine.SetNextState(Mode.Out);
		}
	}
	private void ExitFix()
	{
		int charaCount = 0;
		int manaCount = 0;
		// 対応する位置のスロットの種類を取得
		for (int j = rotIndex - 1; j <= rotIndex + 1; ++j)
		{
			int ind = j % slotMax;
			// Character slots are handled before mana slots. The values returned by
			// `CreateSummonIcon` are added to the counts that set each later icon's order and its
			// 0.2-second stagger.
			if (slot[ind].type == SlotType.Chara)
			{
				// 停止したら確定
				charaCount += SingletonMonoBehaviour<SummonManager>.Instance.CreateSummonIcon(
					slot[ind].root.position, 0, slot[ind].chara, charaCount, 0.2f * (charaCount + manaCount));
			}
		}
		for (int j = rotIndex - 1; j <= rotIndex + 1; ++j)
		{
			int ind = j % slotMax;
			if (slot[ind].type == SlotType.Mana)
			{
				// 停止したら確定
				manaCount += SingletonMonoBehaviour<SummonManager>.Instance.CreateSummonIcon(
					slot[ind].root.position, 2, null, charaCount + manaCount, 0.2f * (charaCount + manaCount));
			}
		}
	}

	/// <summary>
	/// ルーレット回転するSEを再生する
	/// </summary>
	public void PlayRotateSE()
	{
		Sound.SE.PlaySE("SE_BATTLE_ROULETTE_ROUND");
	}

	/// <summary>
	/// 回転中か
	/// </summary>
	public bool IsRotate()
	{
		return stateMachine.CurrentState == Mode.Rotate;
	}

	/// <summary>回転演出が完了したか</summary>
	public bool IsFinish()
	{
		return stateMachine.CurrentState == Mode.End;
	}

	/// <summary>fastSpeedを考慮した経過時間を取得する</summary>
	private float GetDeltaTime()
	{
		// The rotation and stop timings all use this scaled time.
		return Time.deltaTime * rotSpeed;
	}
}
