namespace solvivio.gripper.service
{
    /// <summary>
    /// The bootstrapper adds this assembly to the MEF catalog by naming this type.
    /// </summary>
    public class SolvivioXmlRpcService
    {
    }
}
