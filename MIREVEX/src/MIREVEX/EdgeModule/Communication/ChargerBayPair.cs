/*
 * Pairs a charger serial number with a bay ID and a command status that starts as Unknown.
 */
namespace MIREVEX.EdgeModule.Communication
{
    public class ChargerBayPair
    {
        public string chargerSN;
        public int bayID;
        public EDGComm.CommandStatus status;

        public ChargerBayPair(string sn, int bay)
        {
            chargerSN = sn;
            bayID = bay;
            status = EDGComm.CommandStatus.Unknown;
        }
    }
}
