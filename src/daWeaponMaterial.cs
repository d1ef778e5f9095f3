//--------------------------------------------------
// 武器強化素材.
//--------------------------------------------------
public class weaponMaterial
{
	public int id;
	public string name;
	public string name_kana;
	public string profile;
	public int rarity;
}

/// <summary>
/// 武器強化素材マスター。Filled by field name from the "weaponlist" master response, where the
/// materials come as "materiallist".
/// </summary>
public class daWeaponMaterial
{
	public weaponMaterial[] materiallist;

	public weaponMaterial get(int id)
	{
		return (materiallist == null) ? null : System.Array.Find(materiallist, p => p != null && p.id == id);
	}
}
