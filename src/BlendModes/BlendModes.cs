/*
 * Declares option enums for blending: mask behaviour and mode, target object type, the blend
 * operation and the render path. None of them carries any logic.
 */
namespace BlendModes
{
	public enum MaskBehaviour
	{
		Cutout,
		Normal
	}
	public enum MaskMode
	{
		Disabled,
		NothingButMask,
		EverythingButMask
	}
	public enum ObjectType
	{
		Unknown,
		UIDefault,
		UIDefaultFont,
		SpriteDefault,
		MeshDefault,
		ParticleDefault,
		ScreenOverlay
	}
	/// <summary>
	/// Members take implicit values from 0, so Normal is 0 and Luminosity is 25, and inserting a
	/// member shifts every later value.
	/// </summary>
	public enum BlendMode
	{
		Normal,
		Darken,
		Multiply,
		ColorBurn,
		LinearBurn,
		DarkerColor,
		Lighten,
		Screen,
		ColorDodge,
		LinearDodge,
		LighterColor,
		Overlay,
		SoftLight,
		HardLight,
		VividLight,
		LinearLight,
		PinLight,
		HardMix,
		Difference,
		Exclusion,
		Subtract,
		Divide,
		Hue,
		Saturation,
		Color,
		Luminosity
	}
	public enum RenderMode
	{
		Grab,
		UnifiedGrab,
		Framebuffer
	}
}
