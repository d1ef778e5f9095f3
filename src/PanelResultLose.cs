//-----------------------------------------------------
// 
// バトル後のダイアログUI処理
//
//-----------------------------------------------------

using System.Collections;
using UnityEngine;

/** バトル後のダイアログ */
public class PanelResultLose : MonoBehaviour
{
	/** コンティニュー用ステート */
	private enum ContinueState
	{
		None,				/// なし
		SelectContinue,		/// 続けるか replayにするか選択
		ConfirmQuit,		/// 諦めるか確認
		SelectShop,			/// ショップ使用するか選択
		BattleGiveUp,		/// 勝手に諦める
		BattleContinue,		/// 続行
		
		Max,				/// さいだいち
	}

	[SerializeField] private GameObject _nullLosePlate = null;			/// 敗北プレート
	[SerializeField] private GameObject _nullContinuePanel = null;		/// 続けるパネルのヌル
	[SerializeField] private GameObject _nullShopPanel = null;			/// ショップパネルのヌル

	[SerializeField] private UITweener	_tweenerContinuePanel = null;	/// 続けるパネルのトゥィーン

	[SerializeField] private UILabel _labelContinueTitle = null;		/// 続けるパネルのタイトルラベル
	[SerializeField] private UILabel _labelContinueMessage = null;		/// 続けるパネルのメッセージラベル
	[SerializeField] private UILabel _labelCost = null;					/// 続けるパネルのコストラベル
	[SerializeField] private UILabel _labelCurrent = null;				/// 続けるパネルの所持ラベル

	/// <summary>
	/// Max matches neither IsGiveUp nor IsContinue, so callers see no decision until a later step
	/// assigns one.
	/// </summary>
	private ContinueState	_state = ContinueState.Max;					/// ステート
	private SeqSubBilling	_seqSubBilling = null;						/// 課金ショップ
	
	private int _numStone = 0;											/// Eキューブの数
	/// <summary>
	/// Compared against _numStone before contacting the server, and displayed on the continue
	/// panel.
	/// </summary>
	private int _numCost = 10;											/// コンティニューのコスト
	
	private BattleManager.ResultType _result;							/// 敗北の種類

	private ITEMUSE_TYPE _continueMode = ITEMUSE_TYPE.USE_STONE;		/// コンティニューの方法

	/// <summary>
	/// Set once the lose plate has shown for two seconds. It marks that moment, not a continue or
	/// give-up decision.
	/// </summary>
	private bool _isDone = false;

	/** 初期化 */
	void Awake()
	{
		_nullLosePlate.SetActive(false);
		_nullContinuePanel.SetActive(false);
	}
	
	/** 更新 */
	void Update()
	{
		// The billing sequence is driven from here each frame. When it ends, the stone count is
		// refreshed and the continue choice reopens.
		if(_seqSubBilling != null)
		{
			// ショップ更新
			_seqSubBilling.UpdateOutside();
            
			if(_seqSubBilling.IsEnd() == true)
            {
				OnCoinShopClose();

                _seqSubBilling = null;
            }
        }
	}
	
	/** バトルの結果を受け取る */
	public void SetResult(BattleManager.ResultType result, int numStone)
	{
		// The fields are assigned after the coroutine starts. The coroutine reads them only after
		// its two-second wait, so they are set by then.
		StartCoroutine(AnimatePanel());
		_numStone = numStone;
		_result = result;
	}
	
	/** Noボタン押したとき */
	private void ContinueGame(bool isOK, bool isContinue)
	{
		if(isContinue == true)
		{
			// コンティンューコスト
			if(_continueMode == ITEMUSE_TYPE.USE_STONE && _numStone < _numCost)
			{
				// Eキューブ不足
				InitShopSelect();
			}
			else
			{
				// Both stay -1 when there is no last-played quest. questType is always sent as -1.
				int questID = -1;
				int questType = -1;

				if(DataManager.quest != null)
				{
					QuestProgressInfo info = DataManager.quest.lastPlayedQuest;
					
					if(info != null && info._qd != null)
					{
						questID = info._qd.quest_id;
					}
				}

				// プログレス表示
				SequenceManager.ShowProgressIcon(true);

				// コンティニューリクエスト
				DataManager.accessor.battleContinue((DP_RESULT result) => {
					// 自身が破棄された
					if(this == null)
					{
						return;
					}

					switch(result)
					{
					case DP_RESULT.OK:
						_state = ContinueState.BattleContinue;
						break;
					// Either shortage error from the server leads to the same notice that the
					// local check gives.
					case DP_RESULT.ERR_ITEM_LACK:
					case DP_RESULT.ERR_STONE_NOT_ENOUGH:
						// ショップで不足分の金額選択させる
						InitShopSelect();
						break;
					default:
						// Any other error ends the battle as a give-up.
						_state = ContinueState.BattleGiveUp;
						break;
					}
					
					// プログレス非表示
					SequenceManager.ShowProgressIcon(false);
				}, questID, questType, _continueMode);

			}
			
			// SE再生
			Sound.SE.PlaySE("SE_FIX");
		}
		else if(isOK == true)
		{
			// Reached from the tutorial dialog's callback, which continues without any cost.
			_state = ContinueState.BattleContinue;

			// SE再生
			Sound.SE.PlaySE("SE_FIX");
		}
		else
		{
			// The battle GUI's confirmation calls QuitGame with the user's answer.
			SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().CreateGiveUpDialog(_result,QuitGame);
			_state = ContinueState.ConfirmQuit;
			
			// SE再生
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		}
	}
	
	/** replayを諦めるか */
	private void QuitGame(bool isOK)
	{
		if(isOK == true)
		{
			_state = ContinueState.BattleGiveUp;
			
			// SE再生
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		}
		else
		{
			// Declining the give-up brings the continue choice back.
			InitContinueSelect();
			
			// SE再生
			Sound.SE.PlaySE("SE_CANCEL");
		}
	}

	/** コインショップが閉じられた */
	private void OnCoinShopClose()
	{
		// Reloaded from user data, since purchases in the shop may have changed it.
		_numStone = DataManager.user.player.ECubeTotal;

		InitContinueSelect();
	}
	
	/** ショップに誘導 */
	private void CoinShop(bool isOK)
	{
		if(isOK == true)
		{
			_seqSubBilling = new SeqSubBilling();
			SeqSubBilling.InitDesc d;
			d = new SeqSubBilling.InitDesc();
			d._depthOffset = 10;
			d._goNull = _nullShopPanel;
			_seqSubBilling.Init(d);
			// From here Update polls the shop each frame until it reports the end.
			_seqSubBilling.Bringin();
			
			// SE再生
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		}
		else
		{
			InitContinueSelect();
			
			// SE再生
			Sound.SE.PlaySE("SE_CANCEL");
		}
	}
	
	/** 諦めが決定したか */
	public bool IsGiveUp()
	{
		return _state == ContinueState.BattleGiveUp;
	}
	
	/** 継続が決定したか */
	public bool IsContinue()
	{
		return _state == ContinueState.BattleContinue;
	}

	/** 処理終了判定 */
	public bool IsDone()
	{
		return _isDone;
	}
	
	
	/** 初期化 */
	private void InitContinueSelect()
	{
		// ラベル作成
		string title = _result == BattleManager.ResultType.AllDead ? "全滅してしまった。" : "突破されてしまった。";

		// チュートリアルか
		if(SequenceManager.IsTutorial())
		{
			// The tutorial shows a plain notice instead of the continue panel. OK leads to
			// BattleContinue.
			title = string.Empty;
			
			// メッセージ
			string message = _result == BattleManager.ResultType.AllDead ? "全滅してしまいました。\n\nこのバトルの最初から\nプレイし直しましょう。" : "敵にラインを突破されてしまいました。\n\nこのバトルの最初から\nプレイし直しましょう。";
			
			// チュートリアル用のコンティニュー
			InfoWindow.Show(new InfoWindow.InitParam() { 
				type		= PanelCommonDialog.TitleType.TextOnly, 
				title		= title,
				message		= message,
				okButton	= "OK" ,
				callback	= (bool ret) => 
				{
					ContinueGame(true, false);
				}
			});
		}
		// コンティニュー可能か
		else if(SingletonMonoBehaviour<BattleManager>.Instance.CanContinue() == true)
		{
			_labelContinueTitle.text = title;
			_labelContinueMessage.text = NGUIFontColorTag.red + "Ｅキューブ" + "[-]" 
				+ "を使用すると、パーティ全員のＨＰが\n全回復し、全滅したWAVEから再スタートできます。\n" 
				+ "コンティニューしますか？";
			
			// ラベル設定
			_labelCost.text 	= _numCost.ToString();
			// The owned count is prefixed with the red tag when short. For example, 7 against 10
			// shows red.
			_labelCurrent.text 	= (_numStone >= _numCost ? string.Empty : NGUIFontColorTag.red) + _numStone.ToString();
			
			// 表示
			_nullContinuePanel.SetActive(true);
			_tweenerContinuePanel.ResetToBeginning();
			_tweenerContinuePanel.PlayForward();
		}
		else
		{
			// Without a continue option, the GUI is hidden and the give-up result is requested
			// directly.
			SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().EnableGUI(false);
			
			// 敗北時の結果表示
			SingletonMonoBehaviour<BattleManager>.Instance.RequestGiveUp(_result, title);
		}
		
		// Eキューブダイアログ待ち状態
		_state = ContinueState.SelectContinue;
	}

	/** Eキューブ使用のコンティニュー確定ボタン */
	private void OnContinueOK()
	{
		_nullContinuePanel.SetActive(false);

		// コンティニュー確定
		ContinueGame(false, true);
	}

	/** Eキューブ使用のコンティニューキャンセルボタン */
	private void OnContinueCancel()
	{
		_nullContinuePanel.SetActive(false);
		
		// コンティニューキャンセル
		ContinueGame(false, false);
	}
	
	/** Eキューブ不足で復活不可を通知 */
	private void InitShopSelect()
	{
		InfoWindow.Show(new InfoWindow.InitParam() { 
			type 	= PanelCommonDialog.TitleType.TextOnly, 
			title	= "Eキューブが不足しています",
			message	= "復活できませんでした",
			okButton	= "OK"  ,
			isDestroy 	= true,
			callback    = (bool ret)=>
			{
				// Closing the shortage notice in any way ends the battle as a give-up.
				_state = ContinueState.BattleGiveUp;
			}
		});
	}
	
	/** [アニメーション]敗北プレート出現 */
	private IEnumerator AnimatePanel()
	{
		_nullLosePlate.SetActive(true);
		
		// WaitForSeconds follows Time.timeScale, so a paused or slowed game stretches this delay.
		yield return new WaitForSeconds(2.0f);

		_isDone = true;

		// 大戦中は処理無し
		if (GreatBattle.TransitionManager.GetInstance().isBattle == false)
		{
			InitContinueSelect();
		}
		
		yield return null;
	}
}
