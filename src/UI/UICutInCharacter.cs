/*
 * Prepares a character model for cut-in display and reports where its face sits. Start gives every
 * skinned mesh the shader of a shared "CutInCharacter" material, moves the model to the UiFx
 * sorting layer, turns shadows off and then sets IsReady. SetStencilParam waits for IsReady before
 * writing stencil values. The motion methods go through a CharaModel found lazily on this object
 * or a child.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
	public class UICutInCharacter : MonoBehaviour
	{
		private CharaModel controller;
		private SkinnedMeshRenderer[] meshRenderer;

		public bool IsReady { get; set; }

		private System.Collections.IEnumerator Start()
		{
			FindController();

			meshRenderer = GetComponentsInChildren<SkinnedMeshRenderer>();

			// The material is static, so it is loaded once and reused by every later instance.
			if (cutInCharacterMaterial == null)
			{
				var res = ResourceManager.LoadAssetAsync<Material>("CutInCharacter", false);

				yield return new WaitUntil(() =>
				{
					return res.IsDone;
				});

				cutInCharacterMaterial = res.GetAsset<Material>();
			}

			if (cutInCharacterMaterial != null)
			{
				for (int i = 0; i < meshRenderer.Length; ++i)
				{
					// Reading .material gives each renderer its own material instance, and only
					// its shader is replaced.
					meshRenderer[i].material.shader = cutInCharacterMaterial.shader;
				}
			}

			var sortingLayerSetter = gameObject.GetComponent<SortingLayerSetter>();
			if (sortingLayerSetter == null)
			{
				sortingLayerSetter = gameObject.AddComponent<SortingLayerSetter>();
			}
			sortingLayerSetter.SetSortingLayer(SortingLayerSetter.ESortingLayer.UiFx);

			for (int i = 0; i < meshRenderer.Length; ++i)
			{
				meshRenderer[i].receiveShadows = false;
				meshRenderer[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			}

			yield return null;

			IsReady = true;
		}

		public void SetStencilParam(float cmp, float id)
		{
			StartCoroutine(setStencilParam(cmp, id));
		}
		private IEnumerator setStencilParam(float cmp, float id)
		{
			// Waits until Start has swapped the shaders, so the values go into the per-renderer
			// materials after the swap.
			yield return new WaitUntil(() => IsReady);

			if (cutInCharacterMaterial != null)
			{
				for (int i = 0; i < meshRenderer.Length; ++i)
				{
					meshRenderer[i].material.SetFloat("_StencilCmp", cmp);
					meshRenderer[i].material.SetFloat("_Stencil", id);
				}
			}
		}

		public void UpdateCharaModelMotionData(List<CharaController.MotionData> data)
		{
			FindController();
			if (controller != null)
			{
				for (int i = 0; i < data.Count; ++i)
				{
					controller.AddMotionData(data[i]);
				}
			}
		}

		public void PlayAnim(ECharaMotion type, float start)
		{
			FindController();
			if (controller != null)
			{
				controller.PlayMotion(type, start);
			}
		}

		private void FindController()
		{
			// Cached after the first hit; a missing CharaModel is searched for again on each call.
			if (controller != null)
			{
				return;
			}

			this.controller = GetComponent<CharaModel>();
			if (controller == null)
			{
				controller = GetComponentInChildren<CharaModel>();
			}
		}

		public Vector3 GetFaceCenterOffset(ECharaMotion motion)
		{
			Vector3 offset = Vector3.zero;

			// 計算できなかったら原点に差し込む
			var model = transform.Find("bone_root/Root");
			if (model != null)
			{
				var faceCenter = model.Find("Face_Center");

				if (faceCenter != null)
				{
					// Face_Center を使用
					offset = faceCenter.position - transform.position;
				}
				else
				{
					// フォールバック： Eye の位置から目と口の距離の3/4
					var head = model.Find("Hips/Spine/Head");
					if (head != null)
					{
						var eyeL = head.Find("LeftEye");
						var eyeR = head.Find("RightEye");
						if (eyeR == null)
						{
							eyeR = head.Find("RilghtEye");
						}

						var mouth = head.Find("Mouth2");
						if (mouth == null)
						{
							mouth = head.Find("Mouth1");
						}

						if (eyeL != null && eyeR != null && mouth != null)
						{
							// Example: eyes at y 1.60 and mouth at y 1.50 give 1.60 + (1.50 -
							// 1.60) * 0.75 = 1.525, three quarters of the way from the eye
							// midpoint to the mouth.
							Vector3 eyesCenter = eyeL.position + ((eyeR.position - eyeL.position) * 0.5f);
							offset = eyesCenter + (mouth.position - eyesCenter) * 0.75f - transform.position;
						}
					}
				}
			}
			offset.z = 0; // 奥行きはなし

			FindController();

			if (controller != null)
			{
				var motionData = controller.GetMotionData(motion);
				if (motionData != null)
				{
					// Any nonzero y rotation subtracts CutinOffset as stored. At zero y rotation
					// its x is flipped first, so (0.2, 0.1, 0) subtracts (-0.2, 0.1, 0).
					if (transform.rotation.eulerAngles.y != 0)
					{
						offset -= motionData.CutinOffset;
					}
					else
					{
						Vector3 invOffset = new Vector3(-motionData.CutinOffset.x, motionData.CutinOffset.y, motionData.CutinOffset.z);
						offset -= invOffset;
					}
				}
			}

			return offset;
		}


		private static Material cutInCharacterMaterial = null;

	}
}//end of namespace
