namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// An event waiting to fire in the clip that is playing: time counts down from the event's time
    /// in the clip and the event fires when it reaches zero.
    /// </summary>
    public struct SpineEventInst
    {
        public ProcessedSpineEventData def;
        public float time;

        public SpineEventInst(ProcessedSpineEventData def)
        {
            this.def = def;
            time = def.time;
        }
    }
}
