/// <summary>
/// electric cube session settlement data.
/// </summary>
public class ECubeData
{
	// 直接使うな変数
	[System.Obsolete("直接使っちゃダメです")]
	public int given;
	[System.Obsolete("直接使っちゃダメです")]
	public int pay;
	[System.Obsolete("直接使っちゃダメです")]
	public int total;

	public ECubeData()
	{
	}

	MemShuffle.ParamS_int _Given = new MemShuffle.ParamS_int();
	public int Given
	{
		get { return _Given.Value; }
		set { _Given.Value = value; }
	}

	MemShuffle.ParamS_int _Pay = new MemShuffle.ParamS_int();
	public int Pay
	{
		get { return _Pay.Value; }
		set { _Pay.Value = value; }
	}


	MemShuffle.ParamS_int _Total = new MemShuffle.ParamS_int();
	public int Total
	{
		get { return _Total.Value; }
		set { _Total.Value = value; }
	}

	/// <summary>
	/// Moves the three raw amounts into the properties and zeroes the raw fields. Run it once per
	/// fill; a repeat call without new raw values sets Given, Pay and Total to 0.
	/// </summary>
	public void update()
	{
		int tmp_given = 0;
		tmp_given = given;
		given = 0;
		int tmp_pay = 0;
		tmp_pay = pay;
		pay = 0;
		int tmp_total = 0;
		tmp_total = total;
		total = 0;

		Given = tmp_given;
		Pay = tmp_pay;
		Total = tmp_total;
	}

	/// <summary>
	/// Copies through the properties, so the copy's raw given, pay and total stay 0. Calling
	/// update() on the copy would therefore overwrite its properties with 0.
	/// </summary>
	public ECubeData DeepCopy()
	{
		return new ECubeData { Given = Given, Pay = Pay, Total = Total };
	}
}
