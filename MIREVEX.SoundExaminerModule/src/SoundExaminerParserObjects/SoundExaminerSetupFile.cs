/*
 * The setup of a SoundExaminer as its setup file holds it: the setup objects (meter and logging
 * configuration and the like), written one after another in the order of the list.
 */
using System.Collections.Generic;
using MIREVEX.SESObjectLibrary;

namespace MIREVEX.SoundExaminerParserObjects
{
    public class SoundExaminerSetupFile
    {
        public List<SESObject> SoundExaminerSetupFileData = new List<SESObject>();
    }
}
