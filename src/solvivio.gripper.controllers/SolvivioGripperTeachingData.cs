namespace solvivio.gripper.controllers
{
    /// <summary>
    /// A taught grip; IsOK false (with -1 values) when the teaching was cancelled.
    /// </summary>
    public class SolvivioGripperTeachingData
    {
        public int GripperId { get; set; }
        public int Position { get; set; }
        public int Speed { get; set; }
        public int Force { get; set; }
        public bool IsOK { get; set; }
    }
}
