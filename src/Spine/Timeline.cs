namespace Spine {
	/// <summary>
	/// One animated property track; Apply writes its value into the skeleton at a given time.
	/// </summary>
	public interface Timeline {
		/// <summary>Applies this timeline to the skeleton.</summary>
		/// <param name="skeleton">The skeleton the timeline is being applied to. This provides access to the bones, slots, and other skeleton components the timeline may change.</param>
		/// <param name="lastTime">The time this timeline was last applied. Timelines such as <see cref="EventTimeline"/> trigger only at specific times rather than every frame. In that case, the timeline triggers everything between
		/// <c>lastTime</c> (exclusive) and <c>time</c> (inclusive).</param>
		/// <param name="time">The time within the animation. Most timelines find the key before and the key after this time so they can interpolate between the keys.</param>
		/// <param name="events">A list to store any events fired. Only used for <see cref="Spine.EventTimeline"/>. See <see cref="Animation.Apply"/> for explanation.</param>
		/// <param name="alpha">0 applies the current or setup value (depending on blend). 1 applies the timeline value.
		/// Between 0 and 1 applies a value between the current or setup value and the timeline value. By adjusting <c>alpha</c> over
		/// time, an animation can be mixed in or out. <c>alpha</c> can also be useful to apply animations on top of each other (layering).</param>
		/// <param name="pose">Controls how properties on the skeleton in are set based on <c>alpha</c>.</param>
		/// <param name="direction">Indicates whether the timeline is mixing in or out. Used by timelines which perform instant transitions, such as <see cref="DrawOrderTimeline"/> or <see cref="AttachmentTimeline"/>.</param>
		void Apply (Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha, MixPose pose, MixDirection direction);

		/// <summary>
		/// Identifies which skeleton property this timeline drives, so that two timelines on the
		/// same target resolve to the same id.
		/// </summary>
		int PropertyId { get; }
	}

	/// <summary>
	/// Kinds of timeline. The ordinal values may help build PropertyId, so append new kinds at the
	/// end rather than reordering.
	/// </summary>
	internal enum TimelineType {
		Rotate,
		Translate,
		Scale,
		Shear,
		Attachment,
		Color,
		Deform,
		Event,
		DrawOrder,
		IkConstraint,
		TransformConstraint,
		PathConstraintPosition,
		PathConstraintSpacing,
		PathConstraintMix,
		TwoColor
	}
}
