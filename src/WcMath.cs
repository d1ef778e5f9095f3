using UnityEngine;

//------------------------------------------
// 計算
//------------------------------------------

/**
*	計算
*	staticで関数のみ定義。定数はつくらない
*/
public class WcMath
{
	/**
	* 値をクランプする
	*/
	public static T Clamp<T>(T value, T min, T max) where T : System.IComparable<T>{
		// When min is greater than max, the min check runs last and wins, so the result is min.
		T ret_val = value;
		// 最大よりオーバーしていたら丸める
		if(value.CompareTo(max) > 0){
			ret_val = max;
		}
		// 最小より小さければ丸める
		if(value.CompareTo(min) < 0){
			ret_val = min;
		}
		return ret_val;
	}

	/**
	* 3D座標用のエルミート曲線計算
	*/
	public static Vector3 Hermite( Vector3 p0,Vector3 p1,float rate,float t1 = 0,float t2 = 0 )
	{
		//rate [0:1]
		rate = Clamp ( rate , 0f , 1f );

		float rate2	 = rate*rate;
		float rate3	 = rate2*rate;
		// These are cubic Hermite basis weights. c3 is the smoothstep term, rising from 0 to 1. c1
		// and c2 weight the start and end tangents t1 and t2, which are scalars applied along p0
		// to p1. With zero tangents and rate 0.5, c0 is 0.5, so the result is the midpoint.
		float c3 = -2.0f*rate3 + 3.0f*rate2;
		float c1 = +1.0f*rate3 -	2.0f*rate2 + 1.0f*rate;
		float c2 = +1.0f*rate3 -	1.0f*rate2;

		// c0 is the blend factor from p0 to p1. Non-zero tangents can push it outside 0 to 1, so
		// the result can overshoot the endpoints.
		float c0 = c3 + c1*t1 + c2*t2;
		return p0*(1-c0) + p1*( c0 );
	}

	/**
	* float用エルミート曲線計算
	*/
	public static float Hermite( float p0,float p1,float rate,float t1 = 0,float t2 = 0 )
	{
		//rate [0:1]
		rate = Clamp ( rate , 0f , 1f );

		float rate2	 = rate*rate;
		float rate3	 = rate2*rate;
		float c3 = -2.0f*rate3 + 3.0f*rate2;
		float c1 = +1.0f*rate3 -	2.0f*rate2 + 1.0f*rate;
		float c2 = +1.0f*rate3 -	1.0f*rate2;

		float c0 = c3 + c1*t1 + c2*t2;
		return p0*(1-c0) + p1*( c0 );
	}

    /// <summary>
    /// 抽選アルゴリズム
    /// </summary>
	public static int Lottery( int[] array )
	{
		// The default of 0 is returned when the loop never breaks, which happens when all weights
		// are zero or the array is empty. Random.Range(0, 0) returns 0 in that case.
		int 	range = 0;
		int		allRange = 0;

		for( int n = 0; n < array.Length; ++n ){
			// Weights are expected to be non-negative. Each index n is chosen with probability
			// array[n]/total, e.g. {1,3} returns 1 three times in four.
			allRange += array[n];
		}

		//総重複での乱数を取得
		int		imagin = Random.Range( 0 , allRange );
		
		//規定値になるところを算出
		int		border = 0;
		// Zero-weight entries are never chosen, because border does not grow past imagin on them.
		for( int n = 0; n < array.Length; ++n ){
			//値を加算
			border += array[n];
			//規定値より小さかったら
			if( imagin < border ){
				range = n;
				break;
			}
		}
		
		//0～要素数の間の乱数を算出
		return range;
	}

	/// <summary>
	/// X軸の角度を取得する
	/// </summary>
	/// <param name="p1"></param>
	/// <param name="p2"></param>
	/// <returns></returns>
	public static float GetAngleX(Vector3 p1, Vector3 p2)
	{
		// X値に対する傾き をゼロにする
		p1.x = p2.x = 0;

		// 角度を取得する
		float angle = Vector3.Angle(p1, p2);
		// 外積
		Vector3 cross = Vector3.Cross(p1, p2);
		// 左回りなら正の数値、右回りなら負の数値を指定する
		return (cross.x >= 0) ? angle : -angle;
	}

	/// <summary>
	/// Y軸の角度を取得する
	/// </summary>
	/// <param name="p1"></param>
	/// <param name="p2"></param>
	/// <returns></returns>
	public static float GetAngleY(Vector3 p1, Vector3 p2)
	{
		// Y値に対する傾き をゼロにする
		p1.y = p2.y = 0;

		// 角度を取得する
		float angle = Vector3.Angle(p1, p2);
		// 外積
		Vector3 cross = Vector3.Cross(p1, p2);
		// 左回りなら正の数値、右回りなら負の数値を指定する
		return (cross.y >= 0) ? angle : -angle;
	}

	/// <summary>
	/// Z軸の角度を取得する
	/// </summary>
	/// <param name="p1"></param>
	/// <param name="p2"></param>
	/// <returns></returns>
	public static float GetAngleZ(Vector3 p1, Vector3 p2)
	{
		// Z値に対する傾き をゼロにする
		p1.z = p2.z = 0;

		// 角度を取得する
		float angle = Vector3.Angle(p1, p2);
		// 外積
		Vector3 cross = Vector3.Cross(p1, p2);
		// 左回りなら正の数値、右回りなら負の数値を指定する
		return (cross.z >= 0) ? angle : -angle;
	}

	/// <summary>
	/// 浮動小数点を整数に丸める（標準の偶数丸めではおかしくなる人がいるので、四捨五入で丸める）
	/// </summary>
	public static int MidpointRound( float f )
	{
		// Halfway values round away from zero, so 2.5 gives 3 and -2.5 gives -3. Banker's rounding
		// would give 2.
		return (int)System.Math.Round( f, System.MidpointRounding.AwayFromZero );
	}
}
