/*
 * Passes the target widget's colour down to every UIWidget beneath this transform. It can pass the
 * full colour, the alpha only, or the target's grayscale value multiplied into each child's own
 * colour. OnEnable walks the hierarchy, records each child's starting colour and label effect
 * colour, then applies the colour. Update applies it again only when the target colour has
 * changed, and OnDisable restores the recorded colours. ForceUpdateColor restores and then
 * rebuilds, which picks up hierarchy changes.
 */
using UnityEngine;
using System.Collections.Generic;


// 親UIの色やアルファを子に反映させる
[ExecuteInEditMode]
[AddComponentMenu("NGUI/Custom/ColorInheritance")]
public class NGUIColorInheritance : MonoBehaviour {
	public UIWidget target;

	//アルファ値のみ継承
	public bool inheritOnlyAlpha      = false;

	//色をモノクロで継承
	public bool inheritGrayScale      = false;

	//Rールしている子情報リスト
	List<ChildWidget> _children = null;

	//色を同期させるかどうか
	bool _updateColor = false;

	//色更新判定用の前回の親UI色を保存
	Color _lastTargetCol;


	struct ChildWidget {
		public UIWidget _widget;
		public UILabel _label;
		public Color _defaultCol;
		public Color _labelCol;


		/// <summary>
		/// The label effect colour is saved so grayscale mode can scale it and OnDisable can
		/// restore it. White is saved when there is no label.
		/// </summary>
		public ChildWidget(UIWidget widget, Color defaultCol) {
			_widget = widget;
			_defaultCol = defaultCol;

			//Widgetに紐づいているラベルを取得（グレイスケール用）
			_label = widget.gameObject.GetComponent<UILabel>();
			if (_label != null) {
				_labelCol = _label.effectColor;
			} else {
				_labelCol = Color.white;
			}
		}
	}

	void Start() {

	}

	void OnEnable()
	{
		if (target == null) return;

		int num = transform.childCount;

		_updateColor = false;

		// With no children there is nothing to colour, so the component turns itself off.
		if (num == 0) {
			enabled = false;
		} else {
			//子供のlistがまだ
			if (_children == null) {
				_children = new List<ChildWidget>(num);
			} else {
				_children.Clear();
			}

			for (int i = 0; i < num; i++) {
				AddChild(transform.GetChild(i));
			}
			_updateColor = true;
			enabled = true;

			//前回のターゲット色を更新
			_lastTargetCol = target.color;
			// force skips the unchanged-colour check, so the children are coloured at once.
			UpdateColor(true);
		}

	}

	void OnDisable()
	{
		if (_children == null) return;

		for (int i = 0; i < _children.Count; i++) {
			if (_children[i]._widget != null) {
				_children[i]._widget.color = _children[i]._defaultCol;
			}
			if (_children[i]._label != null) {
				_children[i]._label.effectColor = _children[i]._labelCol;
			}
		}
	}

	void Update()
	{
		if ( !_updateColor || target == null || !target.enabled || _children == null ) return;

		UpdateColor();

		_lastTargetCol = target.color;
	}

	//外部から色を強制的に更新したいときのメソッド
	public void ForceUpdateColor()
	{
		OnDisable();
		OnEnable();
	}

	void UpdateColor( bool force = false ) {

		if (!force) {
			if (target.color == _lastTargetCol) return;
		}

		//親のUIを強制的に更新。
		target.Invalidate(false);

		// Missing or disabled child widgets are skipped and keep their current colour.
		for (int i = 0; i < _children.Count; i++) {
			if (_children[i]._widget == null ||
			    !_children[i]._widget.enabled) {
				continue;
			}

			if (inheritOnlyAlpha) {
				_children[i]._widget.alpha = target.alpha;
			} else if (inheritGrayScale) {
				// For example, a target grayscale of 0.5 turns a child colour (1, 0.8, 0.2, 1)
				// into (0.5, 0.4, 0.1, 1). The child's alpha is kept.
				float grayScale = target.color.grayscale;

				Color transferCol = _children[i]._defaultCol;
				transferCol.r *= grayScale;
				transferCol.g *= grayScale;
				transferCol.b *= grayScale;

				_children[i]._widget.color = transferCol;

				//子のUIにラベルが紐づいていた場合 そのラベルのノアをグレイスケール適用
				if (_children[i]._label != null) {
					transferCol = _children[i]._labelCol;
					transferCol.r *= grayScale;
					transferCol.g *= grayScale;
					transferCol.b *= grayScale;

					_children[i]._label.effectColor = transferCol;
				}

			} else {
				_children[i]._widget.color = target.color;
			}

		}
	}

	//TransformをたどってWidgetが見つかったらリストに登録
	void AddChild(Transform child) {
		// The recursion covers all descendants. The target itself is skipped so it is never
		// written with its own colour.
		UIWidget widget = child.GetComponent<UIWidget>();
		//子供のWidgetが自分が親に設定しているwidgetとかぶらないように
		if (widget != null && widget != target) {
			_children.Add(new ChildWidget(widget, widget.color));
		}

		int num = child.childCount;
		for (int i = 0; i < num; i++) {
			AddChild(child.GetChild(i));
		}
	}
}
