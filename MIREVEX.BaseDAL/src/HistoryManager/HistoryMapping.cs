/*
 * Pairs a BaseHistoryManager with a display member path string.
 */
namespace MIREVEX.BaseDAL.HistoryManager
{
  public class HistoryMapping
  {
    public BaseHistoryManager Manager;
    public string DisplayMemberPath;

    public HistoryMapping(BaseHistoryManager manager, string field)
    {
      Manager = manager;
      DisplayMemberPath = field;
    }
  }
}
