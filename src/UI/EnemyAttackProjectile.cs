using UI;
using UnityEngine;

/// <summary>
/// A shot that flies to a cell of the board. The boss's shot turns the piece there into its own
/// kind on arrival; the rush shot lands as the piece pops.
/// </summary>
public class EnemyAttackProjectile : MonoBehaviour
{
	public float TravelTime;
	// Time the hit effect stays after arrival.
	public float PostArriveTime;
	public GameObject HitEffect;

	private PuzzleStage stage;
	private Vector3 startPos;
	private HexSpace targetSpace;
	private PuzzleChara attackChara;
	private PieceTypeData attackType;
	private bool changePiece;
	private bool arrived;
	private float travelTimer;
	private float postTimer;

	public bool IsDone { get { return !gameObject.activeSelf; } }

	public void SetStage(PuzzleStage stage)
	{
		this.stage = stage;
		gameObject.SetActive(false);
	}

	public void StartAttack(Vector3 position, HexSpace space, PuzzleChara chara, PieceTypeData type)
	{
		attackChara = chara;
		attackType = type;
		Launch(position, space, true);
		CriAudioManager.Instance.PlaySound(SoundId.SE_0900_Jamming1, false);
	}

	public void StartFlyTo(Vector3 startPos, HexSpace assignedSpace)
	{
		Launch(startPos, assignedSpace, false);
	}

	private void Launch(Vector3 position, HexSpace space, bool change)
	{
		startPos = position;
		targetSpace = space;
		changePiece = change;
		arrived = false;
		travelTimer = TravelTime;
		postTimer = PostArriveTime;
		transform.position = position;
		HitEffect.SetActive(false);
		gameObject.SetActive(true);
	}

	private void Update()
	{
		float dt = Engine.GameDeltaTime;
		if(!arrived)
		{
			travelTimer -= dt;
			if(travelTimer > 0f)
			{
				transform.position = Vector3.Lerp(startPos, targetSpace.transform.position, 1f - travelTimer / TravelTime);
				return;
			}
			arrived = true;
			Arrive();
		}
		postTimer -= dt;
		if(postTimer <= 0f)
		{
			gameObject.SetActive(false);
		}
	}

	private void Arrive()
	{
		transform.position = targetSpace.transform.position;
		HitEffect.SetActive(true);
		if(!changePiece)
		{
			return;
		}
		CriAudioManager.Instance.PlaySound(SoundId.SE_0570_EnemyBang, false);
		// A piece that was matched or taken while the shot flew is left alone.
		PieceBase piece = targetSpace.AssignedPiece;
		if(piece != null && piece.IsVisible && !stage.IsInComboList(piece))
		{
			stage.ReAssignPieceChara(piece, attackChara, attackType);
		}
	}
}
