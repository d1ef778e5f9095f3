/*
 * Keeps the player's weapon material array in step with server payloads. Replace rebuilds the
 * whole array from a JSON list. Override merges fields into materials already held, matched by
 * "id". Append does the same but also grows the array for ids not yet held. Each material that is
 * created or changed has update() called after its fields are filled.
 */
using MiniJSON;
using System;
using System.Collections.Generic;

public class BodyParserMaterialList : BaseBodyParser
{
    public BodyParserMaterialList() { }

    public override void Replace(object objData)
    {
        List<object> list = objData as List<object>;
        // An empty or non-list payload leaves the current array untouched rather than clearing it.
        if (list == null || list.Count == 0)
        {
            return;
        }

        DataManager.user.player.weaponMaterial = Json.ToObjectArray<WeaponMaterialInfo[]>(list);

        foreach (WeaponMaterialInfo param in DataManager.user.player.weaponMaterial)
        {
            param.update();
        }
    }
    public override void Override(object objData)
    {
        List<object> list = objData as List<object>;

        if (list != null)
        {
            object id = null;

            foreach (object obj in list)
            {
                Dictionary<string, object> dicdata = obj as Dictionary<string, object>;

                // Entries without an "id" key are skipped, and the id is parsed from its string
                // form, so 12 and "12" both resolve to 12.
                if (dicdata.TryGetValue("id", out id))
                {
                    WeaponMaterialInfo data = DataManager.user.player.GetWeaponMaterialInfo(int.Parse(id.ToString()));
                    // Unknown ids are ignored here; only Append adds new materials.
                    if (data != null)
                    {
                        Json.ToObject(data, dicdata);
                        data.update();
                    }
                }
            }
        }
    }
    public override void Append(object objData)
    {
        List<object> list = objData as List<object>;

        if (list != null)
        {
            WeaponMaterialInfo[] material = DataManager.user.player.weaponMaterial;
            int totalnum = 0;
            if (material != null)
            {
                totalnum = material.Length;
            }
            else
            {
                // Starting from an empty array keeps totalnum at 0, so the first new material
                // lands at index 0.
                DataManager.user.player.weaponMaterial = new WeaponMaterialInfo[0];
            }

            object id = null;

            foreach (object obj in list)
            {
                Dictionary<string, object> dicdata = obj as Dictionary<string, object>;

                if (dicdata.TryGetValue("id", out id))
                {
                    WeaponMaterialInfo data = DataManager.user.player.GetWeaponMaterialInfo(int.Parse(id.ToString()));

                    if (data == null)
                    {
                        data = new WeaponMaterialInfo();
                        Json.ToObject(data, dicdata);
                        data.update();
                        // totalnum tracks the current length, so each new id grows the array by
                        // one: with 3 materials, a new one goes to index 3 and totalnum becomes 4.
                        Array.Resize(ref DataManager.user.player.weaponMaterial, totalnum + 1);
                        DataManager.user.player.weaponMaterial[totalnum] = data;
                        totalnum++;
                    }
                    else
                    {
                        Json.ToObject(data, dicdata);
                        data.update();
                    }
                }
            }
        }
    }
    public override void Remove(object data) { throw new NotImplementedException(); }
}
