/*
 * XOR-masks 32-bit values with a key. Since ~(~v ^ k) equals v ^ k, one call masks and a second
 * call with the same key unmasks: 5 with key 3 gives 6, and 6 with key 3 gives 5.
 */
using System;
namespace Encrypted
{
    public static class Utils
    {
        private static MiscUtils.Union32Bit m_Converter;

        public static Int32 CipherValue(Int32 val, UInt32 key)
        {
            var uintval = (UInt32)val;
            return (Int32)~(~uintval ^ key);
        }

        public static UInt32 CipherValue(UInt32 val, UInt32 key)
        {
            return ~(~val ^ key);
        }

        public static UInt32 EncipherFloat(Single val, UInt32 key)
        {
            // Masks the float's raw bit pattern, not its numeric value, through the one static
            // m_Converter shared by every call.
            m_Converter.F32 = val;
            return CipherValue(m_Converter.U32, key);
        }

        public static Single DecipherFloat(UInt32 val, UInt32 key)
        {
            m_Converter.U32 = CipherValue(val, key);
            return m_Converter.F32;
        }
    }
}
