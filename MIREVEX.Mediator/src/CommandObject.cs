/*
 * Base for all messages; the mediator routes each one by its exact runtime type.
 */
namespace MIREVEX.Mediator
{
    public abstract class CommandObject
    {
    }
}
