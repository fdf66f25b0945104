using UI;
using UnityEngine;

/// <summary>
/// One cell of the board. It holds the piece assigned to it and pulls that piece onto itself.
/// </summary>
public class HexSpace : MonoBehaviour
{
	// Move speeds are in board units per second.
	public const float MaxMoveSpeed = 3000f;
	public const float MoveSpeedAcceleration = 9000f;
	// A piece this close counts as sitting on its cell.
	const float NearDistance = 2f;
	// Landing sounds closer together than this play once.
	const float LandingSoundInterval = 0.05f;

	public static float SoundBuffer { get; set; }

	// Shown while the cell's piece belongs to a follow-up combo.
	public GameObject FollowUpMark;

	private float moveSpeed;

	public PieceBase AssignedPiece { get; private set; }
	public bool HasPieceReached { get; set; }
	// Grid position: x to the right and y upward, one unit per cell.
	public Vector2 Position { get; private set; }
	public float X { get { return Position.x; } }
	public int Y { get { return (int)Position.y; } }

	public void Setup(PuzzleStage stage)
	{
		// The cells are laid out row by row from the bottom left in the board's child order.
		int index = System.Array.IndexOf(stage.HexList, this);
		Position = new Vector2(index % stage.GridWidth, index / stage.GridWidth);
		SetPieceToFollowUpCombo(false);
		HasPieceReached = true;
	}

	public void SetPiece(PieceBase piece)
	{
		SetPiece(piece, false, false);
	}

	/// <summary>
	/// An unlocked axis puts the piece on the cell at once; a locked one lets it slide there.
	/// </summary>
	public void SetPiece(PieceBase piece, bool unlockX, bool unlockY)
	{
		if(AssignedPiece != null && AssignedPiece != piece && AssignedPiece.AssignedSpace == this)
		{
			AssignedPiece.SetAssignedSpace(null);
		}
		AssignedPiece = piece;
		moveSpeed = 0f;
		HasPieceReached = piece == null;
		if(piece == null)
		{
			return;
		}
		piece.SetAssignedSpace(this);
		Vector3 pos = piece.transform.position;
		if(unlockX)
		{
			pos.x = transform.position.x;
		}
		if(unlockY)
		{
			pos.y = transform.position.y;
		}
		piece.SetPosition(pos);
	}

	public void SetMoveSpeed(float speed)
	{
		moveSpeed = speed;
	}

	public bool IsPieceNearSpace()
	{
		if(AssignedPiece == null)
		{
			return false;
		}
		return TouchDistance(AssignedPiece.transform.position) <= NearDistance;
	}

	public float TouchDistance(Vector2 touchStart)
	{
		return (new Vector2(transform.position.x, transform.position.y) - touchStart).magnitude;
	}

	public void SetPieceToFollowUpCombo(PieceBase piece)
	{
		if(piece == null)
		{
			SetPieceToFollowUpCombo(false);
			return;
		}
		// A follow-up piece moved onto an empty cell becomes that cell's piece.
		if(AssignedPiece != piece)
		{
			if(piece.AssignedSpace != null && piece.AssignedSpace != this)
			{
				piece.AssignedSpace.SetPiece(null);
			}
			SetPiece(piece);
		}
		piece.SetToFollowUpCombo(true);
		FollowUpMark.SetActive(true);
	}

	public void SetPieceToFollowUpCombo(bool set)
	{
		if(!set && AssignedPiece != null && AssignedPiece.IsInFollowUpCombo)
		{
			AssignedPiece.SetToFollowUpCombo(false);
		}
		FollowUpMark.SetActive(set && AssignedPiece != null);
	}

	private void Update()
	{
		if(AssignedPiece == null)
		{
			HasPieceReached = true;
			return;
		}
		if(HasPieceReached)
		{
			return;
		}
		// The piece speeds up towards its cell and lands on it; the dragged piece is held by the
		// stage, which marks its cell as reached.
		float dt = Engine.GameDeltaTime;
		moveSpeed = Mathf.Min(moveSpeed + MoveSpeedAcceleration * dt, MaxMoveSpeed);
		Vector3 from = AssignedPiece.transform.position;
		Vector3 to = new Vector3(transform.position.x, transform.position.y, from.z);
		float step = moveSpeed * dt;
		float distance = (to - from).magnitude;
		if(distance <= step)
		{
			AssignedPiece.SetPosition(to);
			HasPieceReached = true;
			moveSpeed = 0f;
			if(SoundBuffer <= 0f)
			{
				CriAudioManager.Instance.PlaySound(SoundId.SE_0800_PieceLanding, false);
				SoundBuffer = LandingSoundInterval;
			}
			return;
		}
		AssignedPiece.SetPosition(Vector3.Lerp(from, to, step / distance));
	}
}
