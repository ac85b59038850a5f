/*
 * Declares the enums and small interfaces the Spine runtime shares: attachment, blend, texture
 * format, filter and wrap settings, positioning and spacing modes, timeline and constraint
 * contracts, and the mix blend and direction used when animations are applied.
 */
namespace Spine {
	public enum AttachmentType {
		Region, Boundingbox, Mesh, Linkedmesh, Path, Point, Clipping
	}

	public enum BlendMode {
		Normal, Additive, Multiply, Screen
	}

	public enum Format {
		Alpha, Intensity, LuminanceAlpha, RGB565, RGBA4444, RGB888, RGBA8888
	}

	public interface IBoneTimeline {
		int BoneIndex { get; }
	}

	public interface IConstraint : IUpdatable {
		int Order { get; }
	}

	public interface IHasRendererObject {
		object RendererObject { get; set; }
	}

	public interface ISlotTimeline {
		int SlotIndex { get; }
	}

	public interface IUpdatable {
		void Update ();
	}

	public enum MixBlend {
		Setup, First, Replace, Add
	}

	internal enum TimelineType {
		Rotate, Translate, Scale, Shear, Attachment, Color, Deform, Event, DrawOrder, IkConstraint, TransformConstraint, PathConstraintPosition, PathConstraintSpacing, PathConstraintMix, TwoColor
	}

	public interface Timeline {
		/// <summary>
		/// Takes both lastTime and time, so an implementation can see the span since the previous
		/// apply, along with a list to add fired events to, a mix weight alpha, and the blend and
		/// direction modes.
		/// </summary>
		void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha, MixBlend blend, MixDirection direction);
		int PropertyId { get; }
	}

	public enum MixDirection {
		In, Out
	}

	public enum PositionMode {
		Fixed, Percent
	}

	public enum RotateMode {
		Tangent, Chain, ChainScale
	}

	public enum SpacingMode {
		Length, Fixed, Percent
	}

	public enum TextureFilter {
		Nearest, Linear, MipMap, MipMapNearestNearest, MipMapLinearNearest, MipMapNearestLinear, MipMapLinearLinear
	}

	public enum TextureWrap {
		MirroredRepeat, ClampToEdge, Repeat
	}
}
