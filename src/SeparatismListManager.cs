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

        /// <summary>
        /// Refills the same list (the notification holds it) with the player's provinces at the high
        /// level or above; true when the list was empty and is not any more.
        /// </summary>
        public bool Refresh(GlobalPlayer player, int highLevelIndex)
        {
            bool wasEmpty = provincesWithHighSeparatismLevel.Count == 0;
            provincesWithHighSeparatismLevel.Clear();
            if (player != null)
            {
                for (int i = 0; i < player.Provinces.Count; i++)
                {
                    ProvinceSeparatism separatism = player.Provinces[i].Separatism;
                    if (separatism != null && separatism.LevelIndex >= highLevelIndex)
                    {
                        provincesWithHighSeparatismLevel.Add(player.Provinces[i]);
                    }
                }
            }
            return wasEmpty && provincesWithHighSeparatismLevel.Count > 0;
        }
    }
}
