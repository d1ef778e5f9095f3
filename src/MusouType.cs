using UnityEngine;
using System.Security.Cryptography;

/// <summary>
/// None at 0 means no type. The named types follow from 1 to 8.
/// </summary>
public enum MusouType{
    None,
    Meikai,		    //冥界
    Shiden,			//紫電
    Gouran,			//豪嵐
    Engoku,			//炎獄
    Jiai,			//慈愛
    Saiki,			//災禍
    Syukuhuku,		//祝福
    Kourin,			//光輪
}
