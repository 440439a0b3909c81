using Microsoft.Practices.Prism.Events;

namespace solvivio.gripper.infrastructure.Event
{
    /// <summary>
    /// Carries a screen name ("service", "grippers", "teaching", "toolbar" or "hide") to the tray icon.
    /// </summary>
    public class RequestNavigationEvent : CompositePresentationEvent<string>
    {
    }
}
