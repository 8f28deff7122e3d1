/*
 * Holds Int32, UInt32 and Single values only in XOR-masked form: each wrapper asks its
 * ICipherProvider for a 32-bit key on every write and every read, and passes the value through
 * Utils. A CipherProvider fixes one key at construction, either the one given or one made by
 * mixing a constant with MiscUtils.SysRandom. FuncCipherProvider calls a delegate for the key each
 * time. Reading gives back the written value only while the provider returns the same key it
 * returned at the write.
 */
using System;
namespace Encrypted
{
    class CipherProvider : ICipherProvider
    {
        private readonly UInt32 m_Cipher;

        public CipherProvider()
        {
            // Each instance gets its own random key, so two wrappers holding equal values usually
            // store different bits.
            m_Cipher = (UInt32)(-1113208477 ^ MiscUtils.SysRandom.Next());
        }

        public CipherProvider(UInt32 cipher)
        {
            m_Cipher = cipher;
        }

        public UInt32 GetCipher()
        {
            return m_Cipher;
        }
    }

    class FuncCipherProvider : ICipherProvider
    {
        private readonly GetCipherFunc m_Func;

        public FuncCipherProvider(GetCipherFunc func)
        {
            m_Func = func;
        }

        public UInt32 GetCipher()
        {
            // The delegate runs on every call, so if its result changes, Value decodes the same
            // stored bits differently.
            return m_Func();
        }
    }

    public class Int
    {
        private Int32 m_EncValue;
        private ICipherProvider m_Provider;

        public Int(Int32 val = 0) : this(new CipherProvider(), val)
        {
        }

        public Int(GetCipherFunc func, Int32 val = 0) : this(new FuncCipherProvider(func), val)
        {
        }

        public Int(ICipherProvider provider, Int32 val = 0)
        {
            m_Provider = provider;
            // Goes through the setter so that even the initial value is stored masked.
            Value = val;
        }

        public Int32 Value
        {
            // Decoding reuses CipherValue, which undoes itself when given the same key.
            get { return Utils.CipherValue(m_EncValue, m_Provider.GetCipher()); }

            set { m_EncValue = Utils.CipherValue(value, m_Provider.GetCipher()); }
        }
    }

    public class UInt
    {
        private UInt32 m_EncValue;
        private ICipherProvider m_Provider;

        public UInt(UInt32 val = 0) : this(new CipherProvider(), val)
        {
        }

        public UInt(GetCipherFunc func, UInt32 val = 0) : this(new FuncCipherProvider(func), val)
        {
        }

        public UInt(ICipherProvider provider, UInt32 val = 0)
        {
            m_Provider = provider;
            Value = val;
        }

        public UInt32 Value
        {
            get { return Utils.CipherValue(m_EncValue, m_Provider.GetCipher()); }

            set { m_EncValue = Utils.CipherValue(value, m_Provider.GetCipher()); }
        }
    }

    public class Float
    {
        private UInt32 m_EncValue;
        private ICipherProvider m_Provider;

        public Float(Single val = 0f) : this(new CipherProvider(), val)
        {
        }

        public Float(GetCipherFunc func, Single val = 0f) : this(new FuncCipherProvider(func), val)
        {
        }

        public Float(ICipherProvider provider, Single val = 0f)
        {
            m_Provider = provider;
            Value = val;
        }

        public Single Value
        {
            get { return Utils.DecipherFloat(m_EncValue, m_Provider.GetCipher()); }

            set { m_EncValue = Utils.EncipherFloat(value, m_Provider.GetCipher()); }
        }
    }
}
