/*
 * Gathers shared game definitions: mission, prize and reward ids, a screen layout struct, sorting
 * and UI layer values, sound ids, story card options, rarities and web API codes. Apart from the
 * ScreenInfo value struct, everything here is an enum or a constant with no behaviour, so the
 * numbers themselves are what other code depends on.
 */
using UnityEngine;

public enum MissionRangeId
{
	Total,
	OneShot
}
/// <summary>
/// Implicit values run from None 0 to Combo 15, and inserting a member shifts every later number.
/// </summary>
public enum MissionTypeId
{
	None,
	PlayCount,
	PlayCountChar,
	PlayCountAttr,
	Score,
	ScoreChar,
	ScoreAttr,
	DeleteBlock,
	DeleteChar,
	DeleteAttr,
	DeleteBomb,
	UseSkillCount,
	FeverCount,
	CreateBlock,
	RushTime,
	Combo
}
public enum PrizeGroup
{
	S_up,
	S,
	A_up,
	A,
	B_up,
	B,
	C_up,
	C
}
public enum RewardTo
{
	Direct,
	PresentBox
}
/// <summary>
/// Implicit values give Coin 0 and Dia 1, BoostTicket1 to BoostTicket8 take 9 to 16, and
/// GachaTicket is 19.
/// </summary>
public enum RewardTypeId
{
	Coin,
	Dia,
	Stamina,
	Point,
	GoldTicket,
	SilverTicket,
	SkillTicket,
	LevelTicket,
	BondsTicket,
	BoostTicket1,
	BoostTicket2,
	BoostTicket3,
	BoostTicket4,
	BoostTicket5,
	BoostTicket6,
	BoostTicket7,
	BoostTicket8,
	Unit,
	Item,
	GachaTicket
}
/// <summary>
/// This is a value type, so assigning or passing it copies all eight fields, which default to false
/// and 0.
/// </summary>
public struct ScreenInfo
{
	public bool IsFixedHeight;

	public bool IsPortrait;

	public float VirtualGameHeight;

	public float VirtualGameMinHeight;

	public float VirtualGameMaxHeight;

	public float VirtualGameWidth;

	public float VirtualGameMinWidth;

	public float VirtualGameMaxWidth;
}
public enum ScreenMode
{
	Portrait,
	LandScape,
	LandScape2
}
public enum SortingLayer
{
	Default,
	UI,
	UiFx,
	PopUp
}
/// <summary>
/// Values are explicit and spaced by 100 or more, so ordering by value puts Base lowest and PopUp
/// highest, and new layers can fit in between without renumbering.
/// </summary>
public enum UiLayer
{
	Base = 100,
	SelectionWindow = 200,
	DetailWindow = 300,
	TopWindow = 400,
	BuildingModel = 1000,
	OverModel = 1500,
	PopUp = 1900
}
/// <summary>
/// These are const ints, so they can serve as switch case labels and are inlined at each use; only
/// Default is zero.
/// </summary>
public static class SortingLayerID
{
	public const int Default = 0;

	public const int UI = 1931806709;

	public const int UiModel = 1555762863;

	public const int UiFadeEx = 1951900221;

	public const int UiOverlay = -563598801;

	public const int UiFx = 1716700315;

	public const int UiFade = -1150688065;
}
/// <summary>
/// Each SE value repeats the number in its name, so SE_0530_Start is 530, and each BGM value is
/// 100000 plus its number, so BGM_05_Battle is 100005; SE_Skill and SE_Skill_end sit at 10000 and
/// 10002. The Peldaro Cue enums repeat these names and numbers, so changing one side breaks the
/// match.
/// </summary>
public enum SoundId
{
	SE_0010_OK = 10,
	SE_0020_OK2 = 20,
	SE_0030_Cancel = 30,
	SE_0040_Buzzer = 40,
	SE_0050_Open = 50,
	SE_0060_Close = 60,
	SE_0090_SlideUI = 90,
	SE_0195_TitleChara = 195,
	SE_0200_LogoMotion = 200,
	BGM_01_Title = 100001,
	BGM_02_Main = 100002,
	SE_0070_Toggle = 70,
	SE_0080_Swap = 80,
	SE_0100_ImportantInfo = 100,
	SE_0110_LogInStamp = 110,
	SE_0120_CountUp_1 = 120,
	SE_0130_GainExp = 130,
	SE_0140_LvUp = 140,
	SE_0150_Happy = 150,
	SE_0160_ReceivePresent = 160,
	SE_0170_VeryHappy = 170,
	SE_0180_MansionLvUp = 180,
	SE_0190_EventBeginning = 190,
	SE_0570_EnemyBang = 570,
	SE_1200_CharaMotion = 1200,
	SE_1210_TalkCutIn1 = 1210,
	SE_1220_TalkCutIn2 = 1220,
	SE_1230_TalkCutIn3 = 1230,
	SE_1270_Favorite = 1270,
	SE_1280_GetHeart = 1280,
	SE_1290_Attention = 1290,
	SE_1500_Voice001 = 1500,
	SE_1510_Voice002 = 1510,
	SE_1520_Voice003 = 1520,
	SE_1530_Voice004 = 1530,
	SE_1540_Voice005 = 1540,
	BGM_04_Result = 100004,
	BGM_10_ResultLose = 100010,
	SE_0210_OpCutScene = 210,
	SE_0220_GashaDemoOpen = 220,
	SE_0230_GashaDemoCut = 230,
	SE_0250_GashaSkillLvUp = 250,
	SE_0260_CharaGet = 260,
	SE_0261_CharaGetSilver = 261,
	SE_0262_CharaGetGold = 262,
	SE_0270_PickUpCharaGet = 270,
	SE_0280_SkillLvUp = 280,
	SE_0500_CharaJumping = 500,
	SE_1240_PhotoButton = 1240,
	SE_1250_Placement = 1250,
	SE_1260_Buy = 1260,
	BGM_03_Gasha = 100003,
	SE_0510_CharaLanding = 510,
	SE_0520_Ready = 520,
	SE_0530_Start = 530,
	SE_0540_CountDown = 540,
	SE_0550_BeatDown = 550,
	SE_0560_Timeup = 560,
	SE_0580_Win = 580,
	SE_0590_Lose = 590,
	SE_0800_PieceLanding = 800,
	SE_0810_Fold1 = 810,
	SE_0820_Fold2 = 820,
	SE_0830_Erase = 830,
	SE_0835_Damage = 835,
	SE_0840_SkillErace = 840,
	SE_0841_SkillStart = 841,
	SE_0842_SkillHitMulti = 842,
	SE_0843_SkillHitSingle = 843,
	SE_0860_Bomb = 860,
	SE_0870_Recovery = 870,
	SE_0880_Change = 880,
	SE_0890_PieceAppear = 890,
	SE_0900_Jamming1 = 900,
	SE_0910_Jamming2 = 910,
	SE_0920_PiecePowerUp = 920,
	SE_0930_SkillOK = 930,
	SE_0940_StandUpTimeStart = 940,
	SE_0950_StandUp = 950,
	SE_0960_SizeUp1 = 960,
	SE_0970_SizeUp2 = 970,
	SE_0980_SizeUp3 = 980,
	SE_0990_StandAppear = 990,
	SE_1000_StandShoot = 1000,
	SE_1010_StandCharge = 1010,
	SE_1015_StandUpFinishMotion = 1015,
	SE_1020_StandUpFinish = 1020,
	SE_1030_RushTimeStart = 1030,
	SE_1040_RushLoop = 1040,
	SE_1050_RushHit = 1050,
	SE_1060_RushTimeFinish = 1060,
	SE_1070_LastBonus = 1070,
	SE_1080_Warning = 1080,
	BGM_05_Battle = 100005,
	BGM_06_BattleHurry = 100006,
	BGM_07_BattleOverKill = 100007,
	BGM_08_Battle2 = 100008,
	BGM_09_BattleBoss = 100009,
	SE_Skill = 10000,
	SE_Skill_end = 10002
}
public enum StoryCardId
{
	Default = 1
}
public enum StoryCardMode
{
	Easy,
	Normal,
	Hard,
	Event,
	Bingo
}
public enum StoryCardType
{
	Permanent,
	Event = 100
}
public enum TalkPatternCategory
{
	Random = 1
}
/// <summary>
/// Gold is 5, Silver 4 and Bronze 3, with nothing at 0 to 2, so default(UnitRarityId), which is 0,
/// matches no named member.
/// </summary>
public enum UnitRarityId
{
	Gold = 5,
	Silver = 4,
	Bronze = 3
}
public enum WebApiReact
{
	None,
	PopupDialog,
	Retry,
	Default
}
/// <summary>
/// OK, BadRequest, InternalServerError and ServiceUnavailable carry the standard HTTP numbers, and
/// the remaining members use 430 to 461. Any int casts to this enum, including codes that have no
/// member.
/// </summary>
public enum WebApiStatus
{
	OK = 200,
	BadRequest = 400,
	VersionException = 430,
	MasterException = 431,
	PlayerException = 432,
	TransferCodeException = 433,
	ProductException = 434,
	BoxException = 450,
	GashaException = 451,
	UnitException = 452,
	PuzzleException = 453,
	StoryCardException = 454,
	ItemException = 455,
	RoomException = 456,
	BondsException = 457,
	ChallengeException = 458,
	TutorialException = 459,
	FriendException = 460,
	VisitException = 461,
	InternalServerError = 500,
	ServiceUnavailable = 503
}
