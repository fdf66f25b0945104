/*
 * Wraps one particle effect spawned from an array of prefabs. Play instantiates the chosen prefab
 * under a parent and starts the first ParticleSystem found in its children. The status properties
 * and Stop, Pause and Resume act on that system, and the Set methods change the spawned object's
 * local transform. Destroy removes the object and clears both references, so IsEmpty is true
 * again.
 */
using UnityEngine;

namespace Mansion3d
{
	public class Efx
	{
		// Properties
		public GameObject[] prefabs = null;
		public GameObject obj = null;
		public ParticleSystem efx = null;
		

		// Constructor
		public Efx(GameObject[] prefabs)
		{
			this.prefabs = prefabs;
		}


		public bool IsEmpty { get { return (efx == null); } }


		public bool IsAlive { get { return (efx != null) ? efx.IsAlive() : false; } }


		public bool IsPlaying { get { return (efx != null) ? efx.isPlaying : false; } }


		public bool IsPaused { get { return (efx != null) ? efx.isPaused : false; } }


		/// <summary>
		/// Unlike the other status properties, this reports true when there is no system, so an
		/// empty Efx counts as stopped.
		/// </summary>
		public bool IsStopped { get { return (efx != null) ? efx.isStopped : true; } }

		// Method
		public void Play(int id, Transform parent = null)
		{
			if(prefabs != null)
			{
				obj = UnityEngine.Object.Instantiate(prefabs[id], parent, false);
				efx = obj.GetComponentInChildren<ParticleSystem>();
				efx.Play();
			}
		}


		public void Stop()
		{
			if(efx != null)
			{
				// The false argument stops only this system and not any child particle systems.
				efx.Stop(false);
			}
		}


		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			if(obj != null)
			{
				obj.transform.SetParent(parent, worldPositionStays);
			}
		}


		public void SetPosition(Vector3 ofs)
		{
			if(obj != null)
			{
				obj.transform.localPosition = ofs;
			}
		}


		public void SetScale(Vector3 sca)
		{
			if(obj != null)
			{
				obj.transform.localScale = sca;
			}
		}


		public void SetRotation(Quaternion quat)
		{
			if(obj != null)
			{
				obj.transform.localRotation = quat;
			}
		}


		public void Pause()
		{
			if(IsPlaying)
			{
				efx.Pause(true);
			}
		}


		public void Resume()
		{
			if(IsPaused)
			{
				efx.Play();
			}
		}


		public void Destroy()
		{
			if(obj != null)
			{
				UnityEngine.Object.Destroy(obj);
				obj = null;
			}
			efx = null;
		}
	}
}
