using Microsoft.Practices.Prism.Events;

namespace solvivio.gripper.infrastructure.Event
{
    /// <summary>
    /// Asks the grippers screen to rebuild its gripper panels.
    /// </summary>
    public class RequestUpdateNodesEvent : CompositePresentationEvent<string>
    {
    }
}
