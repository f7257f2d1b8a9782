/*
 * A data-free message; handlers registered for its type receive it.
 */
namespace MIREVEX.Mediator
{
    public class ChartDateTimeFormatChangedCommand : CommandObject
    {
    }
}
