/*
 * Keeps the player's core list in step with payloads. Replace hands the list to the base helper
 * and then updates every entry. Override and Append both parse the array, call update() on each
 * parsed item, and merge by ID, adding unknown cores and copying only Cnt onto known ones.
 */
using MiniJSON;

public class BodyParserUserCoreData : BaseBodyParser
{
	public BodyParserUserCoreData() { }

	public override void Replace(object data)
	{
		ReplaceImpl<CoreData>( DataManager.user.player.core, data );
		if (DataManager.user.player.core != null)
		{
			foreach (CoreData c in DataManager.user.player.core)
			{
				c.update();
			}
		}
	}

	public override void Override(object data)
	{
		AppendOrOverride(data);
	}

	public override void Append(object data)
	{
		AppendOrOverride(data);
	}

	public override void Remove(object data)
	{

	}

	public void AppendOrOverride(object data)
	{
		var arrays = Json.ToObjectArray<CoreData[]>(data);
		if (arrays != null)
		{
			//append, updateを呼び出す
			foreach (CoreData c in arrays)
			{
				if (c != null)
				{
					c.update();
				}
			}

			//上書き(上記の内容では、プレイヤーから消えた分が反映されない)
			var coreDatas = DataManager.user.player.core;
			for (int i = 0; i < arrays.Length; i++)
			{
				var datum = arrays[i];
				int id = datum.ID;
				CoreData findCore = coreDatas.Find((p) =>
				{
					return p.ID == id;
				});

				if(findCore==null)
				{
					coreDatas.Add(datum);
				}
				else
				{
					// Only the count is copied to an existing core, so its other fields keep their
					// previous values.
					findCore.Cnt = datum.Cnt;
				}
			}
		}
	}
}
