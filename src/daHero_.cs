/*
 * Copies five raw hero table arrays into a daHero, building a new target object for each element
 * and letting that element's own ToObject fill it.
 */
using UnityEngine;

public class daHero_ {
    public heroCharaParameter_[] heroinfo;
	public heroCharaReinParam_[] chararein;
	public heroCharaLBParam_[] charalb;
	public heroCharaLBObtain_[] charaobtaintype;
	public heroCharaLBTarget_[] charalbtarget;


    //  ダミー値渡し発動
    public void ToObject(daHero obj)
    {
        //    heroinfoをパース
        if (heroinfo != null && heroinfo.Length > 0)
        {
            // Only a non-null, non-empty source replaces obj.heroinfo; otherwise the target keeps
            // whatever array it already held, so an empty source never clears it.
            obj.heroinfo = new heroCharaParameter[heroinfo.Length];
            for (int i = 0; i < heroinfo.Length; ++i)
            {
                obj.heroinfo[i] = new heroCharaParameter();
                // A null source element would throw here. The copy keeps source order, so
                // daHero.SortList is needed before its binary-search lookups can work.
                heroinfo[i].ToObject(obj.heroinfo[i]);
            }
        }
        //    chareinをパース
        if (chararein != null && chararein.Length > 0)
        {
            obj.chararein = new heroCharaReinParam[chararein.Length];
            for (int i = 0; i < chararein.Length; ++i)
            {
                obj.chararein[i] = new heroCharaReinParam();
                chararein[i].ToObject(obj.chararein[i]);
            }
        }
        //    charalbをパース
		if (charalb != null && charalb.Length > 0)
		{
			obj.charalb = new heroCharaLBParam[charalb.Length];
            for (int i = 0; i < charalb.Length; ++i)
			{
				obj.charalb[i] = new heroCharaLBParam();
				charalb[i].ToObject(obj.charalb[i]);
			}
		}

        if (charaobtaintype != null && charaobtaintype.Length > 0)
        {
            // charaobtaintype goes through the same copy step, although daHero neither sorts nor
            // searches it.
            obj.charaobtaintype = new heroCharaLBObtain[charaobtaintype.Length];
            for (int i = 0; i < charaobtaintype.Length; ++i)
            {
                obj.charaobtaintype[i] = new heroCharaLBObtain();
                charaobtaintype[i].ToObject(obj.charaobtaintype[i]);
            }
        }
		if (charalbtarget != null && charalbtarget.Length > 0)
		{
			obj.charalbtarget = new heroCharaLBTarget[charalbtarget.Length];
            for (int i = 0; i < charalbtarget.Length; ++i)
			{
				obj.charalbtarget[i] = new heroCharaLBTarget();
				charalbtarget[i].ToObject(obj.charalbtarget[i]);
			}
		}
	}
}
