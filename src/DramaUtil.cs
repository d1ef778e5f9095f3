/*
 * Holds the single drama window and its event player, plus helpers for text pacing, texture
 * assignment, eyecatch loading and parsing colon-separated script options. DramaWindow keeps both
 * in static fields. A Create overload instantiates the window prefab, loads drama data into its
 * EventPlayer and initializes it; StartEvent then starts playback and sets button visibility, and
 * the other members forward to that player or report on it. DramaUtil's GetTextureResource fetches
 * a Drama.TextureResource, and ApplyToTextureResource assigns it to a UITexture.
 */
#region namespace

using UnityEngine;
using System;

#endregion

public static class DramaWindow
{
    #region variable

    /// <summary>
    /// Only one window exists at a time; CreateWindow destroys any previous one before
    /// instantiating a new one.
    /// </summary>
    private static GameObject _window = null;

    private static EventPlayer _eventPlayer = null;

    #endregion

    #region public method

    /// <param name="eventIdx"></param>
    /// <param name="isShowSkip"></param>
    /// <param name="isShowLog"></param>
    public static void Show( int eventIdx = 0 , bool isShowSkip = false , bool isShowLog = false )
    {
        // Creates with the ending and main-last flags false, then starts playback immediately.
        Create( eventIdx , false, false );
        StartEvent( isShowSkip , isShowLog, true );
    }

    public static void Create( int eventIdx = 0, bool isEnding = false, bool isMainLast = false )
    {
        CreateWindow();
        // Drama data is loaded before Initialize receives the index and flags; every Create
        // variant keeps this order.
        _eventPlayer.LoadDramaData( DataManager.drama );
        _eventPlayer.Initialize( eventIdx, isEnding, isMainLast );
    }

    /// <param name="eventName"></param>
    public static void Create( string eventName )
    {
        CreateWindow();
        _eventPlayer.LoadDramaData( DataManager.drama );
        _eventPlayer.Initialize( eventName ); 
    }

    /// <summary>
    /// チュートリアル用ドラマ再生用
    /// </summary>
    public static void CreateTutorial( string drama, int eventIdx = 0 )
    {
        CreateWindow();
        _eventPlayer.LoadDramaData( drama );
        _eventPlayer.Initialize( eventIdx );
    }

    /// <summary>
    /// ドラマ前演出コマンド
    /// </summary>
    public static bool IsRequiredPreExecutionCommand()
    {
		// Reports false while no event player has been created.
		bool isRequired = false;
        if( _eventPlayer != null )
        {
            isRequired = _eventPlayer.IsRequiredPreExecutionCommand();
        }

		return isRequired;
    }

    /// <summary>
    /// ドラマ前演出コマンド実行
    /// </summary>
    public static void PreExecuteCommand()
    {
        if( _eventPlayer != null )
        {
            _eventPlayer.PreExecuteCommand();
        }
    }

    public static void StartEvent( bool isShowSkip = false , bool isShowLog = false, bool isShowAuto = true )
    {
        // Uses _eventPlayer without a null check, so one of the Create methods must run first. The
        // button flags are inverted because the player's methods take hide flags.
        _eventPlayer.StartEvent();
        _eventPlayer.HideSkipButton( !isShowSkip );
        _eventPlayer.HideLogButton( !isShowLog );
    }

    public static void Hide()
    {
        if ( _window != null )
        {
            GameObject.Destroy( _window.gameObject );
            _window = null;
        }
    }

    /// <returns></returns>
    public static bool IsDone()
    {
        if ( _eventPlayer != null )
        {
            return _eventPlayer.IsDone();
        }

        // With no player ever created, nothing is pending, so this counts as done.
        return true;
    }

    /// <returns></returns>
    public static EventPlayer GetEventPlayer()
    {
        return _eventPlayer;
    }


    public static void SetEnablePlayerDialogCollider( bool flag )
    {
        if ( _eventPlayer != null )
        {
            _eventPlayer.SetEnabledDialogCollider( flag );
        }
    }
    

    #endregion

    #region private method

    private static void CreateWindow()
    {
        if ( _window != null )
        {
            GameObject.Destroy( _window.gameObject );
            _window = null;
        }

        // Loaded through Resources on each call; passing true to GetComponentInChildren also finds
        // an EventPlayer on an inactive child.
        _window = GameObject.Instantiate(Resources.Load("2D_WC/Prefab/Event/DramaWindow")) as GameObject;
        _eventPlayer = _window.GetComponentInChildren<EventPlayer>( true );
    }
    #endregion
}

public static class DramaUtil 
{
    /// <summary>
    /// For DramaTextPrinter.WaitTimeOverwrite.
    /// </summary>
    public const int _msgAddNum = 1;

    #region public method

    /// <summary>
    /// Picks a pause for a chunk of printed text by the punctuation it contains. A 。 is tested
    /// first: it gives 0.3 at a line break and 0.2 otherwise. A 、 gives 0.15. For ？, ！, … or ―, a
    /// line break gives 0.3; otherwise the character after the chunk is checked. That case gives
    /// 0.2 only when such a character exists and is not one of those marks or ）. Every other case
    /// returns defaultWaitTime.
    /// </summary>
    public static float GetWaitTimeImpl( string addStr , string lineStr , bool nextLine , float defaultWaitTime )
    {
        const float normalWaitTime = 0.3f;
        const float fastWaitTime = 0.2f;
        const float slowWaitTime = 0.15f;

        if ( addStr.Contains( "。" ) )
        {
            if ( nextLine )
            {
                return normalWaitTime;
            }
            else
            {
                return fastWaitTime;    // 改行でない場合は短い時間
            }
        }
        else if ( addStr.Contains( "、" ) )
        {
            return slowWaitTime;
        }
        else if ( addStr.Contains( "？" )
            || addStr.Contains("！")
            || addStr.Contains("…")
            || addStr.Contains("―") )
        {
            // 改行の場合は、通常時間
            if ( nextLine )
            {
                return normalWaitTime;
            }

            string add = string.Empty ;

            // セリフが一回で終了しない場合は、セリフの後に、"？"等が入るの対応しない
            // ex) 「大剣、かしら」
            if ( lineStr.Length > addStr.Length )
            {
                // Reads the single character of lineStr at position addStr.Length. For example,
                // with addStr 何？ and lineStr 何？です this gives で, so the result is 0.2. With lineStr
                // 何？！ the character ！ is excluded and defaultWaitTime is returned.
                add = lineStr.Substring( addStr.Length, 1 );
            }

            if ( add.Length > 0
                && !add.Contains( "？" )
                && !add.Contains( "！" )
                && !add.Contains( "…" )
                && !add.Contains( "―" )
                && !add.Contains( "）" ) )
            {
                return fastWaitTime;
            }
        }

        return defaultWaitTime;
    }

    /// <param name="assetName"></param>
    /// <returns></returns>
    public static Drama.TextureResource GetTextureResource( string assetName )
    {
        Drama.TextureResource resource = null;

        Material material = null;
        Texture texture = null;
        // Returns null when the lookup fails; otherwise the record holds whatever material and
        // texture the lookup produced.
        if ( TextureManager.GetMaterialOrTexture( assetName , out material , out texture ) )
        {
            resource = new Drama.TextureResource()
            {
                _assetName = assetName,
                _material = material,
                _texture = texture 
            };
        }

        return resource;
    }

    /// <param name="uiTexture"></param>
    /// <param name="resource"></param>
    public static bool ApplyToTextureResource( UITexture uiTexture , Drama.TextureResource resource , bool forceApplyMaterial = false)
    {
        if ( resource == null )
        {
            return false;
        }

        if ( resource._material != null || resource._texture != null )
        {
            if ( resource._material != null )
            {
                // When the UITexture already has a material and no force is asked, only the
                // resource material's main texture is copied in and the current material is kept.
                // Otherwise the main texture is cleared and the resource's material is assigned.
                if (uiTexture.material != null && forceApplyMaterial == false)
                {
                    uiTexture.mainTexture = resource._material.mainTexture;
                }
                else
                {
                    uiTexture.mainTexture = null;
                    uiTexture.material = resource._material;
                }
            }
            else 
            {
                // A texture-only resource sets mainTexture and leaves any existing material in
                // place.
                uiTexture.mainTexture = resource._texture;
            }

            return true;
        }

        return false;
    }

    /// <param name="assetName"></param>
    public static void LoadEyecatch( string assetName )
    {
        string bundleName = "Bundle/Prefab";
        AssetBundleManager instance = AssetBundleManager.Instance;

        // Only queues a load request from Bundle/Prefab; GetEyecatch returns null until
        // DoesAssetExist finds the asset.
        instance.LoadRequest( typeof( GameObject ) , bundleName , assetName );
    }

    /// <param name="assetName"></param>
    /// <returns></returns>
    public static bool EyecatchExist( string assetName )
    {
        AssetBundleManager instance = AssetBundleManager.Instance;
        return instance.DoesAssetExist<GameObject>( assetName , null );
    }

    /// <param name="assetName"></param>
    /// <returns></returns>
    public static GameObject GetEyecatch( string assetName )
    {
        AssetBundleManager instance = AssetBundleManager.Instance;
        if ( instance.DoesAssetExist<GameObject>( assetName , null ) )
        {
            return instance.GetObject<GameObject>( assetName , null );
        }

        return null;
    }
    #endregion

    public class DramaScriptOption
    {
        private string[] _raws;

        public DramaScriptOption(string rawString)
        {
            // Splits on colons, so 10:1.5:Left gives three entries. A null or empty string still
            // stores one empty entry but reports Length 0, so GetString(0) returns an empty string
            // without logging.
            _raws = rawString.IsNullOrEmpty()
                ? new[] {string.Empty}
                : rawString.Split(':');

            var length = rawString.IsNullOrEmpty()
                ? 0
                : _raws.Length;

            Length = length;
        }

        public int Length { get; private set; }
        public string this[int index]
        {
            // Indexes the array directly, without the range check the typed getters apply.
            get { return _raws[index]; }
        }

        public int GetInteger( int index )
        {
            // An out-of-range index logs an error and returns -1; a non-numeric entry goes to
            // int.Parse, which throws.
            int val = -1;
            if( index >= 0 && index < _raws.Length )
            {
                val = int.Parse( _raws[index] );
            }
            else
            {
                Debug.LogError( "Index OutOfRange." );
            }

            return val;
        }

        public float GetFloat( int index )
        {
            float val = -1.0f;
            if( index >= 0 && index < _raws.Length )
            {
                val = float.Parse(_raws[index]);
            }
            else
            {
                Debug.LogError( "Index OutOfRange." );
            }

            return val;
        }

        public string GetString( int index )
        {
            string val = String.Empty;
            if( index >= 0 && index < _raws.Length )
            {
                val = _raws[index];
            }
            else
            {
                Debug.LogError( "Index OutOfRange." );
            }

            return val;
        }

        public T GetEnum<T>( int index )
        {
            var val = default(T);
            if( index >= 0 && index < _raws.Length )
            {
                // Enum.Parse here is case-sensitive and throws for an unknown name; an
                // out-of-range index yields default(T).
                val = (T)Enum.Parse( typeof(T), _raws[index] );
            }
            else
            {
                Debug.LogError( "Index OutOfRange." );
            }

            return val;
        }
    }
}
