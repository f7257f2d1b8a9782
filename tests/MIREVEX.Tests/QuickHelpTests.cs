using QuickHelpManager;
using Xunit;

namespace MIREVEX.Tests
{
    public class QuickHelpTests
    {
        [Fact]
        public void HelpContentIsFoundForASelectionAndNoneGivesTheNotFoundText()
        {
            string content = QuickHelpEngine.GetContentText(QuickHelpSelection.PanelManager);
            string none = QuickHelpEngine.GetContentText(QuickHelpSelection.None);

            Assert.StartsWith(@"{\rtf", content);
            Assert.Contains("Panel Manager", content);
            Assert.Contains("Content not found!", none);
            Assert.Equal(none, QuickHelpEngine.GetContentText((QuickHelpSelection)99));
        }
    }
}
