/*
 * Data records for player units, characters and enemies, mostly plain serializable rows plus a few
 * derived values. UnitInfo combines master columns with a per-user Variant. Attack power and the
 * current skill entry come from the variant's level and skill level. Skill and leader-skill sets
 * are fetched into properties by explicit Load calls. Names and icon names are looked up in
 * ResourceManager.CharacterDatabase by Id on every access. Several constructors reduce a unit id
 * to a character id by integer division by 10000. Enemy rows build texture and prefab names from
 * their ids and pick a random level within their range.
 */
using System;
using UnityEngine;

public class CharacterId
{
    public const UInt64 CARRY = 10000;
}

[Serializable]
public class UnitBase
{
    public UInt64 UnitId = 0;

    protected UnitBase() { }
    public UnitBase(UInt64 id) { UnitId = id; }

    public UInt64 Id { get { return UnitId; } }
    /// <summary>
    /// Integer division twice: Id 30010000 gives 3001 and then 3.
    /// </summary>
    public Int32 PartNumber { get { return (Int32)(Id / 10000 / 1000); } }
}

public class UnitId
{
    public enum Name : ulong {
        Jonathan        = 10010000,
        Joseph          = 20010000,
        Jotaro3         = 30010000,
        Josuke          = 40010000,
        Giorno          = 50010000,
        SpeedWagon      = 10050000,
        Caesar          = 20040000,
        Kakyoin         = 30050000,
        Okuyasu         = 40050000,
        Koichi          = 40020000,
        Iggy            = 30220000,
        Lisalisa        = 20050000,
        Dio3            = 30350000,
        Jotaro3_1       = 30010001,
        Nukesaku        = 30320000,
    };
}

public class DefaultUnitInfo
{
    /// <summary>
    /// Initial values for the two slots, taken from the Name enum.
    /// </summary>
    public UInt64 Leader = (UInt64)UnitId.Name.Jonathan;
    public UInt64 Sub = (UInt64)UnitId.Name.SpeedWagon;
}

[Serializable]
public class UnitInfo : UnitBase
{
    public UInt64 OrderNo;
    public UnitRarityId Rarity;
    public String Name;

    public Boolean HasStand;
    public String StandName;
    public Boolean RevIcon;

    public Int32[] AttrId;
    public Boolean CanJoinAsExtra;
    public EPanelColor UnitPanelColorType;

    public UInt64 AtkInc;
    public UInt64 AtkMin;

    // Skill
    public String SkillName;
    public String SkillRubyName;
    public String SkillDesc;
    public Int32 SkillSetId;
    public Int32 SkillLevelId;

    public String SkillParamText1;
    public ESkillParamType SkillParamType1;
    public Int32 SkillParamMult1;
    public String SkillParamText2;
    public ESkillParamType SkillParamType2;
    public Int32 SkillParamMult2;

    public SkillData[] SkillLvData;

    // LeaderSkill
    public String LeaderSkillDesc;
    public Int32 LeaderSkillSetId;
    public Int32 LeaderSkillParamA;
    public Int32 LeaderSkillParamB;
    public Int32 LeaderSkillParamC;
    public Int32 LeaderSkillShape;

    // DBテーブルにはないが他でまとめて扱うので、とりあえず
    public Int64 StartTime;

    /// <summary>
    /// These properties query ResourceManager.CharacterDatabase with Id on every read and cache
    /// nothing; CharaIconName and CharaIconNameC differ only in the boolean they pass.
    /// </summary>
    public String FilePrefix { get { return ResourceManager.CharacterDatabase.GetFileNamePrefix(Id); } }

    public String CharacterName { get { return ResourceManager.CharacterDatabase.GetCharacterName(Id); } }
    public String CharacterRubyName { get { return ResourceManager.CharacterDatabase.GetCharacterRubyName(Id); } }
    public String CharacterFullName { get { return ResourceManager.CharacterDatabase.GetCharacterFullName(Id); } }
    public String CharacterDesc { get { return ResourceManager.CharacterDatabase.GetCharacterDesc(Id); } }
    public String CharaIconName { get { return ResourceManager.CharacterDatabase.GetCharaIconName(Id, false); } }
    public String CharaIconNameC { get { return ResourceManager.CharacterDatabase.GetCharaIconName(Id, true); } }
    public String StandIconName { get { return ResourceManager.CharacterDatabase.GetStandIconName(Id); } }
    public String CutInIconName { get { return ResourceManager.CharacterDatabase.GetCutInIconName(Id); } }

    /// <summary>
    /// Uses the variant's current Level, so it changes as soon as Level is updated.
    /// </summary>
    public UInt64 AttackPower { get { return this.GetAttackPower(variant.Level); } }

    /// <summary>
    /// Linear growth from AtkMin: with AtkMin 100 and AtkInc 5, level 1 gives 100 and level 3 gives
    /// 110, while any level of 0 or below returns AtkMin.
    /// </summary>
    public UInt64 GetAttackPower(Int32 level)
    {
        if (level <= 0)
        {
            return this.AtkMin;
		}

        return this.AtkMin + (this.AtkInc * (UInt32)(level - 1));
    }

    /// <summary>
    /// SkillParamMult1 is stored in hundredths, so 200 becomes a factor of 2.0.
    /// </summary>
    public Single GetSkillDisplayParam1()
    {
        return GetSkillDisplayParam(SkillParamType1, SkillParamMult1 / 100.0f);
	}

    public Single GetSkillDisplayParam2()
    {
		return GetSkillDisplayParam(SkillParamType2, SkillParamMult2 / 100.0f);
    }

    /// <summary>
    /// ParamA to ParamC of the current skill level are also hundredths, while shape process counts
    /// and ActivateCount are used unscaled. Example: ParamA 250 with mult 2.0 gives 2.5 times 2.0,
    /// so 5.0. A shape id the shape database does not resolve, or a type not listed, leaves param
    /// and the result at 0.
    /// </summary>
    Single GetSkillDisplayParam(ESkillParamType type, Single mult)
    {
        Single param = 0;

        switch(type)
        {
            case ESkillParamType.ParamA:
				param = CurrentSkill.ParamA / 100.0f;
                break;

            case ESkillParamType.ParamB:
				param = CurrentSkill.ParamB / 100.0f;
                break;

            case ESkillParamType.ParamC:
				param = CurrentSkill.ParamC / 100.0f;
                break;

            case ESkillParamType.ShapeACount:
				Shape shapeA = ResourceManager.ShapeDatabase.GetShape(CurrentSkill.ShapeIdA);
                if (shapeA != null)
                {
					param = shapeA.MaxProcessCount;
				}
				break;

            case ESkillParamType.ShapeBCount:
				Shape shapeB = ResourceManager.ShapeDatabase.GetShape(CurrentSkill.ShapeIdB);
				if (shapeB != null)
				{
					param = shapeB.MaxProcessCount;
				}
				break;

            case ESkillParamType.ActivateCount:
				param = CurrentSkill.ActivateCount;
				break;
		}

        return (param * mult);
    }

    /// <summary>
    /// Null until LoadSkillSet runs; the three properties below read through it.
    /// </summary>
    public SkillSet SkillSet { get; private set; }
    public void LoadSkillSet() { this.SkillSet = ResourceManager.CharacterDatabase.GetSkill(this.SkillSetId); }

    public ESkillTargetType SkillTargetType { get { return SkillSet.SkillTargetType; } }
    public ESkillRangeType SkillRangeType { get { return SkillSet.SkillRangeType; } }
    public ESkillType       SkillEffectType { get { return SkillSet.SkillType; } }

    /// <summary>
    /// One SkillLvData entry per skill level.
    /// </summary>
    public Int32 MaxSkillLevel { get { return SkillLvData.Length; } }
    public Int32 CurrentSkillLevel { get { return variant.SkillLevel; } }
    /// <summary>
    /// SkillLevel 1 maps to index 0 and level 2 to index 1, and 0 or a negative level also falls
    /// back to index 0. The level must not exceed MaxSkillLevel, or the index is out of range.
    /// </summary>
    public SkillData CurrentSkill { get { return variant.SkillLevel > 0 ? SkillLvData[variant.SkillLevel - 1] : SkillLvData[0]; } }

    /// <summary>
    /// Null until LoadLeaderSkillSet runs.
    /// </summary>
    public LeaderSkillSet LeaderSkill { get; private set; }
    public void LoadLeaderSkillSet() { this.LeaderSkill = ResourceManager.CharacterDatabase.GetLeaderSkill(LeaderSkillSetId); }

    // User parameter.
    public class Variant
    {
        public Int32 Level;
        public Int32 MaxLevel;
        public UInt64 Exp;
        public Int32 SkillExp;
        public Int32 SkillLevel;
        public Int32 SkillMaxLevel;
    }

    /// <summary>
    /// Each UnitInfo has a single Variant, created in the constructor and returned on every read,
    /// so changes to its fields persist on the unit.
    /// </summary>
    public Variant variant { get { return variantNormal; } }
    Variant variantNormal;

    protected UnitInfo()
    {
        variantNormal = new Variant();
    }
}

// キャラ名
[Serializable]
public class CharacterName
{
    public UInt64 CharaId;
    public String Name;
    public String RubyName;
    public String FullName;
    public String Description;
    public String File;
	public Boolean HasIcon;
	public Int64 StartTime;

    public UInt64 Id { get { return CharaId; } }
    public String Desc { get { return Description; } }
}

// 属性
[Serializable]
public class CharacterAttr
{
    public Int32 AttrId;
    public String Text;
	public Int32 Id { get { return AttrId; } }

}

[Serializable]
public class CharacterExp
{
    public Int32 UnitLevel;
    public UInt64 Next;
    public UInt64 Coin;

    public Int32 Level { get { return UnitLevel; } }
}

[Serializable]
public class SkillExpTable
{
	public Int32 SkillLevelId;
	public Int32 MaxLevel;
	public Int32 SkillExp;
	public Int32[] ExpForNextLevel;
}

[Serializable]
public class CharacterBonds
{
    public UInt64 Cid0;
    public UInt64 Cid1;

	public UInt64 Exp;
    public Int32 Level;

    public CharacterBonds(UInt64 unit_id0, UInt64 unit_id1, UInt64 exp, Int32 level)
    {
        // Unit ids are reduced to character ids by integer division, so 30010000 becomes 3001; the
        // API constructor below stores its ids as they arrive.
        this.Cid0 = unit_id0 / 10000;
        this.Cid1 = unit_id1 / 10000;
        this.Exp = exp;
        this.Level = level;
    }

    public CharacterBonds(WebApiManager.U_Bonds u_bonds)
    {
        this.Cid0 = u_bonds.chara_id_1;
        this.Cid1 = u_bonds.chara_id_2;
        this.Exp = u_bonds.bonds_exp;
        this.Level = u_bonds.bonds_level;
    }
}

[Serializable]
public class CharacterItem
{
    public UInt64 Cid;
    public Int32[] Items;

    public CharacterItem(UInt64 id, System.Collections.Generic.List<Int32> list)
    {
        this.Cid = id;
        this.Set(list);
    }

    public CharacterItem(UInt64 id, Int32[] list)
    {
        this.Cid = id;
        this.Set(list);
    }

    public CharacterItem(UInt64 id, System.Collections.Generic.List<Mansion3d.MansionRoom.ObjInfo> list)
    {
        this.Cid = id;
        this.Set(list);
    }

    /// <summary>
    /// Keeps the item ids of every entry whose chara_id equals the character id derived from
    /// unit_id, in their original order; no match gives an empty array. Example: unit_id 30010000
    /// selects entries with chara_id 3001.
    /// </summary>
    public CharacterItem(UInt64 unit_id, WebApiManager.U_CharaItem[] u_chara_item)
    {
        this.Cid = unit_id / 10000;

        WebApiManager.U_CharaItem[] item = Array.FindAll(u_chara_item, delegate(WebApiManager.U_CharaItem c) { return c.chara_id == (Int32)this.Cid; });

        Int32 length = item.Length;
        this.Items = new Int32 [length];

        for (Int32 i = 0; i < length; ++i)
        {
            this.Items[i] = item[i].item_id;
        }
    }

    /// <summary>
    /// Copies the list into a new array, so later changes to the list do not reach Items.
    /// </summary>
    public void Set(System.Collections.Generic.List<Int32> list)
    {
        this.Items = list.ToArray();
    }

    /// <summary>
    /// Stores the given array itself, so Items and the caller share one array.
    /// </summary>
    public void Set(Int32[] list)
    {
        this.Items = list;
    }

    /// <summary>
    /// Fits Items to the list length and copies each object's id in order; an empty list leaves an
    /// empty array.
    /// </summary>
    public void Set(System.Collections.Generic.List<Mansion3d.MansionRoom.ObjInfo> list)
    {
        Int32 length = list.Count;

        if (this.Items == null)
        {
            this.Items = new Int32[length];
        }
        else
        {
            Array.Resize(ref this.Items, length);
        }

        for (Int32 i = 0; i < length; ++i)
        {
            this.Items[i] = list[i].id;
        }
    }
}

[Serializable]
public class CharacterRoom
{
    public Int32 Room;
    public UInt64 Id;
    public UInt64 Guest;
    public Int32 Event;

    public CharacterRoom(Int32 room, UInt64 id)
    {
        this.Room = room;
        this.Set(id);
    }

    public CharacterRoom(Int32 room, UInt64 id, UInt64 guest_id)
    {
        this.Room = room;
        this.Set(id, guest_id);
    }

    public CharacterRoom(WebApiManager.U_Room u_room)
    {
        this.Room = u_room.room_no;
        this.Set (u_room);
    }

    /// <summary>
    /// Sets only Id; Guest and Event keep their current values.
    /// </summary>
    public void Set(UInt64 id)
    {
        this.Id = id;
    }

    public void Set(UInt64 id, UInt64 guest_id)
    {
        this.Id = id;
        this.Guest = guest_id;
    }

    public void Set(UInt64 id, UInt64 guest_id, Int32 event_id)
    {
        this.Id = id;
        this.Guest = guest_id;
        this.Event = event_id;
    }

    /// <summary>
    /// Maps the API fields: unit_id to Id, visit_unit_id to Guest, bonds_event_id to Event.
    /// </summary>
    public void Set(WebApiManager.U_Room u_room)
    {
        this.Set(u_room.unit_id, u_room.visit_unit_id, u_room.bonds_event_id);
    }
}


[Serializable]
public class CharacterTalkPattern
{
    public Int32 Level;
    public Int32 Category1;
    public Int32 Category2;
}

[Serializable]
public class CharacterTalk
{
    public ECharaMotion Anim;
    public String Window;
    public Int32 Category;
    public String Text;
}

[Serializable]
public class CharacterBondsTalk : UnitBase
{
    public CharacterTalk[] Talk;
}

[Serializable]
public class CharacterBattleTalk : UnitBase
{
    public CharacterTalk[] Talk;
}

[Serializable]
public class EnemyBattleTalk
{
    public UInt64 EnemyId;
    public CharacterTalk[] Talk;
}

// エネミー用スキルデータ
[Serializable]
public class EnemySkillData
{
    public String  SkillName;
    public Int32   VisualUser;
    public Int32   EnemySkillSetId;
    public Int32   ParamA;
    public Int32   ParamB;
    public Int32   ParamC;
    public Int32   ShapeIdA;
    public Int32   ShapeIdB;
}

[Serializable]
public class EnemyData
{
    public UInt64 EnemyId;
    public String Name;
    public Int32  BackGroundId;
    public UInt64 VisualId1;
    public UInt64 VisualId2;
    public Int32 TimeLimit;
	public EEnemyDifficulty EnemyDifficultyType;
    public String StageText;
    public Int32 LevelMin;
    public Int32 LevelMax;
	public UInt64 BonusScore;
    public EnemySkillData[] SkillData;
    public EEnemyAttackType InitialEnemyAttackType;
    public EnemyAttackPattern[] AttackPatterns;
    public Int32 AttackPieceType;
    public Int32 AttackPower;
    public Int64 StartTime;

    /// <summary>
    /// Built from the id, so BackGroundId 3 gives enemy_bg_3.
    /// </summary>
    public String BGTextureName { get { return "enemy_bg_" + BackGroundId; } }
    public String FilePrefix { get { return ResourceManager.CharacterDatabase.GetFileNamePrefix(VisualId1); } }
    /// <summary>
    /// An empty string marks the absence of a second visual when VisualId2 is 0, with no database
    /// lookup.
    /// </summary>
    public String FilePrefix2 { get { return (VisualId2 == 0) ? String.Empty : ResourceManager.CharacterDatabase.GetFileNamePrefix(VisualId2); } }

    /// <summary>
    /// Prefab names join id and index. EnemyId 12 with index 1 gives 12_en1_skill. The standard
    /// name appends 0000_en1_skill to the database's name id, and the generic one is
    /// General_en1_skill.
    /// </summary>
    public String GetSpecialSkillPrefabName(Int32 index) { return EnemyId + "_en" + index + "_skill"; }
    public String GetStandardSkillPrefabName(Int32 index) { return ResourceManager.CharacterDatabase.GetNameId(EnemyId) + "0000_en" + index + "_skill"; }
    public String GetGenericSkillPrefabName(Int32 index) { return "General_en" + index + "_skill"; }

    public Int32 GetRandomLevel()
    {
        // Unity's integer Random.Range excludes its upper bound, hence the +1: LevelMin 5 and
        // LevelMax 7 yield 5, 6 or 7.
        return UnityEngine.Random.Range(LevelMin, LevelMax + 1);
    }
}

[Serializable]
public class EnemyAttackPattern
{
    public EEnemyAttackType EnemyAttackType;
    public Int32 Delay;
    /// <summary>
    /// Delay is stored in hundredths, so 150 reads as 1.5.
    /// </summary>
    public Single fDelay { get { return Delay / 100.0f; } }
    public Int32 RepeatCount;
}
