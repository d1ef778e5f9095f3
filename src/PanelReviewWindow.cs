/*
 * Modal window with three buttons that report No, Next or Review through a callback. Create
 * instantiates the prefab and keeps it in the static _window. Show wires the buttons and starts
 * loading a texture and a voice. The coroutine waits for both before showing the background and
 * tween, enabling taps, and playing the voice 0.25 s later. The first accepted button destroys the
 * window and then calls the callback.
 */
using UnityEngine;
using System.Collections;

public class PanelReviewWindow : MonoBehaviour {
	
	public enum ReviewResult{
		No,			//またレビュー
		Next,		//進む
		Review,		//レビューする
	}
	
	/// <summary>
	/// Voice id used for both loading and playing, so the two must stay the same.
	/// </summary>
	const int _charaId = 4;
	
	public GameObject     	 _objTween;
	public UIEventTrigger    _evTriggerNo;
	public UIEventTrigger    _evTriggerReview;
	public UIEventTrigger    _evTriggerNext;
	public UISprite          _bg;
	public UITexture         _texture;
	public UITweener         _tween;
	public UILabel           _msg;
	
	System.Action<ReviewResult> _callback;
	private string _textureName;
	private bool _onTapEnable;
	private bool _onTapButton;
	
	/// <summary>
	/// Static, so only the most recently created window is tracked; Hide destroys whichever one is
	/// stored.
	/// </summary>
	private static GameObject _window = null;
	
	public static PanelReviewWindow Create()
	{
        string path = "2D_WC/Prefab/Common/Panel_ReviewWindow";
        _window = Object.Instantiate((SingletonMonoBehaviour<ResourceManager>.Instance.Load(path, false) as GameObject)) as GameObject;
		
		return _window.GetComponentInChildren<PanelReviewWindow>();
	}
	
    public void Show(System.Action<ReviewResult> callback, string texName, string msg)
    {
      	_callback = callback;
		_textureName = texName;
		
		_objTween.SetActive( false );
		_bg.enabled = false;
		// The marker run in msg is replaced with the player's name.
		_msg.text = msg.Replace("※※※※※※※", DataManager.user.player.name);
		
		_evTriggerNo.onClick.Add( new EventDelegate(EventClickNo) );
		_evTriggerReview.onClick.Add( new EventDelegate(EventClickReview) );
		_evTriggerNext.onClick.Add( new EventDelegate(EventClickNext) );
		
        //イラストを載せるぜ
		TextureManager.LoadLiveLongTexture( _textureName );
		Sound.Voice.LoadVoice( _charaId );
		StartCoroutine("LoadTexture");
    }
	
	/// <summary>
	/// The texture is applied first and the voice is then awaited, each polled once per frame.
	/// </summary>
	private IEnumerator LoadTexture(){
		bool texLoaded = false;
		while( !texLoaded ) {
			texLoaded = TextureManager.ApplyTo( _texture, _textureName, true );
			yield return null;
		}
		
		bool voiceLoaded = false;
		while( !voiceLoaded ){
			voiceLoaded = Sound.Voice.IsFinishLoadVoice( _charaId );
			yield return null;
		}
		
		_bg.enabled = true;
		// Buttons do nothing until this point, so no result can be sent before the window is
		// visible.
		_onTapEnable = true;
		_objTween.SetActive( true );
		_tween.PlayForward();
		_tween.ResetToBeginning();
		
		yield return new WaitForSeconds( 0.25f );

		//声だね
		Sound.Voice.PlayVoice( _charaId, SoundConstants.RewriterVoice.murmur_5 );
	}
	
	private void Hide() {
        if (_window != null) {
            Destroy(_window.gameObject);
            _window = null;
		}
    }
	
	#region ボタンイベント

	private void EventClickNo() {
		// _onTapButton latches, so only one button press ever reaches the callback. Unity defers
		// Destroy to the end of the frame, so the callback still runs while the object exists.
		if( _onTapEnable && !_onTapButton ){
			_onTapButton = true;
	        Hide();
			if ( _callback != null ) {
				_callback(ReviewResult.No);
			}
		}
    }

	private void EventClickNext() {
		if( _onTapEnable && !_onTapButton ){
			_onTapButton = true;
	        Hide();
			if ( _callback != null ) {
				_callback(ReviewResult.Next);
			}
		}
    }

	private void EventClickReview() {
		if( _onTapEnable && !_onTapButton ){
			_onTapButton = true;
	        Hide();
			if ( _callback != null ) {
				_callback(ReviewResult.Review);
			}
		}
    }
	
	#endregion
}
