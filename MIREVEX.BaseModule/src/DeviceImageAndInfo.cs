/*
 * Holds a device's image together with its display name and model type; all three are set only in
 * the constructor.
 */
using System.Windows.Media.Imaging;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.BaseModule
{
    public class DeviceImageAndInfo
    {
        /// <summary>
        /// Despite its name, this holds the loaded image itself, not a path.
        /// </summary>
        public BitmapImage IconLocation { get; private set; }
        public string Name { get; private set; }
        public DeviceModelTypes ModelType { get; private set; }

        public DeviceImageAndInfo(BitmapImage image, string name, DeviceModelTypes modelType)
	    {
            IconLocation = image;
            Name = name;
            ModelType = modelType;
        }
 	}
}
