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

public partial class PieceVisualModel : MonoBehaviour
{
	public void PlayOpen() { throw new System.NotImplementedException(); }
	public void SetCharaType(PuzzleChara lastValidChara) { throw new System.NotImplementedException(); }
	public void SetParent(PieceBase parentPiece) { throw new System.NotImplementedException(); }
}
