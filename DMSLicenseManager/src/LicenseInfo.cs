using System;

namespace DMSLicenseManager
{
    /// <summary>
    /// LicenseInfo<br/>
    /// License Manager에서 사용하는 Entity Class
    /// </summary>
    public class LicenseInfo
    {
        /// <summary>
        /// 만료 기간
        /// </summary>
        public const int DAYS_TO_EXPIRE = 60;

        /// <summary>
        /// 바이너리 4바이트
        /// </summary>
        public const int LicenseSizeInBytes = 4;

        /// <summary>
        /// 문자 8자리
        /// </summary>
        public const int LicenseSizeInChars = 8;

        private const int TrialByte = 0;
        private const int ProductByte = 0;
        private const int DistributorByte = 1;
        private const int CountryByte = 2;
        private const int CheckSumByte = 3;

        private const byte TrialShift = 7;
        private const byte TrialMask = (byte)0x80;

        private const byte ProductShift = (byte)0x00;
        private const int ProductMask = (byte)0x0f;


        /// <summary>
        /// 제품 코드
        /// </summary>
        public byte ProductCode { get; set; }

        /// <summary>
        /// 국가 코드
        /// </summary>
        public byte CountryCode { get; set; }

        /// <summary>
        /// 인가 받은 제품을 판매한 딜러 코드
        /// </summary>
        public byte DistributorCode { get; set; }
        
        /// <summary>
        /// 시험판 여부
        /// </summary>
        public bool IsTrial { get; set; }

        /// <summary>
        /// CheckSum 값
        /// </summary>
        public byte CheckSum { get; private set; }

    
        /// <summary>
        /// 라이선스키의 validation 문제 없는지 여부
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// 만료까지의 일수
        /// </summary>
        public int DaysToExpire { get { return DAYS_TO_EXPIRE; } }

        /// <summary>
        /// LicenseInfo 를 생성하는 Method
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static LicenseInfo Build(byte[] data)
        {
            LicenseInfo li = new LicenseInfo { IsValid = false };

            if (!ValidateChecksum(data)) return li;

            li.IsTrial = ((data[TrialByte] & TrialMask) >> TrialShift) == 1;
            li.ProductCode = (byte)(data[ProductByte] & ProductMask);
            li.DistributorCode = data[DistributorByte];
            li.CountryCode = data[CountryByte];
            li.CheckSum = data[CheckSumByte];
            li.IsValid = true;
           
            return li;
        }

        /// <summary>
        /// Data 를 추출하는 method
        /// </summary>
        /// <returns></returns>
        public byte[] ExtractData()
        {
            byte[] data = new byte[LicenseSizeInBytes];

            data[TrialByte] |= (byte)(Convert.ToInt32(IsTrial) << TrialShift);
            data[ProductByte] |= (byte)((ProductCode << ProductShift) & ProductMask);
            data[DistributorByte] = DistributorCode;
            data[CountryByte] = CountryCode;
            data[CheckSumByte] = GenerateChecksum(data);

            return data;
        }


        /// <summary>
        /// Checksum 값을 유효성 검사
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        internal static bool ValidateChecksum(byte[] data)
        {
            int checksum = CalculateChecksum(data);

            return ((checksum & 0xff) == 0);
        }

        /// <summary>
        /// CheckSum 값을 계산하는 Method
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static int CalculateChecksum(byte[] data)
        {
            int checksum = 0;

            for (int index = 0; index < data.Length; index++)
            {
                checksum += data[index];
            }

            return checksum;
        }

        /// <summary>
        /// CheckSum 값을 생성하는 Method
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        internal static byte GenerateChecksum(byte[] data)
        {
            int checksum = 0;

            for (int index = 0; index < data.Length - 1; index++)
            {
                checksum += data[index];
            }

            byte result=(byte)( (~checksum + 1) & 0xff);

            return result;
        }


    }
}
