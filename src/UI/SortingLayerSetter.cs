using UnityEngine;

/// <summary>
/// Puts every renderer under this object on one of the UI sorting layers.
/// </summary>
public class SortingLayerSetter : MonoBehaviour
{
	public enum ESortingLayer
	{
		UiFx,
	}

	// Indexed by ESortingLayer.
	static readonly int[] layerIds = { SortingLayerID.UiFx };

	public void SetSortingLayer( ESortingLayer layer )
	{
		int id = layerIds[ (int)layer ];
		foreach( Renderer r in GetComponentsInChildren<Renderer>( true ) ) {
			r.sortingLayerID = id;
		}
	}
}
