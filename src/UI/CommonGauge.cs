/*
 * Shows a 0 to 1 ratio, either by scaling its RectTransform on X or Y or by setting an Image's
 * fillAmount, as GaugeType selects. The transform and the image are fetched lazily on first use,
 * and CurrentRate keeps the last clamped value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class CommonGauge : EngineBehaviour
	{
		public enum EGaugeType
		{
			XScale,
			YScale,
			Radial,
		}
		public EGaugeType GaugeType;

		private RectTransform trans;
		private Image fillImage;

		public float CurrentRate { get; private set; }

		private void Awake()
		{
		}
		
		private void GetTrans()
		{
			if( trans == null ) {
				trans = transform as RectTransform;
			}
		}

		private void GetImage()
		{
			if( fillImage == null ) {
				fillImage = GetComponent<Image>();
			}
		}

		public void SetGaugeRate(float rate)
		{
			// Out-of-range input is clamped, so 1.3 shows as full, -0.2 as empty, and CurrentRate
			// stores the clamped value.
			rate = Mathf.Clamp( rate, 0.0f, 1.0f );
			CurrentRate = rate;
			switch( GaugeType ) {
			case EGaugeType.XScale:
				GetTrans();
				trans.localScale = new Vector3( rate, trans.localScale.y, trans.localScale.z );
				break;
			case EGaugeType.YScale:
				GetTrans();
				trans.localScale = new Vector3( trans.localScale.x, rate, trans.localScale.z );
				break;
			// Needs an Image on the same object; the image's fill settings decide the shape the
			// amount is drawn in.
			case EGaugeType.Radial:
				GetImage();
				fillImage.fillAmount = rate;
				break;
			}
		}
	}
}
