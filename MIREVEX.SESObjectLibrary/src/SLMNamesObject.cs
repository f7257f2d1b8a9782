namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.Collections.Generic;
    #endregion

    /// <summary>
    /// The setup names (notes) the user gave on the meter, each for a meter: a list of its meter ID
    /// and its text.
    /// </summary>
    public class SLMNamesObject : SESObject
    {
        #region Nested classes
        public class ConfigName
        {
            public byte MeterID;
            public string Text;
        }
        #endregion

        #region Public fields
        public List<ConfigName> ConfigNames = new List<ConfigName>();
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.SLMNames; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            int count = stream.Count(ConfigNames.Count);
            for (int i = 0; i < count; ++i)
            {
                if (stream.IsReading)
                {
                    ConfigNames.Add(new ConfigName());
                }
                stream.Byte(ref ConfigNames[i].MeterID);
                stream.Text(ref ConfigNames[i].Text);
            }
        }
        #endregion
    }
}
