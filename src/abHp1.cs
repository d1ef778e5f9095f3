using UnityEngine;

/// <summary>
/// HPが1になるスキル
/// </summary>
public class abHp1 : abBase
{
	private int _hp1Count;

	/// <summary>
	/// Initializes a new instance of the <see cref="abHp1"/> class.
	/// </summary>
	/// <param name="chr"> chara.</param>
    public abHp1(CharaBehavior chr, AbilityEffect ability)
        : base(chr, ability)
    {
		// The count starts at 1 on construction; callers read and change it through Hp1Count.
		_hp1Count = 1;
    }

	public int Hp1Count
	{
		get { return _hp1Count; }
		set { _hp1Count = value; }
	}
}
