public class BodyParserCharaSearchData : BaseBodyParser
{
  /// <summary>
  /// Enum order must match s_KeyNameArr so a Key value indexes its name.
  /// </summary>
  public enum Key
  {
    cid,
		pid,
	}
  private static readonly string[] s_KeyNameArr = new string[]
  {
		"cid",
		"pid",
	};
	
		public override void Replace(object data)
		{
		}
		
		public override void Override(object data)
		{
		  string[] keys = s_KeyNameArr;
		}

		// Like Replace, these keep nothing: DataAccessor's parser table has no entry for search data.
		public override void Append(object data)
		{
		}

		public override void Remove(object data)
		{
		}
}
