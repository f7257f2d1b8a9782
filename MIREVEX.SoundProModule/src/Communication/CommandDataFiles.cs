/*
 * Asks the meter for its session files. The listing is one line: the entries separated by ';',
 * each as name,size,MM-dd-yyyy HH:mm:ss. FormatReceiveData gives them as SoundProFileEntry[].
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("DIRD")]
    public class CommandDataFiles : SPCommand
    {
        /// <summary>
        /// A listing may hold many entries, so the meter is read in larger blocks.
        /// </summary>
        public override int ReadSize
        {
            get { return 512; }
        }

        public override bool VerifyReceiveData()
        {
            try
            {
                FormatReceiveData();
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public override object FormatReceiveData()
        {
            List<SoundProFileEntry> entries = new List<SoundProFileEntry>();
            foreach (string entry in base.FormatReceiveData().ToString().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = entry.Split(',');
                if (fields.Length != 3)
                {
                    throw new FormatException("Bad file entry: " + entry);
                }
                entries.Add(new SoundProFileEntry
                {
                    File = fields[0].Trim(),
                    Size = int.Parse(fields[1], CultureInfo.InvariantCulture),
                    Date = DateTime.ParseExact(fields[2].Trim(), "MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture)
                });
            }
            return entries.ToArray();
        }
    }
}
