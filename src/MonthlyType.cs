/*
 * Monthly plan kinds: None, then standard and deluxe, each with a continuous variant.
 */
using UnityEngine;

public enum MonthlyType 
{ 
    None, 
    Standard,
    StandardContinuous, 
    Delux, 
    DeluxContinuous, 
}
