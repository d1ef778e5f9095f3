/*
 * Base for the sort and filter buttons: a subclass's SetInfo calls Initialize to bind an owner,
 * set the label and pick sprites, then applies selection and index. A click plays a sound and
 * forwards the index to the owner through IRaidBookSortMessageTarget, and the owner calls
 * ChangeSelected to update the sprite.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class RaidBookSortBtnBase : BaseObject
{
	#region Serialize variables
	[SerializeField]
	private UIEventTrigger _evTrigger;

	[SerializeField]
	private Collider _collider;

	[SerializeField]
	private UILabel _btnTxt;
	
	[SerializeField]
	private UISprite _sprite;

    #endregion
    #region Private variables

    private const string _defaultSpriteNameOn = "sort_btn_yellow";
    private const string _defaultSpriteNameOff = "sort_btn_gray";
    private const string _defaultSpriteNameNone = "sort_btn_void";

    /// <summary>
    /// These start at the defaults, and Initialize replaces each one only when it is given a
    /// non-empty name, so a button that passes no names keeps all three defaults.
    /// </summary>
    private string _spriteOn = _defaultSpriteNameOn;
    private string _spriteOff = _defaultSpriteNameOff;
    private string _spriteNone = _defaultSpriteNameNone;


	/// <summary>
	/// This object receives the click messages; while it is null, a click is ignored and no sound
	/// plays.
	/// </summary>
	private GameObject _owner;

	private bool _bSelected = false; // 選択状態か
	private int _btnIdx;		// ボタンのIndex

	#endregion
	#region Properties
	public bool IsSelected
	{
		get {return _bSelected;}
		set {_bSelected = value;}
	}

	public int BtnIdx
	{
		get {return _btnIdx;}
		set {_btnIdx = value;}
	}
	#endregion
	#region Virtual function
	// それぞれの継承先で組んでください
	public abstract void SetInfo(GameObject owner, int btnIdx, string label, bool isSelected);
	#endregion
	#region MonoBehavior functions
	private void Awake()
	{
		//onClick登録
		_evTrigger.onClick.Add(new EventDelegate(this.EventClickBtn));
	}
	#endregion
	#region Initialize
	protected void Initialize(GameObject owner, string labelText, string spriteOn="", string spriteOff="", string spriteNone="")
	{
		// 参照をもらう
		_owner = owner;

		// 表示ラベル
		_btnTxt.text = labelText;

        // タイプ別にスプライトを切り替えられるように
        if (string.IsNullOrEmpty(spriteOn) == false) _spriteOn = spriteOn;
        if (string.IsNullOrEmpty(spriteOff) == false) _spriteOff = spriteOff;
        if (string.IsNullOrEmpty(spriteNone) == false) _spriteNone = spriteNone;

        // The flag and the sprite are reset together, so a following ChangeSelected(false)
        // returns early with the sprite already showing the unselected state.
        _bSelected = false;
        _sprite.spriteName = _spriteOff;
		_collider.enabled = true;
	}
	#endregion

	// setter/getter
	public void ChangeSelected(bool flag)
	{
		// An unchanged flag is skipped, so the sprite is written only on a real change; after
		// Initialize, ChangeSelected(true) shows _spriteOn.
		if(_bSelected == flag) return;
		_bSelected = flag;
		_sprite.spriteName = _bSelected ? _spriteOn : _spriteOff;
	}

	private void EventClickBtn()
	{
		// Sorterに知らせる
		if(_owner != null)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
			// Only components on the owner itself that implement the interface receive the index.
			// The button does not change its own selection and leaves that to the owner.
			ExecuteEvents.Execute<IRaidBookSortMessageTarget>(
				target: _owner,
				eventData: null,
				functor: (x,y) => x.ProcessOnClickElementBtn(_btnIdx)
			);
		}
	}
}
