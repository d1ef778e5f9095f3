// 製作できるレシピ
public class WeaponRecipeInfo
{
	/// <summary>
	/// The recipe ids as received. The field is null until it is set.
	/// </summary>
	public int[] recipe_id_ary;
}
