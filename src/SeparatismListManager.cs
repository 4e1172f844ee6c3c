using System.Collections.Generic;

namespace Realpolitiks.Separatism
{
    /// <summary>
    /// Keeps the human's provinces whose separatism is high.
    /// </summary>
    public class SeparatismListManager
    {
        private List<PlayerProvince> provincesWithHighSeparatismLevel = new List<PlayerProvince>();

        public List<PlayerProvince> ProvincesWithHighSeparatismLevel { get { return provincesWithHighSeparatismLevel; } }
    }
}
