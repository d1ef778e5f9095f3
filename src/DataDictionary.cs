/*
 * Holds core parameter records and builds them from parsed data. CoreParam keeps each value inside
 * a MemShuffle wrapper and exposes it through a property. CoreParam_ is the same record as plain
 * fields, and its ToObject copies each field into a CoreParam. daCore_.ToObject builds a daCore
 * array with one new CoreParam per source entry. daCore then finds entries by id or by type code
 * 3, and it can sort them by id using itself as the comparer.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class CoreParam
{

	private MemShuffle.ParamS_int _id = new MemShuffle.ParamS_int();
	private MemShuffle.ParamS_int _type = new MemShuffle.ParamS_int();
	private MemShuffle.ParamS_int _cid = new MemShuffle.ParamS_int();
	private MemShuffle.ParamS_int _rarity = new MemShuffle.ParamS_int();
	private MemShuffle.ParamS_int _kind = new MemShuffle.ParamS_int();
	private MemShuffle.ParamS_int _count_rate = new MemShuffle.ParamS_int();
	private MemShuffle.ParamS_string _name = new MemShuffle.ParamS_string();
	private MemShuffle.ParamS_string _comment = new MemShuffle.ParamS_string();

	public int id {
		set {
			_id.Value = value;
		}
		get {
			return _id.Value;
		}
	}

	public int type {
		set {
			_type.Value = value;
		}
		get {
			return _type.Value;
		}
	}

	public int cid {
		set {
			_cid.Value = value;
		}
		get {
			return _cid.Value;
		}
	}

	public int rarity {
		set {
			_rarity.Value = value;
		}
		get {
			return _rarity.Value;
		}
	}

	public int kind {
		set {
			_kind.Value = value;
		}
		get {
			return _kind.Value;
		}
	}

	public int count_rate {
		set {
			_count_rate.Value = value;
		}
		get {
			return _count_rate.Value;
		}
	}

	public string name {
		set {
			_name.Value = value;
		}
		get {
			return _name.Value;
		}
	}

	public string comment {
		set {
			_comment.Value = value;
		}
		get {
			return _comment.Value;
		}
	}

	/// <summary>
	/// Type codes 1, 2 and 3 map to colored, unique and almighty. Any other value answers false to
	/// all three checks.
	/// </summary>
	public bool IsTypeColored() {
		return type == 1;
	}

	public bool IsTypeUnique() {
		return type == 2;
	}

	public bool IsTypeAlmighty() {
		return type == 3;
	}
}
public class CoreParam_ {
	public int id;
	public int type;
	public int cid;
	public int rarity;
	public int kind;
	public int count_rate;
	public string name;
	public string comment;

	public void ToObject( CoreParam obj )
	{

		obj.id = id;
		obj.type = type;
		obj.cid = cid;
		obj.rarity = rarity;
		obj.kind = kind;
		obj.count_rate = count_rate;
		obj.name = name;
		obj.comment = comment;
		return;
	}
}
public class daCore:IComparer<CoreParam> {
	public CoreParam[] potentialiteminfo;
	
	/// <summary>
	/// Explicit interface implementation, so this comparison is only reached through IComparer, as
	/// in SortList. Entries are ordered by id in ascending order.
	/// </summary>
	int IComparer<CoreParam>.Compare(CoreParam x, CoreParam y) {
		return x.id.CompareTo( y.id );
	}
	public void Clear()
	{
		potentialiteminfo = null;
	}
	public CoreParam GetCoreParam( int id )
	{
		CoreParam coreParam = null;
		if ( potentialiteminfo != null )
		{
			// Linear search, so it works whether or not SortList has run. It returns the first
			// entry with this id, or null.
			coreParam = Array.Find( potentialiteminfo , p=>p.id == id );
		}
		return coreParam;
	}

	public CoreParam GetAlmightyCoreParam() {
		CoreParam coreParam = null;
		if ( potentialiteminfo != null )
		{
			// Matches the same type code 3 that IsTypeAlmighty checks, and returns only the first
			// such entry.
			coreParam = Array.Find( potentialiteminfo , p=>p.type == 3 );
		}
		return coreParam;
	}

	public void SortList()
	{
		if ( potentialiteminfo != null )
		{
			Array.Sort( potentialiteminfo , this );
		}
		return;
	}
}
public class daCore_ {
	public CoreParam_[] potentialiteminfo;

	public void ToObject( daCore obj )
	{

		// A null or empty source leaves obj.potentialiteminfo as it was, rather than clearing it.
		if( potentialiteminfo != null && potentialiteminfo.Length > 0 )
		{

			obj.potentialiteminfo = new CoreParam[ potentialiteminfo.Length ];
			for( int i = 0 ; i < potentialiteminfo.Length ; i++ )
			{
				// Each slot gets a fresh CoreParam before the copy, so the source and target
				// records never share an object.
				obj.potentialiteminfo[ i ] = new CoreParam();
				potentialiteminfo[ i ].ToObject( obj.potentialiteminfo[ i ] );
			}
		}
		return;
	}
}
