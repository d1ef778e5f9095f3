/*
 * Picks a target for an AI-controlled character using a strategy chosen by AITargetType. Get
 * dispatches to one selector and, when that yields null because nothing matched or the type is
 * unhandled, falls back to a random pick from CharacterManager's targetable opposing characters.
 * The distance and HP selectors scan the opposing list, skip characters that fail IsTargetable and
 * keep the best value. The support, job, summon and guard selectors return the first match in list
 * order. GetSupport alone searches the caller's own side to find the first target one of its
 * allies is attacking.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class SearchTargetAI
{
    public static CharaBehavior Get(AITargetType type,CharaBehavior chara)
    {
        // A null character returns null without reaching the random fallback.
        if(chara == null)return null;

        CharaBehavior target = null;
        switch(type)
        {
            case AITargetType.Near:target = GetNear(chara);break;
            case AITargetType.Far:target = GetFar(chara);break;
            case AITargetType.LowHp:target = GetLowHp(chara);break;
            case AITargetType.HighHp:target = GetHighHp(chara);break;
            case AITargetType.Support:target = GetSupport(chara);break;
            case AITargetType.Job:target = GetJob(chara);break;
            case AITargetType.Revenant:target = GetRevenant(chara);break;
            case AITargetType.GuardKnockOut:target = GetGuardKnockOut(chara);break;
        }

        // The fallback can still return null when no opposing character is targetable.
        if (target == null)
            target = GetRandom(chara);
        return target;
    }

    //!< ランダム対象
    public static CharaBehavior GetRandom(CharaBehavior chara)
    {
        CharaBehavior target = null;
        List<CharaBehavior> list = CharacterManager.Instance.GetTargetableCharas(chara, chara._type.GetOpposition());
        if (list.Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so every index is valid.
            int index = UnityEngine.Random.Range(0,list.Count);
            target = list[index];
        }
        return target;
    }

    //!< 一番近い対象
    public static CharaBehavior GetNear(CharaBehavior chara)
    {
        CharaBehavior target = null;
        List<CharaBehavior> list = CharacterManager.Instance.GetCharas(chara._type.GetOpposition());
        if (list.Count > 0)
        {
            // If no listed opponent is targetable, index stays -1 and null is returned so that
            // Get can fall back to a random targetable opponent.
            int index = -1;
            Vector3 charaPos = chara._transform.position;
            float length = float.MaxValue;
            for (int i = 0; i < list.Count; ++i)
            {
                if (!list[i].IsTargetable())continue;
                Vector3 vec = charaPos - list[i]._transform.position;
                // Height is ignored; squared distance keeps the same order without a square root:
                // offset (3, 0, 4) gives 25.
                vec.y = 0;
                float len = vec.sqrMagnitude;
                // Strict comparison keeps the earliest character on a tie.
                if (len < length)
                {
                    length = len;
                    index = i;
                }
            }
            if (index >= 0) target = list[index];
        }

        return target;
    }

    //!< 一番遠い対象
    public static CharaBehavior GetFar(CharaBehavior chara)
    {
        CharaBehavior target = null;
        List<CharaBehavior> list = CharacterManager.Instance.GetCharas(chara._type.GetOpposition());
        if (list.Count > 0)
        {
            int index = -1;
            Vector3 charaPos = chara._transform.position;
            // Starting from zero means an opponent at exactly the same horizontal spot is never
            // chosen.
            float length = 0f;
            for (int i = 0; i < list.Count; ++i)
            {
                if (!list[i].IsTargetable())continue;
                Vector3 vec = charaPos - list[i]._transform.position;
                vec.y = 0;
                float len = vec.sqrMagnitude;
                if (len > length)
                {
                    length = len;
                    index = i;
                }
            }
            if (index >= 0) target = list[index];
        }

        return target;
    }

    //!< 一番HPの少ない対象
    public static CharaBehavior GetLowHp(CharaBehavior chara)
    {
        CharaBehavior target = null;
        List<CharaBehavior> list = CharacterManager.Instance.GetCharas(chara._type.GetOpposition());
        if (list.Count > 0)
        {
            int index = -1;
            int hp = int.MaxValue;
            for (int i = 0; i < list.Count; ++i)
            {
                if (!list[i].IsTargetable())continue;
                // Ties keep the earliest character in list order.
                if (list[i]._param.hp < hp)
                {
                    hp = list[i]._param.hp;
                    index = i;
                }
            }
            if (index >= 0) target = list[index];
        }

        return target;
    }

    //!< 一番HPの多い対象
    public static CharaBehavior GetHighHp(CharaBehavior chara)
    {
        CharaBehavior target = null;
        List<CharaBehavior> list = CharacterManager.Instance.GetCharas(chara._type.GetOpposition());
        if (list.Count > 0)
        {
            int index = -1;
            // Starting from zero means an opponent with 0 HP is never picked.
            int hp = 0;
            for (int i = 0; i < list.Count; ++i)
            {
                if (!list[i].IsTargetable())continue;
                if (list[i]._param.hp > hp)
                {
                    hp = list[i]._param.hp;
                    index = i;
                }
            }
            if (index >= 0) target = list[index];
        }

        return target;
    }

    //!< サポートモンスター対象
    public static CharaBehavior GetSupport(CharaBehavior chara)
    {
        CharaBehavior target = null;
        // Searches the caller's own side and returns the first attack target of the first ally
        // that has one and whose first target is targetable; only each ally's first target is
        // checked.
        List<CharaBehavior> list = CharacterManager.Instance.GetCharas(chara._type);
        foreach(CharaBehavior idx in list) {
            if (idx._attackTargets.Count>0) {
                CharaBehavior enemy = idx._attackTargets[ 0 ];
                if (!enemy.IsTargetable())continue;
                return enemy;
            }
        }
        return target;
    }

    //!< ジョブ優先対象
    public static CharaBehavior GetJob(CharaBehavior chara)
    {
        CharaBehavior target = null;
        // Counter cycle: Attacker hunts Shooter, Rider hunts Attacker, Shooter hunts Rider; any
        // other job returns null so Get picks randomly.
        JobType priority = JobType.Attacker;
        switch (chara._param.jobType) {
            case JobType.Attacker: priority = JobType.Shooter; break;
            case JobType.Rider: priority = JobType.Attacker; break;
            case JobType.Shooter: priority = JobType.Rider; break;
            default: 
                return null;
        }
        CharaType otherType = chara._type.GetOpposition();
        List<CharaBehavior> list = CharacterManager.Instance.GetCharas(otherType);
        foreach(CharaBehavior idx in list) {
            if (idx.IsTargetable() && idx._param.jobType==priority) {
                target = idx;
                break;
            }
        }
        return target;
    }

    //!< 召喚モンスター対象
    public static CharaBehavior GetRevenant(CharaBehavior chara)
    {
        List<CharaBehavior> list = CharacterManager.Instance.GetCharas(chara._type.GetOpposition());

        if (0 < list.Count)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                // Returns the first targetable summon in list order.
                if (list[i].IsTargetable() && list[i].IsSummon())
                {
                    return list[i];
                }
            }
        }

        return null;
    }

    //!< ガードノックアウト対象
    public static CharaBehavior GetGuardKnockOut(CharaBehavior chara)
    {
        List<CharaBehavior> list = CharacterManager.Instance.GetCharas(chara._type.GetOpposition());
        if(0 < list.Count)
        {
            for(int i = 0; i < list.Count; ++i)
            {
                // Returns the first targetable opponent whose guard flags pass
                // Constants.GetGuardFlag for GuardKnockOut.
                if(list[i].IsTargetable() && Constants.GetGuardFlag(list[i].GetGuardFlag(), GuardFlag.GuardKnockOut))
                {
                    return list[i];
                }
            }
        }

        return null;
    }
}
