namespace MIREVEX.BaseModule
{
    /// <summary>
    /// Simple class to store the description for a calculation type.  Used
    /// for placing the menu entries onto the parent menu with tool tips 
    /// associated with the item.
    /// </summary>
    public class CalculationWindowMenuItem
    {
        /// <summary>
        /// The ID of the calculation type
        /// </summary>
        public int ID = -1;

        /// <summary>
        /// The text to deisplay in the menu for this type of calculation
        /// </summary>
        public string Header = string.Empty;

        /// <summary>
        /// The tool tip to display when hovering over this menu item.
        /// </summary>
        public string ToolTip = string.Empty;

        /// <summary>
        /// Marker indicating if this type of calculation is checked.
        /// </summary>
        public bool IsChecked = false;

    }
}
