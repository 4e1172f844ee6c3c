// Stand-in for Unity UI (uGUI): the input modules that feed the EventSystem (input is not simulated).
namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour { }

    public class TouchInputModule : BaseInputModule { }
}
