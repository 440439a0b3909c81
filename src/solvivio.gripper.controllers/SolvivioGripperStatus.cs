namespace solvivio.gripper.controllers
{
    /// <summary>
    /// What one status read tells of a gripper.
    /// </summary>
    public class SolvivioGripperStatus
    {
        /// <summary>Activation is done.</summary>
        public bool IsGripperActivated { get; set; }
        /// <summary>The fingers met an object while opening or closing.</summary>
        public bool IsObjectDetected { get; set; }
        /// <summary>0 open to 255 closed.</summary>
        public int Position { get; set; }
    }
}
