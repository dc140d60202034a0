/*
 * Declares State in the ZennoVia namespace, with no members.
 */
namespace ZennoVia
{
    public class State
    {
    }
}
