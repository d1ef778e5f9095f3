/*
 * Gives each subclass T one shared static instance: Awake stores the first component of T to wake,
 * Instance falls back to a scene search when nothing is stored, and OnDestroy empties the slot.
 */
using UnityEngine;

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour 
	where T : SingletonMonoBehaviour<T>
{
	// T型変数.
	private static T _instance;
	
	// TをInstanceで使用可能とする.
	public static T Instance
	{
		get
		{
			// _instanceが未設定、または設定済みのGameObjectが破棄済みならば再検索
			if (_instance == null)
			{
				_instance = (T)FindObjectOfType(typeof(T));
				if (_instance == null)
				{
					// シーン上に存在しない場合はエラーを表示する
					Debug.LogError(typeof(T) + "が存在しません");
				}
			}
			
			return _instance;
		}
	}
		
	// 存在チェック
	public static bool Exists()
	{
		// Unlike Instance, this reads only the stored field and never searches the scene, so it
		// can be false before any Awake has run.
		return (_instance != null);
	}
	//--------------------------------------
	// MonoBehavior functions
	//--------------------------------------
	// 初期化処理.
	protected void Awake()
	{
		if(_instance != null)
		{
			return;
		}
		// 自身のInstance化
		_instance = (T)this;
	}
	
	// 生成破棄処理
	protected void OnDestroy()
	{
		_instance = null;
	}
}
