/*
 * Extends NGUI button colouring so that a state change tints every child widget as well as the
 * button's own. OnInit gathers the child widgets with their starting colours, leaving out the
 * button's own widget and the ignore list. SetState then tweens each gathered widget to the state
 * colour multiplied by its starting colour. With collision control on, the enabled state is read
 * from and written to the attached collider instead of the component.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUIButtonColorRecursive : UIButtonColor {
	private class WidgetInfo {
		public UIWidget _uiwidget = null;                   /// 対象のWidget
		public Color _defaultColor = new Color(0, 0, 0, 0); /// 初期の色
	}

	//当たり判定の有効/無効制御振る舞いをするかどうか
	[SerializeField]
	private bool _useCollisionControl = false;

	//無効色にしないウィジェット
	[SerializeField]
	private UIWidget[] _ignoreWidgetArr = null;

	//子のウィジェットを再帰的に色変更を行うため、そのリスト
	private List<WidgetInfo> _uiwidgetList;

	/// <summary>
	///  UIWidgetの色を強制的に上書きするためのメソッド
	///  使用した場合は初期の色に戻ることはない
	/// </summary>
	/// <param name='c'>
	///  変更色
	/// </param>
	public void SetDefaultColor(Color c) {
		// Initialise first so the child list exists before its colours are overwritten.
		if (!mInitDone) {
			OnInit();
		}
		mDefaultColor = c;
		foreach (WidgetInfo widget in _uiwidgetList) {
			widget._defaultColor = c;
		}
		// Setting mState to Disabled before restoring the real state makes SetState see a change,
		// so the children are re-tinted with the new colour.
		State state = mState;
		mState = State.Disabled;
		SetState(state, false);
	}

	//当たり判定の有効/無効制御を行うためのスイッチを切り替える
	public void UseCollisionControl(bool b) {
		_useCollisionControl = b;
	}

	//OnInit用のフォース関数
	public void ForceOnInit() {
		OnInit();
	}

	public override bool isEnabled {
		get {
			// With collision control on, the button counts as enabled only if this component is
			// enabled and it has an enabled 3D collider or an enabled 2D collider.
			if (_useCollisionControl) {
				//親の処理で、NGUIButtonColorRecursiveの有効/無効がなされているかどうか判定
				if (!this.enabled)  {
					return false;
				}
				Collider c = this.gameObject.GetComponent<Collider>();
				if (c && c.enabled) {
					return true;
				}
				Collider2D c2d = GetComponent<Collider2D>();
				return c2d && c2d.enabled;
			}
			return this.enabled;
		}

		set {
			if (_useCollisionControl) {
				// Only a real change is acted on. The 3D collider is toggled first, else the 2D
				// one, and the colour state follows. With no collider at all, the component itself
				// is toggled.
				if (isEnabled != value) {
					Collider collider = this.gameObject.GetComponent<Collider>();
					if (collider != null) {
						collider.enabled = value;
						SetState((value ? State.Normal : State.Disabled), false);
					} else {
						Collider2D coll = GetComponent<Collider2D>();
						if (coll != null) {
							coll.enabled = value;
							SetState((value ? State.Normal : State.Disabled), false);
						} else {
							this.enabled = value;
						}
					}
				}
			} else {
				this.enabled = value;
			}
		}
	}

	/// <summary>
	/// An initialised, enabled button goes back to the hover state that matches the input scheme,
	/// otherwise to Normal. A disabled one goes to Disabled at once.
	/// </summary>
	protected override void OnEnable() {
		if (isEnabled) {
			if (mInitDone) {
				if (UICamera.currentScheme == UICamera.ControlScheme.Controller) {
					OnHover(UICamera.selectedObject == gameObject);
				} else if (UICamera.currentScheme == UICamera.ControlScheme.Mouse) {
					OnHover(UICamera.hoveredObject == gameObject);
				} else {
					SetState(State.Normal, false);
				}
			}
		} else {
			SetState(State.Disabled, true);
		}
	}

	protected override void OnInit() {
		base.OnInit();

		// Passing true includes inactive children. This object's own widget is in the result too
		// and is removed below.
		UIWidget[] widgetArr = GetComponentsInChildren<UIWidget>(true);

		_uiwidgetList = new List<WidgetInfo>(widgetArr.Length);

		foreach (var w in widgetArr) {
			WidgetInfo info = new WidgetInfo();
			info._uiwidget = w;
			info._defaultColor = w.color;
			_uiwidgetList.Add(info);
		}

		// 自分自身を除く
		if (mWidget != null) {
			_uiwidgetList.RemoveAll((WidgetInfo widget) => {
				return (widget._uiwidget == mWidget);
			});
		}

		// Ignored widgets are removed so they keep their colour in every state. The loop variable
		// is copied before the lambda captures it.
		if (_ignoreWidgetArr != null) {
			foreach (UIWidget w in _ignoreWidgetArr) {
				var widget = w;
				_uiwidgetList.RemoveAll((WidgetInfo p) => {
					return (p._uiwidget == widget);
				});
			}
		}
	}

	// ドラック中に動かすことが出来るScrollView対応
	protected override void OnDragOver() {
		if (isEnabled && UICamera.currentTouch.pressed == gameObject) {
			base.OnDragOver();
		}
	}

	// ドラック中でなくなったらScrollView対応
	protected override void OnDragOut() {
		if (isEnabled && UICamera.currentTouch.pressed == gameObject) {
			base.OnDragOut();
		}
	}

	/// <summary>
	///  NGUIButtonColorRcursivedでは、ステートが、変更されてかつ、初期色と違う状態のみ動作する
	/// </summary>
	/// <param name='state'>
	///  変更後ステート
	/// </param>
	/// <param name='instant'>
	///  変更アニメーションの遅延を処理するかどうか
	/// </param>
	public override void SetState(State state, bool instant) {
		// The old state is read before the base call updates mState. Children are re-tinted only
		// on a real change, and only once OnInit has built the list.
		State oldState  = mState;
		base.SetState(state, instant);
		if (oldState == state) {
			return;
		}

		if (_uiwidgetList == null) {
			return;
		}

		foreach (WidgetInfo info in _uiwidgetList) {
			if (info == null) {
				continue;
			}
			if (info._uiwidget == null) {
				continue;
			}

			GameObject go  = info._uiwidget.cachedGameObject;
			TweenColor tc;

			// Colours multiply per channel. For example, a start colour (1, 0.5, 0, 1) with
			// pressed (0.7, 0.7, 0.7, 1) tweens to (0.7, 0.35, 0, 1).
			Color c = info._defaultColor;
			switch (mState) {
			case State.Hover:
				tc = TweenColor.Begin(go, duration, hover * c);
				break;
			case State.Pressed:
				tc = TweenColor.Begin(go, duration, pressed * c);
				break;
			case State.Disabled:
				tc = TweenColor.Begin(go, duration, disabledColor * c);
				break;
			default:
				tc = TweenColor.Begin(go, duration, c);
				break;
			}
			// For an instant change the tween jumps to its end value and stops, so no fade is
			// shown.
			if (instant && tc != null) {
				tc.value = tc.to;
				tc.enabled = false;
			}
		}
	}
}
