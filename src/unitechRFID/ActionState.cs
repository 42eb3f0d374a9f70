/*
 * Lists the tag actions that an access result or action-state event can carry.
 */
namespace unitechRFID.Params
{
    public enum ActionState
    {
        Stop,
        Read,
        Write,
        Lock,
        Kill
    }
}
