/*
 * Message carrying a text message and a string naming its originator, both stored as given.
 */
namespace MIREVEX.Mediator
{
    public class ParsingMessageCommand : CommandObject
    {
        public string Message;
        public string Originator;

        public ParsingMessageCommand(string message, string originator)
        {
            this.Message = message;
            this.Originator = originator;
        }
    }
}
