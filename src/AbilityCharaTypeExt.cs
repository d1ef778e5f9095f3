static class AbilityCharaTypeExt
{
	/// <summary>
	/// タイプで有効かどうかを取得.
	/// </summary>
	/// <param name="type">自分のタイプ</param>
	/// <param name="target">相手のタイプ</param>
	public static bool IsValid(this AbilityCharaType type, AbilityCharaType target)
	{
		//どちらかが空ならtrue
		if(type == 0 || target == 0)
		{
			// A zero type on either side matches anything, so untyped abilities apply to every
			// type.
			return true;
		}
		return type == target;
	}
}
