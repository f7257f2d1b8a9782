using System;
using System.Linq;
using System.Text;

namespace DMSLicenseManager
{
    /// <summary>
    /// LicenseManager <br/>
    /// 라이선스키의 생성을 위한 Class
    /// </summary>
    public class LicenseManager
    {
        //Define a key string.
        private static string _passkey = @"PLACEHOLDER_PASSKEY";

        // Convert the key string into a byte array
        // to pass into the ConvertData function.
        private static byte[] _keyBytes = Encoding.ASCII.GetBytes(_passkey);

        /// <summary>
        /// License 를 생성하는 Method
        /// </summary>
        /// <param name="li"></param>
        /// <returns></returns>
        public static string GenerateLicenseKey(LicenseInfo li)
        {
            byte[] data = li.ExtractData();
            byte[] licData = ConvertData(data);

            string licStr = BitConverter.ToString(licData).Replace("-", string.Empty);

            StringBuilder result = new StringBuilder();
            for (int i = 0; i < licStr.Length; i += 4)
            {
                if (i != 0) result.Append("-");
                result.Append(licStr.Substring(i, 4));
            }
            return result.ToString();
        }

        /// <summary>
        /// License 를 해석하는 Method
        /// </summary>
        /// <param name="license"></param>
        /// <returns></returns>
        public static LicenseInfo ParseLicenseInfo(string license)
        {
            LicenseInfo li = new LicenseInfo();

            if (!string.IsNullOrEmpty(license))
            {
                try
                {
                    string stringValue = license.Replace("-", string.Empty);
                    int numChars = stringValue.Length / 2;
                    byte[] arrBytes = new byte[numChars];
                    for (int i = 0; i < numChars; i++)
                    {
                        arrBytes[i] = Convert.ToByte(stringValue.Substring(2 * i, 2), 16);
                    }
                    byte[] data = ConvertData(arrBytes);


                    li = LicenseInfo.Build(data);
                }
                catch { }
            }

            return li;
        }

        /// <summary>
        /// 고정된 Key값과 XOR 연산을 수행하는 Method
        /// </summary>
        /// <param name="inputBuffer"></param>
        /// <returns></returns>
        internal static byte[] ConvertData(byte[] inputBuffer)
        {
            // Buffer to hold the result.
            byte[] resultBuffer = new byte[inputBuffer.Length];


            // XOR each byte of the input buffer with a byte
            // value from the key and add it to the result buffer.
            int keysize = _keyBytes.Length;
            for (int counter = 0; counter < inputBuffer.Length; counter++)
            {
                resultBuffer[counter] = (byte)(inputBuffer[counter] ^ _keyBytes[counter % keysize]);
            }
            return (resultBuffer);
        }

    }
}
