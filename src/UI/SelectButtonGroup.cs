using UnityEngine;
using UI;

/// <summary>
/// Keeps one select button of the group selected: a newly selected button deselects the others.
/// </summary>
public class SelectButtonGroup : MonoBehaviour
{
	public void UpdateSelected( ButtonBase selected, bool soundOn = true )
	{
		foreach( ButtonBase b in GetComponentsInChildren<ButtonBase>( true ) ) {
			if( b != selected && b.IsSelected && b.GetSelectButtonGroup() == this ) {
				b.SetSelected( false );
			}
		}
		if( selected != null && soundOn ) {
			EngineSingleton<CriAudioManager>.Instance.PlaySound( SoundId.SE_0070_Toggle, false );
		}
	}
}
