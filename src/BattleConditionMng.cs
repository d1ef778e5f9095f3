//アプリ側管理の検査用データ
public class battleCondition_
{
	public int condition_id = 0;
	public AbilityCharaType chara_type = 0;
	public int[] condition_type = null;
	public int[] condition_flag = null;
	public int[] position = null;
	public float[] param_f = null;
	public int[] param_i = null;
	public int and_or = 0;

	public int next_id = 0;

	/// <summary>
	/// Writes every field onto obj. Each array on obj is replaced by a new two-element array and
	/// filled from index 0, so a null source array leaves both slots at zero and a one-element
	/// source fills only slot 0.
	/// </summary>
	public void ToObject(battleCondition obj) {

		obj.condition_id = condition_id;
		obj.chara_type = chara_type;

		obj.condition_type = new AbilityCondition[2];
		if (condition_type != null)
		{
			for (int i = 0; i < condition_type.Length; i++)
			{
				// Each int is cast to AbilityCondition with no range check, so a value outside the
				// enum passes through unchanged.
				obj.condition_type[i] = (AbilityCondition)condition_type[i];
			}
		}

		obj.condition_flag = new int[2];
		if (condition_flag != null)
		{
			for (int i = 0; i < condition_flag.Length; i++)
			{
				obj.condition_flag[i] = condition_flag[i];
			}
		}

		obj.position = new int[2];
		if (position != null)
		{
			for (int i = 0; i < position.Length; i++)
			{
				obj.position[i] = position[i];
			}
		}

		obj.param_f = new float[2];
		if (param_f != null)
		{
			for (int i = 0; i < param_f.Length; i++)
			{
				obj.param_f[i] = param_f[i];
			}
		}

		obj.param_i = new int[2];
		if (param_i != null)
		{
			for (int i = 0; i < param_i.Length; i++)
			{
				obj.param_i[i] = param_i[i];
			}
		}

		// and_or and next_id are copied as plain ints, with no check against other conditions.
		obj.and_or = and_or;

		obj.next_id = next_id;
	}
}

//アプリ側管理の検査用データ
public class battleConditionScope_
{
	public int id = 0;
	public int type = 0;
	public int val = 0;

	/// <summary>
	/// Overwrites id, type and val on obj; obj must not be null.
	/// </summary>
	public void ToObject(battleConditionScope obj)
	{
		obj.id = id;
		obj.type = type;
		obj.val = val;
	}
}
