/*
 * Wraps a device file entry for a selectable list. The constructor casts tag to SoundProFileEntry
 * to copy its Size and File, so another tag type throws InvalidCastException and a null tag throws
 * NullReferenceException.
 */
namespace MIREVEX.BaseModule
{
    public class ProfileStorage
    {
        public ProfileStorage(string profile, object tag)
        {
            IsSelected = false;
            Profile = profile;
            Tag = tag;
            Size = ((SoundProModule.Communication.SoundProFileEntry)tag).Size;
            FileName = ((SoundProModule.Communication.SoundProFileEntry)tag).File;
        }

        public string Profile { get; set; }

        public object Tag { get; set; }

        public bool IsSelected { get; set; }

        public int Size { get; set; }

        public string FileName { get; set; }
    }
}
