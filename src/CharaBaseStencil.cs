/*
 * Gives a character a stencil-mask pair of dummy models for still-image rendering. Each dummy is a
 * clone of the live or hero body, attached under that body, moved to a fixed layer, and drawn with
 * one shared replacement material. Initialize must run before CreateDummyModels, which reads the
 * owner's material depth into that material. SetDispDummyModel shows one dummy and hides the
 * other, and DestroyDummyModel releases both.
 */
using UnityEngine;

/// <summary>
/// 静止画描画用のステンシルマスクを担当するクラス
/// </summary>
public class CharaBaseStencil
{
	/// <summary>
	/// 持ち主
	/// </summary>
	private CharaBehavior _chara;

	/// <summary>
	/// 描画レイヤー
	/// </summary>
	private int _defaultLayer;

	/// <summary>
	/// ダミーモデル
	/// </summary>
	private GameObject _live;

	/// <summary>
	/// ヒーローダミーモデル
	/// </summary>
	private GameObject _hero;

	/// <summary>
	/// 差し替えマテリアル
	/// </summary>
	private Material _mat;

	public CharaBaseStencil()
	{
	}

	public void Initialize(CharaBehavior chara, int defaultLayer)
	{
		_chara = chara;
		_defaultLayer = defaultLayer;

		// The material is loaded only on the first Initialize, so calling it again keeps the same
		// instance.
		if (_mat == null)
		{
			_mat = Resources.Load<Material>("Character/Materials/stencil_chara");
		}
	}

	/// <summary>
	/// ダミーのプレハブを作る
	/// </summary>
	public void CreateDummyModels()
	{
		// The depth goes onto the one shared material, so both dummies and every renderer in them
		// use the same value.
		_mat.SetInt("_Depth", _chara._material.Depth);

		_live = CreateDummyModel(_chara._liveWork._body);
		_hero = CreateDummyModel(_chara._heroWork._body);
	}

	/// <summary>
	/// ダミーのプレハブを作る
	/// </summary>
	private GameObject CreateDummyModel(Transform body)
	{
		if (body == null)
		{
			// A missing body leaves that dummy null, which SetDispDummyModel and DestroyDummyModel
			// accept.
			return null;
		}

		var model = GameObject.Instantiate(body.gameObject);

		// インスタンスの方の座標とかを無視するために子にしてからでないとダメなんです
		var model_tr = model.transform;
		// The clone is parented with worldPositionStays false, then reset to identity so it sits
		// exactly over the body it copies.
		model_tr.SetParent(body, false);
		model_tr.localPosition = Vector3.zero;
		model_tr.localRotation = Quaternion.identity;
		model_tr.localScale = Vector3.one;

		model.gameObject.SetLayerRecursively(_defaultLayer);

		// 材質置き換え
		var rs = model.GetComponentsInChildren<Renderer>();
		foreach (var r in rs)
		{
			r.material = _mat;
		}

		return model;
	}

	/// <summary>
	/// ダミーのプレハブ削除
	/// </summary>
	public void DestroyDummyModel()
	{
		WcUtil.SafeDestroy(ref _live);
		WcUtil.SafeDestroy(ref _hero);
	}

	/// <summary>
	/// ダミーのプレハブ表示状態を切り替える
	/// </summary>
	public void SetDispDummyModel(bool isHero)
	{
		if (_live != null)
		{
			_live.SetActive(!isHero);
		}
		if (_hero != null)
		{
			_hero.SetActive(isHero);
		}
	}
}
