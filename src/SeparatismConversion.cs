using System;

namespace Realpolitiks.Separatism
{
    /// <summary>
    /// A province's conversion to its owner's culture.
    /// </summary>
    public class SeparatismConversion
    {
        public enum ConversionStage
        {
            Implement
        }

        public ConversionStage ProcessStage { get; set; }

        public bool IsReady
        {
            get { throw new NotImplementedException(); }
        }
    }
}
