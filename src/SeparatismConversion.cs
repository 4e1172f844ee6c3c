namespace Realpolitiks.Separatism
{
    /// <summary>
    /// A province's conversion to its owner's culture: ready to start, or being implemented for a
    /// number of days.
    /// </summary>
    public class SeparatismConversion
    {
        public enum ConversionStage
        {
            Implement,
            Ready
        }

        public SeparatismConversion()
        {
            ProcessStage = ConversionStage.Ready;
        }

        public ConversionStage ProcessStage { get; set; }

        /// <summary>Days the running conversion has lasted.</summary>
        public int DaysDone { get; set; }

        public bool IsReady
        {
            get { return ProcessStage == ConversionStage.Ready; }
        }
    }
}
