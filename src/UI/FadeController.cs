using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	/// <summary>
	/// Full-screen black fade. FadeOut, Black and BlackAndLoading darken the curtain over the given
	/// time and end in Black (BlackAndLoading also shows the loading window); FadeIn clears it,
	/// hides the loading window and ends in None. None clears it at once.
	/// </summary>
	public class FadeController : MonoBehaviour
	{
		public Image Curtain;

		const float DefaultTime = 0.5f;

		public EState CurrentState { get; private set; } = EState.None;

		bool unscaled;
		float duration;
		float timer;
		float alpha;
		float fromAlpha;

		public void StartState( EState state, bool unscaled, float time )
		{
			this.unscaled = unscaled;
			duration = time;
			timer = 0f;
			fromAlpha = alpha;
			CurrentState = state;

			LoadingWindow loading = UIManager.LoadingWindow;
			if( state == EState.BlackAndLoading ) { loading.gameObject.SetActive( true ); }
			else if( state == EState.FadeIn || state == EState.None ) { loading.gameObject.SetActive( false ); }

			if( state == EState.None ) { setAlpha( 0f ); }
			else if( Curtain != null ) { Curtain.gameObject.SetActive( true ); }
		}

		public void StartState( EState state, bool unscaled )
		{
			StartState( state, unscaled, DefaultTime );
		}

		void Update()
		{
			if( CurrentState == EState.None ) { return; }
			float target = ( CurrentState == EState.FadeIn ) ? 0f : 1f;
			timer += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
			float rate = ( duration > 0f ) ? Mathf.Clamp01( timer / duration ) : 1f;
			setAlpha( Mathf.Lerp( fromAlpha, target, rate ) );
			if( rate < 1f ) { return; }

			if( CurrentState == EState.FadeIn ) { CurrentState = EState.None; }
			else { CurrentState = EState.Black; }
		}

		void setAlpha( float a )
		{
			alpha = a;
			if( Curtain == null ) { return; }
			Color c = Curtain.color;
			c.a = a;
			Curtain.color = c;
			Curtain.gameObject.SetActive( a > 0f );
		}

		public enum EState
		{
			FadeIn,
			FadeOut,
			Black,
			BlackAndLoading,
			None,
		}
	}
}
