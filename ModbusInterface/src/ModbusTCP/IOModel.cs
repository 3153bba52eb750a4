/*
 * Holds the Modbus point tables and the conversions behind them. Each IOModel keeps the last value
 * written through a typed property and re-encodes it into Registers, the big-endian words that the
 * Modbus server serves from IOAddress upward. RealTimeValueClass loads four tables from XML the
 * first time it is used. FunctionHelper turns hex text read from a PLC into signed or unsigned
 * integers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;

namespace ModbusTCP.DTC
{
    /// <summary>
    /// Modbus 表中的一个点：位或从 IOAddress 开始的寄存器。写入哪个值，就以该值的类型占用寄存器：
    /// StringValue 两个字符一个寄存器，Int16Value 一个，IntValue 和 FloatValue(IEEE 754)两个，高字在前。
    /// </summary>
    public class IOModel
    {
        public string Title { get; set; }
        public string IOAddress { get; set; }
        public bool BitValue { get; set; }

        /// <summary>
        /// Starts as one zero word; each typed setter replaces it, so the latest write decides the
        /// width.
        /// </summary>
        internal ushort[] Registers = new ushort[] { 0 };

        private string stringValue = string.Empty;
        public string StringValue
        {
            get { return stringValue; }
            set
            {
                stringValue = value;
                // Pads with spaces, keeps the first two characters and stores only the low byte of
                // each in a single register: AB gives 0x4142, A gives 0x4120 and null gives
                // 0x2020.
                string text = (value + "  ").Substring(0, 2);
                Registers = new ushort[] { (ushort)((text[0] & 0xFF) << 8 | text[1] & 0xFF) };
            }
        }

        private short int16Value;
        public short Int16Value
        {
            get { return int16Value; }
            set
            {
                int16Value = value;
                Registers = new ushort[] { (ushort)value };
            }
        }

        private int intValue;
        public int IntValue
        {
            get { return intValue; }
            set
            {
                intValue = value;
                // High word first: 0x00012345 gives {0x0001, 0x2345}.
                Registers = new ushort[] { (ushort)(value >> 16), (ushort)value };
            }
        }

        private float floatValue;
        public float FloatValue
        {
            get { return floatValue; }
            set
            {
                floatValue = value;
                // Uses the raw IEEE 754 bits: 1.0f is 0x3F800000, giving {0x3F80, 0x0000}.
                int bits = BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
                Registers = new ushort[] { (ushort)(bits >> 16), (ushort)bits };
            }
        }
    }

    /// <summary>
    /// Modbus 服务的四张表，由程序目录下 XML\ModbusIO.xml 的 IOGroup(Name 为功能码 01/02/03/04)载入
    /// </summary>
    public static class RealTimeValueClass
    {
        /// <summary>
        /// Static initialisers run on first use, so a missing or unreadable file surfaces as a
        /// TypeInitializationException.
        /// </summary>
        public static BindingList<IOModel> blCoilStatus = Load("01");
        public static BindingList<IOModel> blInputStatus = Load("02");
        public static BindingList<IOModel> blHoldingReg = Load("03");
        public static BindingList<IOModel> blInputReg = Load("04");

        private static BindingList<IOModel> Load(string functionCode)
        {
            BindingList<IOModel> table = new BindingList<IOModel>();
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XML", "ModbusIO.xml"));
            // Addresses stay as text here; the server parses them as decimal numbers.
            foreach (XmlElement address in doc.SelectNodes("/Root/IOGroup[@Name='" + functionCode + "']/Address"))
            {
                table.Add(new IOModel { Title = address.GetAttribute("IOName"), IOAddress = address.GetAttribute("IOAddress") });
            }
            return table;
        }
    }

    /// <summary>
    /// 数值转换
    /// </summary>
    public class FunctionHelper
    {
        private static readonly FunctionHelper ins = new FunctionHelper();

        public static FunctionHelper GetIns()
        {
            return ins;
        }

        /// <summary>
        /// 十六进制文本转为整数；signed 时按文本的位数(4 位为 16 位，8 位为 32 位)取补码
        /// </summary>
        public int Convert16To10(string hexText, bool signed)
        {
            long value = Convert.ToInt64(hexText, 16);
            int bits = hexText.Length * 4;
            // For example, FFFF read as signed is 65535 - 65536 = -1 and read as unsigned is
            // 65535; text with 16 digits skips the adjustment.
            if (signed && bits < 64 && value >= 1L << (bits - 1))
            {
                value -= 1L << bits;
            }
            return (int)value;
        }
    }
}
