/*
 * Maintains the player's owned weapon array, keyed by "wid". Replace rebuilds it from a JSON list.
 * Override and Append share one merge routine that refreshes weapons already held and appends
 * unknown ones. Each created or changed entry has update() called after its fields are filled.
 */
using System;
using System.Collections.Generic;
using MiniJSON;


public class BodyParserOwnedWeaponData : BaseBodyParser
{
	public BodyParserOwnedWeaponData() { }
	
	public override void Replace(object objData)
	{
		List<object> list = objData as List<object>;
		// An empty or non-list payload keeps the current array.
		if (list == null || list.Count == 0)
		{
			return;
		}

		DataManager.user.player.ownedWeapon = Json.ToObjectArray<OwnedWeaponData[]>(list);

		foreach (OwnedWeaponData data in DataManager.user.player.ownedWeapon)
		{
			data.update();
		}
	}
	public override void Override(object objData)
	{
		Parse(objData);
	}
	public override void Append(object objData)
	{
		Parse(objData);
	}

	private void Parse(object objData)
	{
		List<object> list = objData as List<object>;

		if (list != null)
		{
			// total mirrors the array length, so new weapons are written at the end.
			int total = 0;
			if (DataManager.user.player.ownedWeapon != null)
			{
				total = DataManager.user.player.ownedWeapon.Length;
			}

			object id = null;

			foreach (object obj in list)
			{
				Dictionary<string, object> dicdata = obj as Dictionary<string, object>;

				if (dicdata.TryGetValue("wid", out id))
				{
					OwnedWeaponData owp = DataManager.user.player.GetOwnedWeaponData(int.Parse(id.ToString()));

					if (owp != null)
					{
						Json.ToObject(owp, dicdata);
						owp.update();
					}
					else
					{
						owp = new OwnedWeaponData();
						Json.ToObject(owp, dicdata);
						owp.update();


						// With no entries, a one-element array is created; otherwise the array
						// grows by one, for example from 4 to 5, with the new weapon at index 4.
						if(total == 0)
						{
							DataManager.user.player.ownedWeapon = new OwnedWeaponData[1];
						}
						else 
						{
							Array.Resize(ref DataManager.user.player.ownedWeapon, total + 1);
						}
						DataManager.user.player.ownedWeapon[total] = owp;
						total++;
					}
				}
			}
		}
	}
	public override void Remove(object data) { throw new NotImplementedException(); }
}
