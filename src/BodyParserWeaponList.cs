/*
 * Keeps the player's weapon array, keyed by the long "idx", in step with server payloads. Replace
 * rebuilds the array, or sets it to null for an empty list. Override refreshes fields of weapons
 * already held. Append takes full weapon records, swapping in those whose idx is already held and
 * adding the rest. Remove gathers idx values and hands them to PlayerInfo.RemoveWeapon.
 */
using MiniJSON;
using System;
using System.Collections.Generic;

public class BodyParserWeaponList : BaseBodyParser
{
    public BodyParserWeaponList() { }

    public override void Replace(object objData)
    {
        List<object> list = objData as List<object>;
        // Unlike the material and owned weapon parsers, an empty list here clears the weapon array
        // to null.
        if ( list == null || list.Count == 0 )
        {
            DataManager.user.player.weapon = null;
            return;
        }

        DataManager.user.player.weapon = Json.ToObjectArray<WeaponInfo[]>( list );

        foreach ( WeaponInfo wep in DataManager.user.player.weapon )
        {
            wep.update();
        }
    }

    public override void Override(object objData)
    {
        List<object> list = objData as List<object>;

        if ( list != null )
        {
            object idx = null;

            foreach ( object obj in list )
            {
                Dictionary<string, object> dicdata = obj as Dictionary<string, object>;

                if ( dicdata.TryGetValue( "idx", out idx ) )
                {
                    // Weapon ids are parsed as long; an idx with no weapon held is ignored, so
                    // Override never adds weapons.
                    WeaponInfo data = DataManager.user.player.GetWeapon( long.Parse( idx.ToString() ) );

                    if ( data != null )
                    {
                        Json.ToObject( data, dicdata );
                        data.update();
                    }
                }
            }
        }
    }

    public override void Append(object data)
    {
        WeaponInfo[] weapons = Json.ToObjectArray<WeaponInfo[]>(data);
        //フルデータがやってくるデータの為、メソッド名としておかしい感じもする
        if (weapons != null)
        {
            // update() runs on every incoming weapon before the merge, so both swapped-in and new
            // entries are already updated.
            foreach (var weapon in weapons)
            {
                weapon.update();
            }
        }

        if (weapons != null)
        {
            if (DataManager.user.player.weapon == null)
            {
                // With no weapons held, the incoming array is used as it is.
                DataManager.user.player.weapon = weapons;
            }
            else
            {
                // totalnum also counts weapons appended earlier in this loop, so an idx repeated
                // within one payload replaces the earlier copy instead of being added twice.
                int totalnum = DataManager.user.player.weapon.Length;
                foreach (var weapon in weapons)
                {
                    bool isUpdate = false;
                    for (int i = 0; i < totalnum; ++i)
                    {
                        //すでに持っている装備の場合はAppendせずに差し替え(追加UI…)
                        if (DataManager.user.player.weapon[i].idx == weapon.idx)
                        {
                            // The held object is swapped for the incoming one rather than filled
                            // in place, so references to the old WeaponInfo no longer match the
                            // array.
                            DataManager.user.player.weapon[i] = weapon;
                            isUpdate = true;
                            break;
                        }
                    }

                    if (isUpdate)
                    {
                        continue;
                    }
                    // With 5 weapons held, a new idx resizes the array to 6 and lands at index 5.
                    Array.Resize(ref DataManager.user.player.weapon, totalnum + 1);
                    DataManager.user.player.weapon[totalnum] = weapon;
                    ++totalnum;
                }
            }
        }
    }

    public override void Remove(object data) 
    {
        List<long> removeArray			= new List<long>();
        List<object> removeWeaponlist	= data as List<object>;

        if ( removeWeaponlist != null )
        {
            object idx = null;
            foreach ( object objdata in removeWeaponlist )
            {
                Dictionary<string, object> dicdata = objdata as Dictionary<string, object>;
                
                if ( dicdata.TryGetValue( "idx", out idx ) )
                {
                    removeArray.Add( long.Parse( idx.ToString() ) );
                }
            }
        }

        // RemoveWeapon is called even when no idx was collected, and then it gets an empty array.
        DataManager.user.player.RemoveWeapon( removeArray.ToArray() );
    }
}
