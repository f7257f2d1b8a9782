/*
 * Holds the two-letter model codes and display names of the four NoisePro dosimeter models. The
 * second letter of each code is one of those ValidateSerialNumberFormat accepts in a serial
 * number's second position.
 */
namespace MIREVEX.NoiseProModule
{
    public sealed class NoiseProInfo
    {
        public const string NoiseProCode = "NP";
        public const string NoiseProDLCode = "NL";
        public const string NoiseProDLXCode = "NX";
        public const string NoiseProDLX1Code = "NN";        
        public const string NoiseProName = "NoisePro";
        public const string NoiseProDLName = "NoisePro DL";
        public const string NoiseProDLXName = "NoisePro DLX";
        public const string NoiseProDLX1Name = "NoisePro DLX-1";
    }
}
