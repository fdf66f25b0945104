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

public partial class HexSpace : MonoBehaviour
{
	public void SetPieceToFollowUpCombo(PieceBase piece) { throw new System.NotImplementedException(); }
	public PieceBase AssignedPiece { get; set; }
	public bool HasPieceReached { get; set; }
	public bool IsPieceNearSpace() { throw new System.NotImplementedException(); }
	public static float MaxMoveSpeed { get; set; }
	public static float MoveSpeedAcceleration { get; set; }
	public Vector2 Position { get; set; }
	public void SetMoveSpeed(float arg0) { throw new System.NotImplementedException(); }
	public void SetPiece(PieceBase touchPiece) { throw new System.NotImplementedException(); }
	public void SetPiece(PieceBase piece, bool unlockX, bool unlockY) { throw new System.NotImplementedException(); }
	public void SetPieceToFollowUpCombo(bool piece) { throw new System.NotImplementedException(); }
	public void Setup(PuzzleStage arg0) { throw new System.NotImplementedException(); }
	public static float SoundBuffer { get; set; }
	public float TouchDistance(Vector2 touchStart) { throw new System.NotImplementedException(); }
	public float X { get; set; }
	public int Y { get; set; }
}
