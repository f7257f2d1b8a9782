/*
 * Message naming the selected model; the name is stored as given, possibly null.
 */
namespace MIREVEX.Mediator
{
    public class ModelSelectedCommand : CommandObject
    {
        public string ModelName;

        public ModelSelectedCommand(string modelName)
        {
            this.ModelName = modelName;
        }
    }
}
