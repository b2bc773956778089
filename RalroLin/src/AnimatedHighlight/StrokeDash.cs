namespace RalroLin.AnimatedHighlight
{
    /// <summary>
    /// A dash pattern: interval lengths (drawn, skipped, ...) and the offset into them.
    /// </summary>
    public class StrokeDash
    {
        public float[] Intervals { get; set; }
        public float Phase { get; set; }

        public StrokeDash(float[] intervals, float phase)
        {
            Intervals = intervals;
            Phase = phase;
        }

        public StrokeDash(StrokeDash other) : this((float[])other.Intervals.Clone(), other.Phase)
        {
        }
    }
}
