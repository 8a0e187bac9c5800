/*
 * Decides whether this machine is licensed, either by asking a native library or by deriving short
 * codes from WMI hardware data and looking for their hashes in a plain-text serial file. The
 * managed checks combine a disk or processor serial, a MAC-address string and a fixed suffix.
 * MD5Code reduces that to eight lowercase letters, and MyMD5 hashes it again into eight hex
 * digits. Each check then tests whether the file text contains those digits. Every public check
 * reports a code through its out parameter. MyMD5 follows the MD5 round structure from its own
 * starting values, keeping its chaining state in static fields that Init must reset before each
 * digest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using IxraDex.DeviceDriver;
namespace IxraDex.DeviceDriver
{
    /// <summary>
    /// Holds only static members and caches nothing, so the managed checks repeat their WMI queries
    /// and the file read on every call.
    /// </summary>
    public class License
    {
        /// <summary>

        /// 獲取機器碼接口

        /// </summary>

        /// <returns>返回機器碼</returns>

        [DllImport("EnBaseM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]

        private static extern IntPtr GetRegistrationCode();

        /// <summary>

        /// 密鑰校驗接口

        /// </summary>

        /// <param name="strCode">新密鑰</param>

        /// <returns>返回是否成功</returns>

        [DllImport("EnBaseM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]

        internal static extern bool KeyWordLicenseCode(string strCode);

        /// <summary>

        /// 校驗已更改新的密鑰接口

        /// </summary>

        /// <returns>返回是否成功</returns>

        [DllImport("EnBaseM.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]

        private static extern bool KeyWordLicense();
        /// <summary>
        /// This is a relative name, so File.Exists and File.ReadAllText resolve it against the
        /// process's current working directory. Because the field is public and not readonly, a
        /// caller can point the checks at another file by assigning it before calling them.
        /// </summary>
        public static string pathConfigFileSN = "MMS_PCS_SNID.txt"; //提供的，這裡先偷寫死


        /// <summary>
        /// Copies the native registration code, read from an ANSI string pointer, into
        /// SerialNumberStr before returning the native KeyWordLicense verdict. The caller therefore
        /// has the code whether the check passes or fails. No file or WMI data is involved on this
        /// path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool KeyWordNew(out string SerialNumberStr)
        {
            IntPtr ptrResult = GetRegistrationCode();

            SerialNumberStr = Marshal.PtrToStringAnsi(ptrResult);

            if (KeyWordLicense())
            {
                return true;

            }

            return false;

        }



        /// <summary>

        /// 新密鑰校驗

        /// </summary>

        /// <returns>返回是否可以運行</returns>

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool KeyWordNewList(out string SerialNumberStr)
        {

            // Builds one candidate code per physical disk, and SerialNumberStr reports the first.
            // This needs at least one disk serial: with an empty list the index throws before any
            // file is read.
            var LstSerialNumber = GetMachineCodeList();
            SerialNumberStr = LstSerialNumber[0];
            

            // Second hashing step: each eight-letter code from MD5Code becomes eight lowercase hex
            // digits via MyMD5, which is the form searched for in the serial file.
            List<string> ParseSerialNumber = new List<string>();
            

            string SNID = "";

            foreach (var item in LstSerialNumber)
            {
                ParseSerialNumber.Add(MyMD5String(item));

            }

            

           //檢查


            try
            {
                // ReadFile_SerialNumber returns an empty string rather than throwing when the file
                // is missing or unreadable, so that case fails the check here.
                SNID = ReadFile_SerialNumber();

                if (SNID == "")
                    return false;
            }
            catch (Exception ex)
            {
                // On an exception the reported code gains the exception text after a ';ErrMsg:'
                // marker, so callers that display SerialNumberStr also show the cause.
                SerialNumberStr = LstSerialNumber[0] + @";ErrMsg:" + ex.ToString() + @"";
                return false;
            }


            // Passes as soon as any disk's hash appears anywhere in the file text. Because this is
            // a substring match, the file may hold several hashes with any separators. For
            // example, a file holding 'x3fa2b91cy' passes for a machine whose hashed code is
            // 3fa2b91c.
            foreach (var item in ParseSerialNumber)
            {
                if (SNID.Contains(item))
                {
                    return true;
                }
            }

              



            return false;

        }


        //保留舊版
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool KeyWordNewBak(out string SerialNumberStr)
        {
            // Gives the same result and out value as KeyWordNewList, which it calls directly.
            return KeyWordNewList(out SerialNumberStr);

        }



        /// <summary>

        /// 新密鑰校驗

        /// </summary>

        /// <returns>返回是否可以運行</returns>

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool KeyWordNewPack(out string SerialNumberStr)
        {

            // Single-code variant: takes one code from GetMachineCodeString, hashes it as
            // KeyWordNewList does and matches it by substring against the same file. The out value
            // is the unhashed eight-letter code, not the hex digits that are matched.
            var getSerialNumber = GetMachineCodeString();
            SerialNumberStr = getSerialNumber;

            var ParseSerialNumberStr = MyMD5String(getSerialNumber);

            string SNID = "";



            try
            {
                SNID = ReadFile_SerialNumber();

                if (SNID == "")
                    return false;
            }catch(Exception ex)
            {
                SerialNumberStr = getSerialNumber + @";ErrMsg:" + ex.ToString() + @"";
                return false;
            }

            if (SNID.Contains(ParseSerialNumberStr))
            {
                return true;
            }



            return false;

        }




        #region GET機器硬體資訊

        /// <summary>
        /// Pairs every disk serial with the same MAC string and the fixed suffix, then reduces each
        /// through MD5Code. The list keeps WMI's disk order and is empty when no serial could be
        /// read. For example, two disks give two eight-letter codes that differ only because their
        /// serials differ.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static List<string> GetMachineCodeList()
        {

            List<string> mcLst = new List<string>();



            List<string> lstSerialNumber = GetSerialNumberHD();

            string machineCode = GerMachineCode();

            foreach (var item in lstSerialNumber)
            {
                mcLst.Add(MD5Code(item + machineCode + "LICENSE_SALT_PLACEHOLDER"));
            }




            return mcLst;


        }

        /// <summary>

        /// 獲取硬碟號

        /// </summary>

        /// <returns></returns>

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<string> GetSerialNumberHD()
        {
            // Reads SerialNumber from every Win32_PhysicalMedia instance, trimmed, in WMI
            // enumeration order.
            List<string> lstSerialNumberHD = new List<string>();

            try
            {
                ManagementObjectSearcher managementObjectSearcher1 = new ManagementObjectSearcher("select * from Win32_PhysicalMedia");
                foreach (ManagementObject managementObject in managementObjectSearcher1.Get())
                {
                    string SerialNumber = managementObject["SerialNumber"].ToString().Trim();
                    lstSerialNumberHD.Add(SerialNumber);

                }

            }
            catch (Exception ex)
            {
                // Any failure, such as WMI being unavailable or an instance whose SerialNumber is
                // null, ends the loop. The serials gathered before it are still returned, and only
                // the message goes to the console.
                Console.WriteLine(ex.Message);
            }

            return lstSerialNumberHD;
        }


        /// <summary>

        /// 獲取機器碼

        /// </summary>

        /// <returns></returns>

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetMachineCodeString()
        {
            // Lowercases the single serial before hashing, whereas GetMachineCodeList keeps each
            // serial's case. A disk serial containing capital letters therefore yields a different
            // code here than in the list.
            string machineCode = GetSerialNumberHD01().ToLower();

            string cpu = GerMachineCode();

            return MD5Code(machineCode + cpu + "LICENSE_SALT_PLACEHOLDER");
        }

        /// <summary>

        /// 獲取機器內碼

        /// </summary>

        /// <returns>返回機器內碼</returns>

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GerMachineCode()
        {
            // Walks every Win32_NetworkAdapterConfiguration instance and keeps the MacAddress of
            // the last one, so the result depends on WMI enumeration order. With no instances it
            // returns an empty string.
            try
            {
                string strMacAddress = "";

                ManagementClass mac = new ManagementClass("Win32_NetworkAdapterConfiguration");

                ManagementObjectCollection mocs = mac.GetInstances();

                foreach (ManagementObject mo in mocs)
                {
                    // An instance whose MacAddress is null makes ToString throw. That sends the
                    // whole method to the catch and its 'unknow' result, dropping any address
                    // found earlier.
                    strMacAddress = mo.Properties["MacAddress"].Value.ToString();
                }

                mocs = null;

                mac = null;

                return strMacAddress;
            }
            catch
            {

                return "unknow";
            }
            finally
            {
            }



        }

        /// <summary>

        /// 獲取linqu的MD5值

        /// </summary>

        /// <param name="a">輸入字符串</param>

        /// <returns>返回</returns>

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string MyMD5String(string a)
        {
            // Delegates to MyMD5.MyMD5String, so the result is the first eight lowercase hex
            // digits of that digest of the input's low bytes.
            var RetStr = MyMD5.MyMD5String(a);

            return RetStr;

        }



        /// <summary>

        /// 獲取Cpu號

        /// </summary>

        /// <returns>返回UID</returns>

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        private static string GetCpuInfo()
        {

            // Returns the ProcessorId of the last Win32_Processor instance, an empty string when
            // there are none, or 'unknow' when the query throws. The cast leaves null if the
            // property has no value.
            try
            {
                string cpuInfo = "";//cpu序列號 

                ManagementClass mc = new ManagementClass("Win32_Processor");

                ManagementObjectCollection moc = mc.GetInstances();

                foreach (ManagementObject mo in moc)
                {
                    cpuInfo = (string)mo.Properties["ProcessorId"].Value;//序列號

                }

                moc = null;

                mc = null;

                return cpuInfo;
            }
            catch
            {

                return "unknow";
            }

            finally
            {

            }




        }

        /// <summary>

        /// 獲取cpu資訊

        /// </summary>

        /// <returns>返回cpu資訊</returns>

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static List<string> GetCpuInfoAll()
        {
            // Collects every ProcessorId in WMI order. On failure it returns whatever was gathered
            // before the exception instead of a marker value.
            List<string> cpuInfoAllLst = new List<string>();

            try
            {
                string cpuInfo = "";//cpu序列號 

                ManagementClass mc = new ManagementClass("Win32_Processor");

                ManagementObjectCollection moc = mc.GetInstances();

                foreach (ManagementObject mo in moc)
                {
                    cpuInfo = (string)mo.Properties["ProcessorId"].Value;//序列號

                    cpuInfoAllLst.Add(cpuInfo);

                }

                moc = null;

                mc = null;

                return cpuInfoAllLst;
            }
            catch
            {

                return cpuInfoAllLst;
            }

            finally
            {

            }




        }


        /// <summary>
        /// Tries the SerialNumber of the first Win32_Processor result, then falls back to the first
        /// physical disk serial, then to 'OEM'. Only the fallback lowercases its value;
        /// GetMachineCodeString lowercases the result anyway.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetSerialNumberHD01()
        {
            string cpuInfo = "OEM";

            try
            {
                ManagementObjectSearcher query = new ManagementObjectSearcher();
                query.Query = new SelectQuery("Win32_Processor", "", new[] { "PartitionId", "SerialNumber" });
                ManagementObjectCollection queryCollection1 = query.Get();
                var en1 = queryCollection1.GetEnumerator();
                // With no processor instance or a null SerialNumber, the statements below throw,
                // which moves control to the disk fallback.
                en1.MoveNext();
                var disk1 = en1.Current;
                cpuInfo= disk1.Properties["SerialNumber"].Value.ToString().Trim();

            }
            catch (Exception)
            {
                try
                {
                    ManagementObjectSearcher mos = new ManagementObjectSearcher("select * from Win32_PhysicalMedia");

                    String serialNumber = null;
                    foreach (ManagementObject mo in mos.Get())
                    {
                        // Only the first disk is used, lowercased. If there is none the loop body
                        // never runs and the value stays 'OEM'.
                        serialNumber = mo["SerialNumber"].ToString().Trim().ToLower();
                        cpuInfo = serialNumber;
                        break;

                    }
                    
                }
                catch
                {
                    cpuInfo = "OEM";
                }

            }

            return cpuInfo;
        }


        #endregion

        #region MD5

        /// <summary>
        /// Builds an eight-letter code through MD5Code from the lowercased ProcessorId, the MAC
        /// string and the fixed suffix.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string GetMachineCodeCpu()
        {
            List<string> machineCode = GetCpuInfoAll();

            List<string> hdSerials = GetSerialNumberHD();

            string cpu = GetCpuInfo().ToLower();

            string mac = GerMachineCode();

            string re = MD5Code(cpu + mac + "LICENSE_SALT_PLACEHOLDER");

            return re;

        }

        /// <summary>
        /// Hashes the trimmed input with the framework MD5 over UTF-8 bytes, maps each of the 16
        /// digest bytes to a letter and keeps the first eight, lowercased.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string MD5Code(string a)
        {


            // Trimming means inputs that differ only in surrounding whitespace give the same code.
            string str = a.Trim();

            var hr = new MD5CryptoServiceProvider();

            var data1 = hr.ComputeHash(Encoding.GetEncoding("UTF-8").GetBytes(str));

            for (int i = 0; i < data1.Length; i++)
            {
                // byte % 25 + 65 lands in 65..89, the ASCII letters A to Y, so 'z' never appears.
                // For example, 200 gives 0 + 65 = 'A' and 49 gives 24 + 65 = 'Y', which become 'a'
                // and 'y' after ToLower.
                data1[i] = (byte)((data1[i] % 25) + 65);
            }

            str = Encoding.ASCII.GetString(data1).ToLower();

            return str.Substring(0, 8);
        }


        /// <summary>
        /// Returns the whole file text, or an empty string when the file is absent or any read
        /// error occurs. Every exception is swallowed, so callers see only the empty result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string ReadFile_SerialNumber()
        {
            string reStr = @"";

            try
            {
                if (File.Exists(pathConfigFileSN))
                {
                    reStr = File.ReadAllText(pathConfigFileSN);


                }
            }
            catch
            {

            }

            return reStr;

        }


        #endregion
    }

    /// <summary>
    /// Uses MD5's padding, round functions, shifts and per-step constants but starts from the
    /// values set in Init, so its digests do not match the standard MD5 of the same bytes.
    /// </summary>
    public class MyMD5
    {
        /// <summary>
        /// Chaining state shared by every call: Init loads it, WordToResult adds each block's
        /// output into it, and the final values form the digest. One digest must therefore finish
        /// before the next starts.
        /// </summary>
        private static uint _A;
        private static uint _B;
        private static uint _C;
        private static uint _D;

        /// <summary>
        /// Round-one selector: for each bit, takes y where x is 1 and z where x is 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static uint F(uint x, uint y, uint z)
        {
            return (((x) & (y)) | ((~x) & (z)));
        }

        /// <summary>
        /// Round-two selector: for each bit, takes x where z is 1 and y where z is 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static uint G(uint x, uint y, uint z)
        {
            return (((x) & (z)) | ((y) & (~z)));
        }

        /// <summary>
        /// Round-three mixer: the bitwise parity of the three words.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static uint H(uint x, uint y, uint z)
        {
            return ((x) ^ (y) ^ (z));
        }

        /// <summary>
        /// Round-four mixer: y XOR (x OR NOT z).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static uint I(uint x, uint y, uint z)
        {
            return ((y) ^ ((x) | (~z)));
        }

        /// <summary>
        /// One step adds the round function, the message word and the step constant to a, rotates
        /// left by s bits, then adds b. uint arithmetic wraps modulo 2^32 in the default unchecked
        /// context. Every call passes s between 4 and 23, so neither shift reaches 32.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void FF(ref uint a, uint b, uint c, uint d, uint x, int s, uint ac)
        {
            (a) += F((b), (c), (d)) + (x) + ac;
            (a) = (((a) << (s)) | ((a) >> (32 - (s))));
            (a) += (b);
        }

        /// <summary>
        /// Same step shape as FF, with G as the round function.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void GG(ref uint a, uint b, uint c, uint d, uint x, int s, uint ac)
        {
            (a) += G((b), (c), (d)) + (x) + ac;
            (a) = (((a) << (s)) | ((a) >> (32 - (s))));
            (a) += (b);
        }

        /// <summary>
        /// Same step shape as FF, with H as the round function.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void HH(ref uint a, uint b, uint c, uint d, uint x, int s, uint ac)
        {
            (a) += H((b), (c), (d)) + (x) + ac;
            (a) = (((a) << (s)) | ((a) >> (32 - (s))));
            (a) += (b);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void II(ref uint a, uint b, uint c, uint d, uint x, int s, uint ac)
        {
            (a) += I((b), (c), (d)) + (x) + ac;
            (a) = (((a) << (s)) | ((a) >> (32 - (s))));
            (a) += (b);
        }

        /// <summary>
        /// Resets the chaining words before each digest, and MyMD5Array calls it first. Without it
        /// the next digest would start from the previous one's final state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void Init()
        {
            //use 16进制
            _A = (uint)0x12345678; //305419896
            _B = (uint)0xabcdef21; //2882400033
            _C = (uint)0x1a1b1c1d; //437984285
            _D = (uint)0x2a3b3c3d; //708525117
        }

        /// <summary>
        /// Pads the message to a multiple of 64 bytes and returns it as little-endian 32-bit words.
        /// The padding is one 0x80 byte, zero bytes up to offset 56 of the last block, then the bit
        /// length as 8 little-endian bytes. Empty input gives tailLen 0, 55 zeros and 64 bytes, so
        /// 16 words. A 60-byte input gives 60 + 1 + 59 + 8 = 128 bytes, so 32 words.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static uint[] GetPaddingWords(byte[] input)
        {
            int paddingBytes = 0;
            int appendLen = 1; //byte
            int GroupByte = 64;
            int totalLen = 0;
            int postByte = 8; //存储长度

            int byteLen = input.Length;
            int tailLen = byteLen % GroupByte;
            if (tailLen < 56)
            {
                paddingBytes = 56 - tailLen - 1;
                totalLen = byteLen - tailLen + GroupByte;
            }
            else if (tailLen == 56)
            {
                // A tail of exactly 56 bytes leaves no room for the length, so a whole extra block
                // is added: 1 + 63 zeros + 8 length bytes, 72 bytes in all.
                paddingBytes = GroupByte - 1;
                appendLen = 1;
                totalLen = byteLen + postByte + GroupByte;
            }
            else
            {
                // Tails of 57 to 63 bytes spill into one more block, so padding stops at offset 56
                // of that next block. For example, tailLen 57 gives 63 - 1 = 62 zeros and 57 + 71
                // = 128 bytes.
                paddingBytes = GroupByte - 1 + (56 - tailLen);
                totalLen = byteLen + GroupByte - tailLen + GroupByte;
            }

            System.Collections.ArrayList arrayList = new System.Collections.ArrayList(input);
            if (appendLen == 1)
            {
                arrayList.Add((byte)128); //byte
            }
            for (int i1 = 0; i1 < paddingBytes; i1++)
            {
                arrayList.Add((byte)0);
            }
            // The length is stored in bits, low byte first. For a 3-byte message that is 24,
            // giving 0x18 followed by seven zero bytes.
            ulong bitLength = (ulong)(byteLen * 8);
            byte length1 = (byte)(bitLength & 0xff);
            byte length2 = (byte)((bitLength >> 8) & 0xff);
            byte length3 = (byte)((bitLength >> 16) & 0xff);
            byte length4 = (byte)((bitLength >> 24) & 0xff);
            byte length5 = (byte)((bitLength >> 32) & 0xff);
            byte length6 = (byte)((bitLength >> 40) & 0xff);
            byte length7 = (byte)((bitLength >> 48) & 0xff);
            byte length8 = (byte)(bitLength >> 56);
            arrayList.Add(length1);
            arrayList.Add(length2);
            arrayList.Add(length3);
            arrayList.Add(length4);
            arrayList.Add(length5);
            arrayList.Add(length6);
            arrayList.Add(length7);
            arrayList.Add(length8);
            byte[] result = (byte[])arrayList.ToArray(typeof(byte));
            uint[] words = new uint[totalLen / 4];
            // Each group of four bytes forms one word with the first byte lowest. For example,
            // bytes 0x61 0x62 0x63 0x80 become 0x80636261.
            for (long i1 = 0, i2 = 0; i1 < totalLen; i2++, i1 += 4)
            {
                words[i2] = (uint)(result[i1] + (result[i1 + 1] << 8) + (result[i1 + 2] << 16) + (result[i1 + 3] << 24));
            }
            return words;
        }

        /// <summary>
        /// Runs 64 steps over each 16-word block in turn. Round one reads words in order; rounds
        /// two to four start at indices 1, 5 and 0 and step by 5, 3 and 7 modulo 16. Each block's
        /// result is added into the static chaining words. The input length must be a multiple of
        /// 16, which GetPaddingWords provides.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static uint[] WordToResult(uint[] input)
        {
            uint[] result;

            int num = 0;
            uint a, b, c, d;
            for (; num < input.Length; num += 0x10)
            {

                // Each block starts from the chaining words as the previous block left them, which
                // is what links the blocks together.
                a = _A;
                b = _B;
                c = _C;
                d = _D;
                FF(ref a, b, c, d, input[num + 0], 7, (uint)0xd76aa478);
                FF(ref d, a, b, c, input[num + 1], 12, (uint)0xe8c7b756);
                FF(ref c, d, a, b, input[num + 2], 17, (uint)0x242070db);
                FF(ref b, c, d, a, input[num + 3], 22, (uint)0xc1bdceee);
                FF(ref a, b, c, d, input[num + 4], 7, (uint)0xf57c0faf);
                FF(ref d, a, b, c, input[num + 5], 12, (uint)0x4787c62a);
                FF(ref c, d, a, b, input[num + 6], 17, (uint)0xa8304613);
                FF(ref b, c, d, a, input[num + 7], 22, (uint)0xfd469501);
                FF(ref a, b, c, d, input[num + 8], 7, (uint)0x698098d8);
                FF(ref d, a, b, c, input[num + 9], 12, (uint)0x8b44f7af);
                FF(ref c, d, a, b, input[num + 10], 17, (uint)0xffff5bb1);
                FF(ref b, c, d, a, input[num + 11], 22, (uint)0x895cd7be);
                FF(ref a, b, c, d, input[num + 12], 7, (uint)0x6b901122);
                FF(ref d, a, b, c, input[num + 13], 12, (uint)0xfd987193);
                FF(ref c, d, a, b, input[num + 14], 17, (uint)0xa679438e);
                FF(ref b, c, d, a, input[num + 15], 22, (uint)0x49b40821);
                GG(ref a, b, c, d, input[num + 1], 5, (uint)0xf61e2562);
                GG(ref d, a, b, c, input[num + 6], 9, (uint)0xc040b340);
                GG(ref c, d, a, b, input[num + 11], 14, (uint)0x265e5a51);
                GG(ref b, c, d, a, input[num + 0], 20, (uint)0xe9b6c7aa);
                GG(ref a, b, c, d, input[num + 5], 5, (uint)0xd62f105d);
                GG(ref d, a, b, c, input[num + 10], 9, (uint)0x02441453);
                GG(ref c, d, a, b, input[num + 15], 14, (uint)0xd8a1e681);
                GG(ref b, c, d, a, input[num + 4], 20, (uint)0xe7d3fbc8);
                GG(ref a, b, c, d, input[num + 9], 5, (uint)0x21e1cde6);
                GG(ref d, a, b, c, input[num + 14], 9, (uint)0xc33707d6);
                GG(ref c, d, a, b, input[num + 3], 14, (uint)0xf4d50d87);
                GG(ref b, c, d, a, input[num + 8], 20, (uint)0x455a14ed);
                GG(ref a, b, c, d, input[num + 13], 5, (uint)0xa9e3e905);
                GG(ref d, a, b, c, input[num + 2], 9, (uint)0xfcefa3f8);
                GG(ref c, d, a, b, input[num + 7], 14, (uint)0x676f02d9);
                GG(ref b, c, d, a, input[num + 12], 20, (uint)0x8d2a4c8a);
                HH(ref a, b, c, d, input[num + 5], 4, (uint)0xfffa3942);
                HH(ref d, a, b, c, input[num + 8], 11, (uint)0x8771f681);
                HH(ref c, d, a, b, input[num + 11], 16, (uint)0x6d9d6122);
                HH(ref b, c, d, a, input[num + 14], 23, (uint)0xfde5380c);
                HH(ref a, b, c, d, input[num + 1], 4, (uint)0xa4beea44);
                HH(ref d, a, b, c, input[num + 4], 11, (uint)0x4bdecfa9);
                HH(ref c, d, a, b, input[num + 7], 16, (uint)0xf6bb4b60);
                HH(ref b, c, d, a, input[num + 10], 23, (uint)0xbebfbc70);
                HH(ref a, b, c, d, input[num + 13], 4, (uint)0x289b7ec6);
                HH(ref d, a, b, c, input[num + 0], 11, (uint)0xeaa127fa);
                HH(ref c, d, a, b, input[num + 3], 16, (uint)0xd4ef3085);
                HH(ref b, c, d, a, input[num + 6], 23, (uint)0x04881d05);
                HH(ref a, b, c, d, input[num + 9], 4, (uint)0xd9d4d039);
                HH(ref d, a, b, c, input[num + 12], 11, (uint)0xe6db99e5);
                HH(ref c, d, a, b, input[num + 15], 16, (uint)0x1fa27cf8);
                HH(ref b, c, d, a, input[num + 2], 23, (uint)0xc4ac5665);
                II(ref a, b, c, d, input[num + 0], 6, (uint)0xf4292244);
                II(ref d, a, b, c, input[num + 7], 10, (uint)0x432aff97);
                II(ref c, d, a, b, input[num + 14], 15, (uint)0xab9423a7);
                II(ref b, c, d, a, input[num + 5], 21, (uint)0xfc93a039);
                II(ref a, b, c, d, input[num + 12], 6, (uint)0x655b59c3);
                II(ref d, a, b, c, input[num + 3], 10, (uint)0x8f0ccc92);
                II(ref c, d, a, b, input[num + 10], 15, (uint)0xffeff47d);
                II(ref b, c, d, a, input[num + 1], 21, (uint)0x85845dd1);
                II(ref a, b, c, d, input[num + 8], 6, (uint)0x6fa87e4f);
                II(ref d, a, b, c, input[num + 15], 10, (uint)0xfe2ce6e0);
                II(ref c, d, a, b, input[num + 6], 15, (uint)0xa3014314);
                II(ref b, c, d, a, input[num + 13], 21, (uint)0x4e0811a1);
                II(ref a, b, c, d, input[num + 4], 6, (uint)0xf7537e82);
                II(ref d, a, b, c, input[num + 11], 10, (uint)0xbd3af235);
                II(ref c, d, a, b, input[num + 2], 15, (uint)0x2ad7d2bb);
                II(ref b, c, d, a, input[num + 9], 21, (uint)0xeb86d391);

                // Wrapping addition of this block's result into the shared chaining state.
                _A += a;
                _B += b;
                _C += c;
                _D += d;
            }
            result = new uint[] { _A, _B, _C, _D };
            return result;
        }

        /// <summary>
        /// Full digest of a byte array: reset state, pad, compress, then write the four chaining
        /// words out low byte first, giving 16 bytes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static byte[] MyMD5Array(byte[] input)
        {
            Init();
            uint[] paddedWords = GetPaddingWords(input);
            uint[] result = WordToResult(paddedWords);

            byte[] byteResult = new byte[result.Length * 4];
            for (int i = 0, i1 = 0; i < result.Length; i++, i1 += 4)
            {
                byteResult[i1] = (byte)(result[i] & 0xff);
                byteResult[i1 + 1] = (byte)((result[i] >> 8) & 0xff);
                byteResult[i1 + 2] = (byte)((result[i] >> 16) & 0xff);
                byteResult[i1 + 3] = (byte)((result[i] >> 24) & 0xff);
            }

            return byteResult;
        }

        /// <summary>
        /// Formats each byte as two hex digits, in lower or upper case per the flag, so a 16-byte
        /// digest gives 32 characters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ArrayToHexString(byte[] array, bool uppercase)
        {
            string result = "";
            string format = "x2";
            if (uppercase)
            {
                format = "X2";
            }
            foreach (byte b in array)
            {
                result += b.ToString(format);
            }
            return result;
        }

        /// <summary>
        /// Each char is cast to a byte, so only the low 8 bits of each UTF-16 code unit are hashed.
        /// ASCII text hashes as its ASCII bytes, but U+4E2D is hashed as 0x2D, the same byte as
        /// '-'. Only the first eight hex digits, lowercased, are returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string MyMD5String(string message)
        {
            char[] charMessage = message.ToCharArray();
            byte[] array = new byte[charMessage.Length];
            for (int i = 0; i < charMessage.Length; i++)
            {
                array[i] = (byte)charMessage[i];
            }
            byte[] jiami = MyMD5Array(array);
            return ArrayToHexString(jiami, true).ToLower().Substring(0, 8);
        }

        /// <summary>
        /// Reads the file into a buffer sized from its length. It returns all 32 uppercase hex
        /// digits of the digest, unlike MyMD5String's eight-character prefix.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string MyMD5File(string fileName)
        {
            byte[] array = null;
            FileStream fs = null;
            try
            {
                fs = File.Open(fileName, FileMode.Open, FileAccess.Read);
                array = new byte[fs.Length];
                fs.Read(array, 0, (int)fs.Length);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            byte[] jiami = MyMD5Array(array);
            fs.Close();
            return ArrayToHexString(jiami, true);
        }

        /// <summary>
        /// Returns the same eight-character prefix that MyMD5String gives for the message.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string Test(string message)
        {
            return MyMD5String(message);
        }

        /// <summary>
        /// MyMD5String already returns exactly eight characters, so Substring(0, 8) leaves the
        /// value unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string MD5String(string message)
        {
            return MyMD5String(message).Substring(0, 8);
        }

        /// <summary>
        /// Concatenates the eight-character digests of eight fixed inputs into one 64-character
        /// string. Any change to the padding, rounds or starting values therefore shows up as a
        /// different summary.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string TestSuite()
        {
            string summary = "";
            summary += Test("");
            summary += Test("a");
            summary += Test("abc");
            summary += Test("test message");
            summary += Test("message digest");
            summary += Test("abcdefghijklmnopqrstuvwxyz");
            summary += Test("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789");
            summary += Test("1234567890123456789012345678901234567890123456789012345678901234567890");
            return summary;
        }
    }
}
