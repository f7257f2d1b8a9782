/*
 * One file on the meter, as its file listings give it: the name, the size in bytes and the date
 * and time it was written.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    public struct SoundProFileEntry
    {
        public string File;
        public int Size;
        public DateTime Date;
    }
}
