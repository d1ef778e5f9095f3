/*
 * Plain-field horse records parsed from data and copied into daOther's wrapped horseParameter
 * objects through ToObject.
 */
using UnityEngine;

using MiniJSON;

/// <summary>
/// キャラクタ馬パラメーター
/// </summary>
public class horseParameter_
{
	public int		id;
	public string	model_name;

	public void ToObject(horseParameter obj)
	{
		obj.id			 = this.id;
		obj.model_name	 = this.model_name;
	}
}

/// <summary>
/// キャラクタ馬パラメーターデータ
/// </summary>
public class daOther_
{
	public horseParameter_[]	horseinfo;

	public void ToObject(daOther obj)
	{
		// A null or empty source leaves obj.horseinfo as it was; otherwise each entry is copied
		// into a new array.
		if ( horseinfo != null && horseinfo.Length > 0 ) {
			obj.horseinfo	= new horseParameter[ horseinfo.Length ];
			for( int i = 0 ; i < horseinfo.Length ; i++ ) {
				obj.horseinfo[ i ] = new horseParameter();
				horseinfo[ i ].ToObject( obj.horseinfo[ i ] );
			}
		}
	}
}
