using System;

namespace Realpolitiks.Separatism
{
    /// <summary>
    /// Saved state of the separatism manager.
    /// </summary>
    [Serializable]
    public class SeparatismManagerSaveState
    {
    }
}
