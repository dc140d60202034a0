/*
 * Declares StateManager in the ZennoVia namespace, with no members.
 */
namespace ZennoVia
{
    public class StateManager
    {
    }
}
