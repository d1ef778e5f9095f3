/*
 * Announces that a chain story was unlocked. Initialize reads the chain group of the quest's first
 * chain_group entry, records one stand texture per member, starts loading any missing ones, and
 * builds a message from the members' names. A coroutine waits for TextureManager to report loading
 * finished, then fills each member's texture, shadow and slot and shows the window. OnDisable
 * stops that coroutine and drops the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelOpenChainStory : MonoBehaviour
{
    public UITexture[]      _charaTex;
    public UITexture[]      _charaShadowTex;
    public GameObject[]     _objCharas;
    public GameObject       _objChara;
    public GameObject       _objWindow;
    public GameObject       _objBG;

    public UILabel          _messageTxt;

    // キャラテクスチャ名リスト
    private List<string>    _listTexName;
    // クエストデジタル
    private QuestDigest     _digest;

    //タッチ時間
    private float       _touchTime = 0.0f;
    //タッチアイコン表示するか
    private bool        _showTouchIcon = false;
    
    /// <summary>
    /// 開始
    /// </summary>
    private void Awake()
    {
        // All slots start hidden; SetCharaTexture activates only as many as the group has members.
        foreach(GameObject objChar in _objCharas)
        {
            objChar.SetActive(false);
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(QuestDigest digest)
    {
        _digest = digest;
        _listTexName = new List<string>();

        _messageTxt.text = string.Empty;

        _objBG.SetActive(false);

        // Without chain flags or a group with members, the message stays empty and the coroutine
        // never starts, so no characters are shown.
        if(_digest.flag == null || _digest.flag.chain_group == null)
            return;

        ChainGroup group = DataManager.chainData.GetChainGroupByID(_digest.flag.chain_group[0].id);
        if(group == null || group.cid_ary == null)
            return;

        // 参加キャラを取得
        int len = group.cid_ary.Length;
        for(int i = 0; i < len; ++i)
        {
            int cid = group.cid_ary[i];
            string texName = TextureManager.GetPartyCharaStandFileName(cid);

            _listTexName.Add(texName);

            if(!TextureManager.Exists(texName))
            {
                TextureManager.LoadPartyCharaStand(texName);
            }
            liveCharaParameter chara = DataManager.live.get(cid);

            // Names are joined with an ideographic comma, so three members read A、B、C.
            if(i != 0) _messageTxt.text += "、";
            _messageTxt.text += chara.name.Replace("※※※※※※※", DataManager.user.player.name);//プレイヤー名変換
        }

        _messageTxt.text += "\nの親密度が高まったため\nチェインストーリーが解放されました!";

        // Started by name so that StopCoroutine with the same string in OnDisable can stop it.
        StartCoroutine("LoadCharaTex");
    }

    /// <summary>
    /// テクスチャの読み込み完了待ち
    /// </summary>
    /// <returns>The character tex.</returns>
    private IEnumerator LoadCharaTex()
    {
        bool loading = true;
        while(loading)
        {
            // IsLoadFinish takes no texture names, so the wait is not limited to this panel's
            // textures.
            loading = !TextureManager.IsLoadFinish();

            yield return null;
        }

        SetCharaTexture();

        yield return null;
    }

    private void StopCoroutines()
    {
        StopCoroutine("LoadCharaTex");
    }

    /// <summary>
    /// キャラテクスチャを設定
    /// </summary>
    private void SetCharaTexture()
    {
        // The three arrays are indexed by member position, so each needs at least as many entries
        // as the group has members.
        for(int i = 0; i < _listTexName.Count; ++i)
        {
            TextureManager.ApplyTo(_charaTex[i], _listTexName[i]);

            _charaShadowTex[i].mainTexture = TextureManager.GetTexture(_listTexName[i]);

            _objCharas[i].SetActive(true);
        }

        _objChara.SetActive(true);

        _objWindow.SetActive(true);
    }

    /// <summary>
    /// 無効化時
    /// </summary>
    private void OnDisable()
    {
        StopCoroutines();

        if(_listTexName != null)
        {
            _listTexName.Clear();
            _listTexName = null;
        }
    }

    /// <summary>
    /// 開始
    /// </summary>
    private void Start()
    {
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
    }
}
