/*
 * Declares boss size flags and a display record for owned weapons.
 */
using UnityEngine;
using Ionic.Zip;

public enum BossFlag
{
    None,
    Small,
    Middle,
    Big,
};

public struct DispOwnedWeapon
{
    public bool _owned;
    public int _wid;
    public weaponParameter param;
};
