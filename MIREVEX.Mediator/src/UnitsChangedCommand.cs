/*
 * Message listing unit names; the constructor replaces the initial empty list, so UnitsChanged is
 * null if null is passed.
 */
namespace MIREVEX.Mediator
{
    using System.Collections.Generic;

    public class UnitsChangedCommand : CommandObject
    {
        public List<string> UnitsChanged = new List<string>();

        public UnitsChangedCommand(List<string> unitsThatChanged)
        {
            this.UnitsChanged = unitsThatChanged;
        }
    }
}
