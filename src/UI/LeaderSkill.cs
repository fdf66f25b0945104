using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UI;
using UI.Home;
using Mansion3d;

public partial class LeaderSkill : MonoBehaviour
{
	public void CancelLeaderSkills() { throw new System.NotImplementedException(); }
	public int CheckCoinBonus(int coin) { throw new System.NotImplementedException(); }
	public int CheckShopPointBonus(int point) { throw new System.NotImplementedException(); }
	public float ProcScoreBonus() { throw new System.NotImplementedException(); }
	public void SetData(PuzzleStage arg0, PuzzleChara arg1) { throw new System.NotImplementedException(); }
	public void TriggerBattleStart() { throw new System.NotImplementedException(); }
	public void TriggerEveryFrame() { throw new System.NotImplementedException(); }
	public void TriggerOnAllMatch(ComboData data) { throw new System.NotImplementedException(); }
	public void TriggerOnAttackNormal() { throw new System.NotImplementedException(); }
	public void TriggerOnAttackSkill(ECharaRank type) { throw new System.NotImplementedException(); }
	public void TriggerOnEnemyAttack() { throw new System.NotImplementedException(); }
	public void TriggerOnEnemySkill() { throw new System.NotImplementedException(); }
	public void TriggerOnMatch(ComboData data) { throw new System.NotImplementedException(); }
	public void TriggerOnPieceDrop(PieceBase newPiece) { throw new System.NotImplementedException(); }
}
