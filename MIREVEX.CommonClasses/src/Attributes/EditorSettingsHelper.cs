namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Values used with <see cref="EditorSettingsAttribute"/>.
    /// </summary>
    public static class EditorSettingsHelper
    {
        public enum EditorTypes
        {
            Text = 0,
            Numeric = 1
        }
    }
}
