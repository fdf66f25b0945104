using System.Collections;
using UnityEngine;

namespace Mansion3d
{
	/// <summary>
	/// A character placed in a room. The owner idles, walks between the owner and guest spots and
	/// now and then acts, showing its stand; a guest faces the owner.
	/// </summary>
	public class Character : MonoBehaviour
	{
		public ulong Id { get; private set; }
		public CharaController MainController { get; private set; }
		public bool HasStand { get; set; }
		/// <summary>Idle, neither walking nor acting.</summary>
		public bool IsWait { get { return coWalk == null && !IsAction; } }
		/// <summary>Standing on the right, the owner's spot, facing into the room.</summary>
		public bool IsRight { get; private set; }
		public bool IsAction { get; private set; }

		bool isOwner;
		Transform[] trs;
		GameObject stand;
		Coroutine coWalk;
		Coroutine coAction;

		const float WALK_SPEED = 1f;
		const float ACTION_TIME = 2f;

		public void Setup(ulong unit_id, bool isOwner, Transform[] trs)
		{
			Id = unit_id;
			this.isOwner = isOwner;
			this.trs = trs;
			IsRight = isOwner;
			MainController = GetComponent<CharaController>();
			PlayAnim(ECharaMotion.Wait);
		}

		/// <summary>
		/// Places the stand model beside the character, hidden until an action.
		/// </summary>
		public void SetStand(GameObject res)
		{
			stand = Instantiate(res, transform, false);
			stand.SetActive(false);
		}

		public void PlayAnim(ECharaMotion motion)
		{
			if (MainController != null)
			{
				MainController.PlayMotion(motion);
			}
		}

		public void Activate(bool active)
		{
			gameObject.SetActive(active);
		}

		public bool IsActive()
		{
			return gameObject.activeSelf;
		}

		/// <summary>
		/// Stops walking and acting and stands idle on its own spot.
		/// </summary>
		public void Reset()
		{
			if (coWalk != null)
			{
				StopCoroutine(coWalk);
				coWalk = null;
			}
			if (coAction != null)
			{
				StopCoroutine(coAction);
				coAction = null;
			}
			IsAction = false;
			if (stand != null)
			{
				stand.SetActive(false);
			}
			IsRight = isOwner;
			var spot = trs[(int)(isOwner ? E_TRANS.OWNER : E_TRANS.GUEST)];
			transform.position = spot.position;
			PlayAnim(ECharaMotion.Wait);
		}

		/// <summary>
		/// Walks to the other spot; with a guest in the room the owner stays put.
		/// </summary>
		public void SetWalk(Character guest)
		{
			if (guest != null || !IsWait)
			{
				return;
			}
			var dst = trs[(int)(IsRight ? E_TRANS.GUEST : E_TRANS.OWNER)].position;
			coWalk = StartCoroutine(walk(dst));
		}

		IEnumerator walk(Vector3 dst)
		{
			var src = transform.position;
			var length = Vector3.Distance(src, dst);
			float t = 0;
			while (t < length)
			{
				t += WALK_SPEED * Time.deltaTime;
				transform.position = Vector3.Lerp(src, dst, length > 0 ? Mathf.Min(1f, t / length) : 1f);
				yield return null;
			}
			IsRight = !IsRight;
			coWalk = null;
		}

		/// <summary>
		/// Plays the attack motion with the stand shown; IsAction is true until it ends.
		/// </summary>
		public void SetAction()
		{
			if (IsAction)
			{
				return;
			}
			IsAction = true;
			coAction = StartCoroutine(action());
		}

		IEnumerator action()
		{
			if (stand != null)
			{
				stand.SetActive(true);
			}
			PlayAnim(ECharaMotion.Atk);
			yield return new WaitForSeconds(ACTION_TIME);
			if (stand != null)
			{
				stand.SetActive(false);
			}
			PlayAnim(ECharaMotion.Wait);
			IsAction = false;
			coAction = null;
		}
	}
}
