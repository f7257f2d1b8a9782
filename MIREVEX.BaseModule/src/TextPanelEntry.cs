namespace MIREVEX.BaseModule
{
    /// <summary>
    /// A panel entry that is only a text (a heading in the panel editor).
    /// </summary>
    public class TextPanelEntry : BasePanelEntry
    {
        public TextPanelEntry(string name, string category)
            : base(name, category)
        {
        }
    }
}
