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

public partial class EnemyAttackProjectile : MonoBehaviour
{
	public bool IsDone { get; set; }
	public void SetStage(PuzzleStage arg0) { throw new System.NotImplementedException(); }
	public void StartAttack(Vector3 position, HexSpace space, PuzzleChara chara, PieceTypeData type) { throw new System.NotImplementedException(); }
	public void StartFlyTo(Vector3 startPos, HexSpace assignedSpace) { throw new System.NotImplementedException(); }
	public float TravelTime { get; set; }
	public float PostArriveTime { get; set; }
}
