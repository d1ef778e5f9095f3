/*
 * Shows one reward entry as an amount label "×val" plus an icon that is either an asset-bundle
 * texture or a category sprite, depending on ItemDetailParam. Awake creates that parameter holder,
 * so Refresh must not run before Awake.
 */
using UnityEngine;

public class MapMissionDetailRewardElem : BaseObject 
{
  #region SERIALIZE_FIELD
  [SerializeField] private UILabel _labelName;
  [SerializeField] private UISprite _spriteIcon;
  [SerializeField] private TextureController _texCtr;
  #endregion // SERIALIZE_FIELD
  #region MEMBER_FIELD
  private ItemDetailParam _itemParam;
  #endregion // MEMBER_FIELD

  #region STATIC_METHOD
  #endregion


  #region OVERRIDE_METHOD
  #endregion

  #region PUBLIC_METHOD

  // 対象物の表示非表示を切り替える
  public void SetActiveImpl(bool b) {
    cachedGameObject.SetActive(b);
  }

  // アイテムの情報を用いてセットアップ
  public void Refresh(ItemDetail item)
  {
    _itemParam.Refresh(item);

    string szName = string.Format("×{0}", item.val);
    SetName(szName);

    // Both icon forms are hidden first, so only the chosen one is shown.
    _texCtr.EnableUITexture(false);
    _spriteIcon.enabled = false;
    var param = _itemParam;
    // Items with a bundle texture load it by path and name; all other items fall back to the
    // category sprite.
    if (param.IsExistAssetbundleTexture()) 
    {
      _texCtr.EnableUITexture(true);

      TextureManager.LoadTexture(param._assetbundlePath, param._assetbundleName);
      _texCtr.LoadWaitAndSet(param._assetbundleName);
    }
    else
    {
      _spriteIcon.enabled = true;
      _spriteIcon.spriteName = param._categoryIconName;
    }
  }
  #endregion

  #region PRIVATE_METHOD
  // アイテム名をセット
  private void SetName(string sz)
  {
    if(_labelName != null) {
      _labelName.text = sz;
    }
  }
  #endregion

  #region UNITY_MESSAGE
  private void Awake()
  {
    _itemParam = new ItemDetailParam();
  }
  #endregion
}
