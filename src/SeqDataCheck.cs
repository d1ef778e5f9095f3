/*
 * Boot-time sequence that runs a reflection-built state machine each frame and finally changes to
 * the TitleTop sequence. From CrashReport it moves to LoadFileList and requests the deliver file
 * list. The reply advances it to LoadAppData, which starts voice loading and waits for the asset
 * bundle manager before NextScene. The atlas states fetch a files.json of bundle names and SHA-1
 * strings into _fileHash, download each bundle whose local copy is missing or differs, verify each
 * download's hash and write it to the save directory.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System.Reflection;
using System;
using System.IO;
using System.IO.Compression;


public class SeqDataCheck : MonoBehaviour
{
    
    //--------------------------------------------------------
    //定数、列挙子宣言
    //--------------------------------------------------------
    private enum State
    {
        CrashReport = 0,
        LoadFileList,
        LoadAppData,
        LoadAtlasBundleList,
        LoadAtlasBundle,
        PreLoadAtlasBundle,
        NextScene,
        Error,
    }
    
    /// <summary>
    /// Path segment under contentRoot used for bundle downloads; enterLoadAtlasBundleList builds
    /// the same segment inline.
    /// </summary>
    const string _atlasDir = "AtlasBundleiOS/";
    
    //--------------------------------------------------------
    //メンバ変数
    //--------------------------------------------------------
    
    //ステートマシン
    private StateMachine<State> _stateMachine;
    
    //ファイル一覧用ハッシュ
    Dictionary<string, object> _fileHash;
    
    //サーバーから取得したクライアントのsha1をWWWで取得してハッシュに格納.
    private WWW _wwwFile;
    
    //AtlasBundleをWWWで取得して格納.
    private WWW[] _www;
    
    //ダウンロードしたアトラスのバンドル名一覧.
    private List<string> _atlasBundleName;
    
    //--------------------------------------------------------
    //メソッド
    //--------------------------------------------------------
    
    private void Awake()
    {
        //ステート初期化
        //Initializeの実行主体はStateMachineではなくSeqXxxにすることによりデバックやUpdateのタイミング制御がやりやすくなる.
        _stateMachine = new StateMachine<State>( State.CrashReport, ToString() ); //第2引数はデバック用状態表示.

        //実行クラスの型タイプ
        Type execType = GetType();
    
        //ステート全走査
        foreach( State state in Enum.GetValues( typeof( State ) ) )
        {
            //ステートに応じて、対応するメソッドを取得し、
            //各ステートのアクションとして登録
            Action actEnter  = GetAction( state, "enter",  execType );

            Action actUpdate = GetAction( state, "update", execType );

            Action actExit   = GetAction( state, "exit",   execType );            
        
            _stateMachine.Add( state, actEnter, actUpdate, actExit );
        }        
    }
    
    /// <summary>
    /// 指定したステートと、メソッドタイプ（enter or update or exit）に対するメソッドを示す Action を生成して返す。
    /// </summary>
    /// <param name="state">処理するステート</param>
    /// <param name="method_type">受け付けるメソッドタイプ</param>
    /// <param name="type">メソッドを持っている型</param>
    /// <returns>コールバック用Actionが入れられたAction</returns>
    Action GetAction( State state, string method_type, Type type )
    {
        // Looks up a non-public instance method named method_type + state name, e.g. "enter" +
        // LoadFileList gives enterLoadFileList, and binds it to this instance. A missing method,
        // such as updateNextScene, yields null, so renaming a state or a method silently drops
        // that action.
        Action action = null;
    
        //Awakeで作っている各ステートのメソッド名
        string method_name = method_type + state.ToString();
    
        //対応するメソッドを取得
        MethodInfo method = type.GetMethod( method_name, BindingFlags.Instance | BindingFlags.NonPublic );
    
        if( method != null )
        {
            //見つかった場合、Action作成
            action = Delegate.CreateDelegate( typeof( Action ), this, method ) as Action;
        }
    
        return action;  
    }
    
    private void Update()
    {
        _stateMachine.Update();
    }
    
        
    // ==================================================
    private void enterCrashReport()
    {
        
    }    
    /// <summary>
    /// CrashReport has no work of its own and hands over to LoadFileList on its first update.
    /// </summary>
    private void updateCrashReport()
    {
        _stateMachine.SetNextState( State.LoadFileList );
    }    

    // ==================================================
    private void enterLoadFileList()
    {
        DataManager.accessor.getDeliverFileList( OnGetFileList, ErrorRetry.Infinite );
    }

    // ファイルリストの受信
    public void OnGetFileList( DP_RESULT result )
    {
        //ステートチェック
        if( _stateMachine.CurrentState == State.LoadFileList )
        {
            _stateMachine.SetNextState( State.LoadAppData );
        }
        else
        {
            //前の通信のコールバックがタイミングとして前ステートで受信して次ステートに進んだ可能性のためなにもしない
        }
    }

    // ==================================================
    private void enterLoadAppData()
    {
        Sound.Voice.LoadVoice(0);        // 起動時ロード.
    }

    private void updateLoadAppData()
    {
        // Polled every frame; NextScene is requested as soon as AssetBundleManager reports its
        // loads finished.
        if( AssetBundleManager.Instance.IsLoadFinish() )
        {
            _stateMachine.SetNextState( State.NextScene );
        }
    }

    // ==================================================
    private void enterLoadAtlasBundleList()
    {
        // The tick count appended as a query string makes each request URL different.
        _wwwFile = new WWW( DataManager.accessor.provider.contentRoot + "AtlasBundleiOS/files.json?" + DateTime.Now.Ticks );
    }

    private void updateLoadAtlasBundleList()
    {
        // nextState starts true, so with no request pending the state moves straight on to
        // LoadAtlasBundle, which then finds no hash list.
        bool nextState = true;
        if( _wwwFile != null )
        {
            if( _wwwFile.isDone )
            {
                //読み込み完了.ファイル一覧解析.
                object obj = Json.Deserialize( _wwwFile.text );
                _wwwFile.Dispose();
                _wwwFile = null;
                Dictionary<string, object> hash = obj as Dictionary<string, object>;
                object fileObj;
                // Without a "files" key the Error state is requested, and the SetNextState below
                // still runs because nextState stays true.
                if ( !hash.TryGetValue( "files", out fileObj ) )
                {
                    _stateMachine.SetNextState( State.Error );
                }
                else
                {
                    //1個しかこないので下記forループは1回しか処理されない
                    foreach( KeyValuePair<string, object> kvp in ( Dictionary<string, object> ) fileObj )
                    {
                        // Each value is read as a dictionary of bundle name to SHA-1 string; with
                        // several entries, the last one assigned would remain.
                        _fileHash = kvp.Value as Dictionary<string, object>;
                    }
                }
            }
            else
            {
                nextState = false;
            }
        }
        
        if( nextState )
        {
            _stateMachine.SetNextState( State.LoadAtlasBundle );
        }
    }
    
    // ==================================================
    private void enterLoadAtlasBundle()
    {        
        // Rebuilt on every entry; index i of this list names the bundle whose request sits in
        // _www[i].
        _atlasBundleName = new List<string>();

        if( _fileHash != null && _fileHash.Count > 0 )
        {
            //ファイル名(パス)とSHA1が入ったハッシュとして情報が格納されたキー&バリューが順送りになる。        
            bool isDownload = false;    //DL要求が必要なファイルがあるかのフラグ

            // ハッシュの数だけコレクション領域を確保
            int i = 0;
            
            // キーは固定のためプールしてGC抑制する.
            string path = string.Empty;
            string serverHash = string.Empty;
            
            // Sized for every listed bundle, but only the first i slots are filled, in the same
            // order as _atlasBundleName; the rest stay null and are skipped by
            // updateLoadAtlasBundle.
            _www = new WWW[ _fileHash.Count ];
            foreach ( KeyValuePair<string, object> kvp in _fileHash )
            {
                //存在しなかったらデフォルトで入っている
                path = FileLoader.GetDocumentsPath() + "/AtlasBundle/" + kvp.Key;
                serverHash = kvp.Value as string;
                
                // A download is needed when the local file is missing or its hash differs;
                // File.Exists is checked first so AtlasHashDiff never reads a missing file.
                isDownload = ( !File.Exists( path ) || AtlasHashDiff( path, serverHash ) );//ローカルにファイルが無ければDL必要
                
                if( isDownload )
                {
                    _www[ i++ ] = new WWW( DataManager.accessor.provider.contentRoot + _atlasDir + kvp.Key + "?" + DateTime.Now.Ticks );
                    _atlasBundleName.Add ( kvp.Key );
                }                
            }
        }

        // Creates the save directory before any write in updateLoadAtlasBundle; CreateDirectory
        // does nothing if it already exists.
        System.IO.Directory.CreateDirectory( AtlasBundleManager.GetSaveDir() );
    }
    
    //ローカルのデータのshaとサーバーのを比較
    bool AtlasHashDiff( string localPath, string serverHash )
    {
        // Reads the whole local file into memory to hash it; the result is compared as a string
        // with the server value, so both must use the same text format.
        string localHash = CalcSHA1.CheckData ( File.ReadAllBytes( localPath ) );    //ローカルハッシュ
        
        return (localHash != serverHash);    //data内と一致しなければtrue
    }

    private byte[] Decompress( byte[] buf)
    {
        // Streams the gzip data into a growing MemoryStream in 1 MB chunks until Read returns 0,
        // then returns the full decompressed bytes.
        using( System.IO.MemoryStream source = new System.IO.MemoryStream( buf ) )
        {
            using( System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream( source, System.IO.Compression.CompressionMode.Decompress ) )
            {
                using(System.IO.MemoryStream feed = new System.IO.MemoryStream())
                {
                    //展開バッファ
                    byte[] work = new byte[1024 * 1024]; //1MB
                    int size;
        
                    while( ( size = gzip.Read( work, 0, work.Length ) ) != 0 )
                    {
                        feed.Write( work, 0, size );
                    }

                    buf = feed.ToArray();
                }
            }
        }
        return buf;
    }

    // ==================================================
    private void updateLoadAtlasBundle()
    {
        // Stays true unless some request is still in progress; finished, null and rejected slots
        // do not hold the state back.
        bool isCompleteAllWWW = true;
        if( _www != null )
        {
            for ( int i = 0; i < _www.Length; i++ )
            {
                WWW www = _www[ i ];
                if( www == null )
                {
                    continue;
                }
                
                if( www.isDone )
                {
                    //読み込み完了.

                    byte[] data = www.bytes;
                    
                    //gzipに圧縮したファイルだった場合解凍
                    string compress;
                    // Only a response whose CONTENT-ENCODING header is gzip is inflated before
                    // hashing.
                    if( www.responseHeaders.TryGetValue( "CONTENT-ENCODING", out compress ) && compress.Equals( "gzip" ) )
                    {
                        data = Decompress( data );
                    }

                    //ファイルの整合性チェック
                    string bundleName = _atlasBundleName[ i ];
                    string serverHash = _fileHash[bundleName] as string;
                    string sha1 = CalcSHA1.CheckData( data );
                    // The hash is checked on the decompressed bytes; a mismatching download is
                    // neither written nor disposed and keeps its slot, so it is examined again
                    // each frame but never counts as pending.
                    if( sha1 != serverHash )
                    {
                        //整合性なしなら次回起動時に再度読み込み(ローカルのbundleが古いので整合性は健在だよ)
                        continue;
                    }

                    // The file is saved under its bundle name at the AtlasBundleManager location,
                    // and the slot is cleared afterwards so it is not processed twice.
                    File.WriteAllBytes( AtlasBundleManager.GetSavedFullPath( bundleName ), data );
                    
                    www.Dispose();

                    _www[ i ] = null;
                }
                else
                {
                    //一つでも完了していないものがあればフラグ落とす
                    isCompleteAllWWW = false;
                }
            }
        }

        //すべて読み込みしていればNEXTへ
        if( isCompleteAllWWW )
        {
            _stateMachine.SetNextState( State.NextScene );
        }
    }

    // ==================================================
    private void enterPreLoadAtlasBundle()
    {
        _stateMachine.SetNextState( State.LoadAtlasBundle );        
    }

    // ==================================================
    private void enterNextScene()
    {
        SequenceManager.ChangeSequence( "TitleTop", TransitionType.Fade );
    }
}
