/*
 * A data-free message; only its type matters to registered handlers.
 */
namespace MIREVEX.Mediator
{
    public class SwitchToSessionFinderCommand : CommandObject
    {
    }
}
