/*
 * Shows owned counts and small icons for the cores listed in DataManager.core, one per serialized
 * slot. Refresh fills the labels in list order and requests textures. A named coroutine then polls
 * each frame and applies each slot's texture once PartyTextureUtil accepts it. Refresh stops the
 * previous coroutine first, so only one poll loop runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleOwnedCoreList : BaseObject
{
    private const int DISP_CORE_NUM_MAX = 999;
    private const string kResPath = "2D_WC/Prefab/Common/SimpleOwnedCoreList";

    [System.Serializable]
    public class _CoreInfo
    {
        [HideInInspector]public string texName;		// テクスチャ名.
        [HideInInspector]public bool bLoadFinished;	// 読み込み済みフラグ.
        public UITexture tex;               // テクスチャ.
        public UILabel   num;               // コア所持数.
    }

    public _CoreInfo[] _cores;

    public static SimpleOwnedCoreList Create( GameObject objParent )
    {
        // Instantiates the prefab at kResPath as a child of objParent and returns its
        // SimpleOwnedCoreList.
        GameObject obj = NGUITools.AddChild( objParent, LoadUtil.ResourcesLoad( kResPath ) as GameObject  );
        return obj.GetComponent<SimpleOwnedCoreList>();
    }

    private void Awake()
    {
        foreach( _CoreInfo core in _cores )
        {
            // Starts every slot unloaded with no texture name, so the first Refresh has no earlier
            // name to match.
            core.bLoadFinished = false;
            core.texName = string.Empty;
        }
    }

    public void Refresh()
    {
        // The coroutine is started by name below so that this string form of StopCoroutine can
        // stop it.
        StopCoroutines();

        CoreParam[] coreInfos = DataManager.core.potentialiteminfo;

        int coreIdx = 0;
        if( coreInfos == null )
        {
            // With no core list, the whole object is hidden instead of keeping old slot contents.
            gameObject.SetActive( false );
        }
        else
        {
            gameObject.SetActive( true );

            foreach( CoreParam one in coreInfos )
            {
                // Each matching entry takes the next slot; if more entries match than there are
                // _cores slots, the extra entries are not shown.
                if( one.cid <= 0 && coreIdx < _cores.Length )
                {
                    CoreData data = DataManager.user.player.GetOwnedCoreData( one.id );

                    int core_num = 0;
                    if( data != null )
                    {
                        // Counts are capped for display, e.g. 1500 owned shows "×999"; a core with
                        // no owned data shows "×0".
                        core_num = ( data.Cnt > DISP_CORE_NUM_MAX ? DISP_CORE_NUM_MAX : data.Cnt );
                    }

                    _cores[ coreIdx ].num.text = "×" + core_num.ToString();

                    // テクスチャの表示.
                    string file_name = TextureManager.GetCoreSmallFileName( one.id );
                    // A load is requested only when the slot's texture name changed or its earlier
                    // load has not yet been applied.
                    if( _cores[ coreIdx ].texName.Equals( file_name ) == false )
                    {
                        // 更新された.
                        _cores[ coreIdx ].texName = file_name;
                        _cores[ coreIdx ].bLoadFinished = false;

                        TextureManager.LoadCoreTexture( _cores[ coreIdx ].texName );
                    }
                    else if( _cores[ coreIdx ].bLoadFinished == false )
                    {
                        TextureManager.LoadCoreTexture( _cores[ coreIdx ].texName );
                    }
                    coreIdx++;
                }
            }

            // コルーチンを開始.
            StartCoroutine( "LoadCoreTexture" );
        }
    }

    private void StopCoroutines()
    {
        StopCoroutine( "LoadCoreTexture" );
    }

    private IEnumerator LoadCoreTexture()
    {
        bool exists = false;
        while( exists == false )
        {
            // コアのテクスチャ管理部への読み込みを実行.
            foreach( _CoreInfo core in _cores )
            {
                // ApplyTo is retried every frame for each unloaded slot until it returns true.
                if( !core.bLoadFinished && PartyTextureUtil.ApplyTo( core.tex, core.texName ) )
                {
                    //テクスチャの読み込みが終わったら、フラグをたてる.
                    core.bLoadFinished = true;
                }
            }

            // すべてのテクスチャが読み込み終わったかの確認.
            exists = true;
            foreach( _CoreInfo core in _cores )
            {
                if( core.bLoadFinished == false )
                {
                    exists = false;
                }
            }
            // Yields one frame per pass; the loop ends only after a pass in which every slot is
            // marked loaded.
            yield return null;
        }
        // 終了ループが念のため欲しい.
        yield return null;
    }

}
