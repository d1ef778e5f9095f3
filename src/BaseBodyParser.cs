/*
 * Declares the four update operations (Replace, Override, Append, Remove) that each parser
 * subclass implements for one block of server data. It also supplies generic helpers that apply
 * that data to an in-memory list. Data arrives as parsed JSON: a List<object> of
 * Dictionary<string, object> entries, which the helpers either convert in one step with
 * Json.ToObjectArray or walk entry by entry. Items are matched either by the single _uniqueKey of
 * IBodyTargetData, or by several keys through GetUniqueKey(i) of IBodyTragetDataMulti, whose
 * values are read from the entry under the caller's key names in the same order. Lists are changed
 * in place, so any other holder of the same list sees the result.
 */
using System.Collections.Generic;
using MiniJSON;

public abstract class BaseBodyParser
{
	public abstract void Replace( object data );
	public abstract void Override( object data );
	public abstract void Append( object data );
	public abstract void Remove( object data );


	/// <summary>
	/// リストを置き換える.
	/// </summary>
	/// <param name="list">送りだしたリストIDのリスト</param>
	/// <param name="data">受け取ったデータ</param>
	protected T[] ReplaceImpl<T>( List<T> list, object data )
	{
		// Clearing and refilling the caller's list, instead of assigning a new one, keeps every
		// existing reference to that list valid. The parsed array is also returned so callers can
		// post-process the new items.
		T[] arr = Json.ToObjectArray<T[]>( data );
		list.Clear();
		list.AddRange( arr );
		return arr;
	}

	/// <summary>
	/// list項目を取得しるだけ。何もリストに入れない
	/// </summary>
	protected T[] ReplaceImpl<T>( object data )
	{
		// Only converts; callers that keep arrays rather than lists assign the result themselves.
		T[] arr = Json.ToObjectArray<T[]>( data );
		return arr;
	}

	/// <summary>
	/// リストを上書きする.
	/// </summary>
	/// <param name="list">送りだしたリストIDのリスト</param>
	/// <param name="data">受け取ったデータ</param>
	/// <param name="idKey">データからIDを取り出すときのキー</param>
	protected void OverrideImpl<T>( List<T> list, object data, string idKey, System.Action<T> overrideCallback = null ) where T : IBodyTargetData, new()
	{
		// Anything other than a JSON array is ignored and nothing changes.
		List<object> datas = data as List<object>;
		if( datas == null ) {
			return;
		}
		foreach( object it in datas ) {
			Dictionary<string, object> json = it as Dictionary<string, object>;
			//idを取り出す
			object idObj = null;
			// Entries lacking idKey are skipped. The id goes through ToString and long.Parse, so
			// numeric and string ids are both accepted; text that is not a whole number throws
			// FormatException.
			if( json.TryGetValue( idKey, out idObj ) ) {
				long id = long.Parse( idObj.ToString() );
				T result = list.Find( ( p ) => { return p._uniqueKey == id; } );
				if( result == null ) {
					// When no item has that key yet, a new default item is added first and then
					// filled from the entry, so override also creates items.
					list.Add( result = new T() );
				}
				Json.ToObject( result, json );
				// The callback sees each item that was updated or created, after it has been
				// filled.
				if( overrideCallback != null ) {
					overrideCallback( result );
				}
			}
		}
	}

	protected void OverrideImpl<T>( List<T> list, object data, string[] szIDKeyArr ) where T : IBodyTragetDataMulti, new()
	{
		List<object> datas = data as List<object>;
		if( datas == null ) {
			return;
		}

		// One buffer is reused for every entry. DoContainAllKey writes the entry's key values into
		// it and the Find predicate below reads them, so the lookup must come after that call.
		long[] idKeyArr = new long[szIDKeyArr.Length] as long[];

		foreach( object it in datas ) {
			Dictionary<string, object> json = it as Dictionary<string, object>;

			if( DoContainAllKey( json, szIDKeyArr, idKeyArr ) ) {
				T result = list.Find( ( p ) => {
					for( int i = 0; i < idKeyArr.Length; i++ ) {
						// An item matches only if every key position agrees. For example, keys
						// (gacha_id, type, kind) = (7, 1, 2) match an item whose GetUniqueKey(0),
						// (1) and (2) return 7, 1 and 2.
						if( p.GetUniqueKey( i ) != idKeyArr[i] ) {
							return false;
						}
					}
					return true;
				} );
				if( result == null ) {
					list.Add( result = new T() );
				}
				Json.ToObject( result, json );
			}
		}
	}

	/// <summary>
	/// Returns true only when the entry holds every key name. On the first missing one it stops and
	/// returns false, leaving idKeyArr partly overwritten; callers then do not use it.
	/// </summary>
	private bool DoContainAllKey( Dictionary<string, object> it, string[] szIdKeyArr, long[] idKeyArr )
	{
		//idを取り出す
		object idObj = null;
		for( int i = 0; i < idKeyArr.Length; i++ ) {
			string szKey = szIdKeyArr[i];
			if( it.TryGetValue( szKey, out idObj ) ) {
				idKeyArr[i] = long.Parse( idObj.ToString() );
			}
			else {
				return false; // １つでも足ないKeyがあったらダメ
			}
		}
		return true;
	}

	/// <summary>
	/// リストに結果を追加する.
	/// すでに該当のリストが存在する場合、無視(スルー)される。
	/// </summary>
	/// <param name="list">Ownリスト</param>
	/// <param name="data">受け取ったappendデータ</param>	
	protected T[] AppendImpl<T>( List<T> list, object data ) where T : IBodyTargetData
	{
		// Duplicates are checked against the growing list, so entries sharing a key in one batch
		// add only the first. Example: list keys {5} plus data keys [5, 6, 6] gives list {5, 6}.
		T[] arr = Json.ToObjectArray<T[]>( data );
		foreach( var it in arr ) {
			long uniqueId = it._uniqueKey;
			bool bAlreadyExist = list.Exists( ( q ) => { return q._uniqueKey == uniqueId; } );
			if( !bAlreadyExist ) {
				list.Add( it );
			}

		}
		// The returned array holds every parsed item, including those skipped as already present.
		return arr;
	}

	protected void AppendImpl<T>( List<T> list, object data, string[] szIDKeyArr ) where T : IBodyTragetDataMulti, new()
	{
		List<object> datas = data as List<object>;
		if( datas == null ) {
			return;
		}

		long[] idKeyArr = new long[szIDKeyArr.Length] as long[];

		foreach( object it in datas ) {
			Dictionary<string, object> json = it as Dictionary<string, object>;
			if( DoContainAllKey( json, szIDKeyArr, idKeyArr ) ) {

				T result = list.Find( ( p ) => {
					for( int i = 0; i < idKeyArr.Length; i++ ) {
						if( p.GetUniqueKey( i ) != idKeyArr[i] ) {
							return false;
						}
					}
					return true;
				} );
				// Unlike the multi-key OverrideImpl, an existing match is left untouched; only
				// unmatched entries are created and filled.
				if( result == null ) {
					list.Add( result = new T() );
					Json.ToObject( result, json );
				}
			}
		}
	}


	/// <summary>
	/// リストから項目を抜く.
	/// </summary>
	/// <param name="list">Ownリスト</param>
	/// <param name="data">受け取ったremoveデータ</param>
	/// <param name="idKey">データからIDを取り出すときのキー</param>
	protected void RemoveImpl<T>( List<T> list, object data, string idKey, System.Action<long> removeCallback = null ) where T : IBodyTargetData
	{
		List<object> datas = data as List<object>;
		if( datas == null ) {
			return;
		}
		foreach( object it in datas ) {
			Dictionary<string, object> json = it as Dictionary<string, object>;
			//idを取り出す
			object idObj = null;
			if( json.TryGetValue( idKey, out idObj ) ) {
				long id = long.Parse( idObj.ToString() );
				// Every item with the id is removed, and the callback still runs when none
				// matched.
				list.RemoveAll( ( p ) => { return p._uniqueKey == id; } );
				if( removeCallback != null ) {
					removeCallback( id );
				}
			}
		}
	}

	protected T[] RemoveImpl<T>( T[] arr, object data, string idKey ) where T : IBodyTargetData, new()
	{
		T[] owned = arr;

		T[] removed = Json.ToObjectArray<T[]>( data );

		// Works on a copy, so arr itself is not changed. The result is that copy minus each owned
		// item whose key appears in data.
		List<T> temp = new List<T>( owned );

		foreach( var it in removed ) {
			long removeId = it._uniqueKey;

			foreach( var it2 in owned ) {
				if( it2._uniqueKey == removeId ) {
					temp.Remove( it2 );
				}
			}
		}
		return temp.ToArray();
	}


}
