using System;

/// <summary>
/// Names the text that stands for an enum value in the master data, e.g. "1" for Category.Story.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumAliasAttribute : Attribute
{
	public string alias { get; private set; }

	public EnumAliasAttribute(string alias)
	{
		this.alias = alias;
	}
}
