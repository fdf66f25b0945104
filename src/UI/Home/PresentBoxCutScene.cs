using System.Collections;
using UnityEngine;

namespace UI.Home
{
	/// <summary>
	/// The cut scene of a unit taken from the present box: the unit's model and its get panel, until
	/// the player taps. It destroys itself at the end.
	/// </summary>
	public class PresentBoxCutScene : MonoBehaviour
	{
		public Transform charaRoot;

		CharaController chara;
		GachaGet gachaGet;

		public void Play(CharacterGacha.GachaUnitInfo unit_info)
		{
			StartCoroutine(play(unit_info));
		}

		IEnumerator play(CharacterGacha.GachaUnitInfo unit_info)
		{
			HomeScene.PlaySound(SoundId.SE_0260_CharaGet);

			var res = ResourceManager.LoadAssetAsync<GameObject>(ResourceManager.CharacterDatabase.GetCharaModelName(unit_info.id));
			yield return new WaitUntil(() => res.IsDone);
			var src = res.GetAsset<GameObject>();
			if (src != null)
			{
				chara = Instantiate(src, charaRoot, false).GetComponent<CharaController>();
				chara.PlayMotion(ECharaMotion.Wait);
			}

			res = ResourceManager.LoadAssetAsync<GameObject>("GashaGet");
			yield return new WaitUntil(() => res.IsDone);
			gachaGet = Instantiate(res.GetAsset<GameObject>(), transform, false).GetComponent<GachaGet>();
			gachaGet.Open(null, unit_info);
			yield return new WaitUntil(() => gachaGet.IsDone);

			// A full tap, down and up, ends it.
			yield return new WaitUntil(() => Input.touchCount > 0);
			yield return new WaitUntil(() => Input.touchCount == 0);

			yield return gachaGet.Fadeout();
			Destroy(gameObject);
		}
	}
}
