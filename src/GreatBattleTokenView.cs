/*
 * Shows the player's token count, the latest gain and the next token reward. On the main view,
 * Initialize hooks the player's token event to UpdateToken and a recomputed remaining count; a
 * second instance inside the bonus effect is initialized without that hook. ChangeReward finds the
 * next reward threshold, shows its icon as an asset bundle texture or a sprite, then either plays
 * the bonus modal or calls the callback. Update finishes applying a texture that loads
 * asynchronously.
 */
using System;
using GreatBattle;
using UnityEngine;

/// <summary>
/// 大決戦のトークンメーター
/// </summary>
public class GreatBattleTokenView : BaseObject 
{
    [SerializeField] UITexture _texNext;
    [SerializeField] UISprite _sprNext;
    [SerializeField] GameObject _baseNext;
    
    [SerializeField] UILabel _point;
    [SerializeField] UILabel _nextPoint;
    [SerializeField] GameObject _nullAddPoint;
    [SerializeField] UILabel _addPoint;
    [SerializeField] GameObject _addPointEffect;

    [SerializeField] GameObject _nullNext;

    Player _player;

    string _textureName;
    bool _isLoad;

    int _prevToken;
    int _prevPickUpToken;

    // API

    public void Initialize(Player player, bool isMainView)
    {
        _player = player;
        
        if (isMainView)
        {
            _prevToken = _player.GetToken();

            // The remaining count is measured against _prevPickUpToken, the threshold chosen by
            // the last ChangeReward, and floored at 0.
            _player.OnTokenUpdated += () =>
            {
                UpdateToken();

                int token = _player.GetToken();
                int diff = Math.Max(_prevPickUpToken - token, 0);
                _nextPoint.text = "まで、あと" + diff.ToString();
            };

            UpdateToken();
        }

        // Runs without an effect, so the first reward lookup only updates the display; both main
        // and modal views run it.
        ChangeReward(false, null);
    }

    public void UpdateToken()
    {
        // update point
        var token = _player.GetToken();
        _point.text = token.ToString();

        // update add point
        if (_prevToken < token)
        {
            // A gain shows the difference, e.g. 10 to 15 gives (+5; a drop or no change keeps the
            // old text, and _prevToken is updated either way.
            _addPoint.text = "(+" + (token - _prevToken);
            // Deactivating and then reactivating reruns the objects' enable-time behaviour, so the
            // popup replays on each gain.
            _nullAddPoint.SetActive(false);
            _nullAddPoint.SetActive(true);
            _addPointEffect.SetActive(false);
            _addPointEffect.SetActive(true);
        }
        _prevToken = token;
    }

    void Update()
    {
        if (_isLoad)
        {
            // ApplyTo is retried every frame until it reports success, after ChangeReward has
            // started LoadTexture.
            if (TextureManager.ApplyTo(_texNext, _textureName, false))
            {
                _isLoad = false;
            }
        }
    }

    public void ChangeReward(bool inEffect, Action callback)
    {
        var token = _player.GetToken();
        var isFounded = false;
        var isNextPrize = false;

        var mm = MetaDataManager.GetInstance();
        var eventId = mm.GetCurrentGreatBattleId();
        MasterData.TokenReward changeReward = DataManager.greatBattle.GetTokenRewardFromGreatBattleId(eventId);

        if (changeReward != null && changeReward.reward_list != null)
        {
            for (int i = 0; i < changeReward.reward_list.Length; i++)
            {
                MasterData.TokenRewardData res = changeReward.reward_list[i];

                // Picks the first entry in list order whose threshold exceeds the current token:
                // with thresholds 100 and 200 and 120 tokens, 200 is chosen and 80 remain.
                if (token < res.token_val)
                {
                    // True when the chosen threshold differs from the previous pick;
                    // _prevPickUpToken starts at 0.
                    isNextPrize = (_prevPickUpToken != res.token_val);
                    _prevPickUpToken = res.token_val;

                    _nullNext.SetActive(true);
                    isFounded = true;
                    _nextPoint.text = "まで、あと" + (res.token_val - token).ToString();

                    ItemDetail detail = new ItemDetail();
                    // The reward type is converted to a string and parsed case-insensitively into
                    // TreasureKind.
                    detail.type = (TreasureKind)Enum.Parse(typeof(TreasureKind), Convert.ToString(res.type), true);
                    detail.id = res.id;
                    detail.val = res.val;

                    ItemDetailParam param = new ItemDetailParam();
                    param.Refresh(detail);

                    // Asset bundle rewards start a texture load that Update applies later; other
                    // rewards show the category sprite on its base.
                    if (param.IsExistAssetbundleTexture())
                    {
                        _texNext.gameObject.SetActive(true);
                        _sprNext.gameObject.SetActive(false);
                        _baseNext.SetActive(false);
                        TextureManager.LoadTexture(param._assetbundlePath, param._assetbundleName);
                        _textureName = param._assetbundleName;
                        _isLoad = true;
                    }
                    else
                    {
                        _sprNext.spriteName = param._categoryIconLarge;
                        _sprNext.gameObject.SetActive(true);
                        _baseNext.SetActive(true);
                        _texNext.gameObject.SetActive(false);
                    }
                    break;
                }
            }
        }

        // ボーナス取得演出
        if (!isFounded)
        {
            // With no threshold above the current token, the next-reward panel is hidden; on every
            // path the callback, if given, runs once, either at once or after the bonus effect.
            _nullNext.SetActive(false);
            
            if (callback != null)
                callback();
        } else if (inEffect && isNextPrize)
        {
            // The modal plays only when the caller asks for an effect and the target reward
            // changed.
            AddModalView(callback);
        }
        else
        {
            if (callback != null)
                callback();
        }
    }

    void AddModalView(Action callback)
    {
        var name = GreatBattle.ResourceManager.Prefab.TokenBonus;
        // When the effect completes, the callback runs and the _nullNext tween restarts from its
        // beginning.
        var obj = GreatBattle.EffectView.PlayEffect(name, () =>
        {
            if (callback != null)
                callback();

            // トークンメーターを移動
            var goTweenPos = _nullNext.GetComponent<TweenPosition>();
            goTweenPos.ResetToBeginning();
            goTweenPos.PlayForward();
        });

        // The effect prefab carries its own GreatBattleTokenView, initialized as a non-main view
        // so it shows the reward without subscribing to token updates.
        var component = obj.GetComponent<GreatBattleTokenView>();
        component.Initialize(_player, false);

        GreatBattle.ViewManager.GetInstance().AddModalView(obj);
    }
}
