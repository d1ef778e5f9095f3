//アプリ側管理のスキル範囲検査用データ
public class skillRange_
{
	public int id = 0;
	public RangeType type = 0;
	public float offset_x = 0.0f;
	public float offset_y = 0.0f;
	public float size_x = 0.0f;
	public float size_y = 0.0f;
	public float radius = 0.0f;

	/// <summary>
	/// Copies every field one-to-one onto obj, overwriting its values; obj must not be null.
	/// </summary>
	public void ToObject(skillRange obj) {

		obj.id = id;
		obj.type = type;
		obj.offset_x = offset_x;
		obj.offset_y = offset_y;
		obj.size_x = size_x;
		obj.size_y = size_y;
		obj.radius = radius;
	}
}
