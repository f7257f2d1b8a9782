/*
 * What opening a session file gives: the module that owns the file's instrument and the DAL that
 * holds the loaded file. Empty stands for a file that could not be opened.
 */
using MIREVEX.BaseModule;

namespace MIREVEX.ModuleManager
{
    public class ModuleStorage
    {
        public static readonly ModuleStorage Empty = new ModuleStorage();

        public QBaseModule Module { get; set; }

        public BaseModuleDAL ModuleDAL { get; set; }

        public static bool IsNullOrEmpty(ModuleStorage ms)
        {
            return ms == null || ms.Module == null || ms.ModuleDAL == null;
        }
    }
}
