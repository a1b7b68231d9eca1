// Stand-in for PCSC.Iso7816 (pcsc-sharp): ISO 7816-4 command and response APDUs.
using System;
using System.Linq;

namespace PCSC.Iso7816
{
    public enum IsoCase
    {
        Case1 = 0,
        Case2Short = 1
    }

    public enum InstructionCode : byte
    {
        GetData = 0xCA
    }

    public class CommandApdu
    {
        public CommandApdu(IsoCase isoCase, SCardProtocol protocol)
        {
            Case = isoCase;
            Protocol = protocol;
        }

        public IsoCase Case { get; }

        public SCardProtocol Protocol { get; }

        public byte CLA { get; set; }

        public InstructionCode Instruction { get; set; }

        public byte P1 { get; set; }

        public byte P2 { get; set; }

        public int Le { get; set; }

        public byte[] ToArray()
        {
            var header = new[] { CLA, (byte)Instruction, P1, P2 };
            return Case == IsoCase.Case1 ? header : header.Concat(new[] { (byte)Le }).ToArray();
        }
    }

    public class ResponseApdu
    {
        private readonly byte[] response;

        public ResponseApdu(byte[] response, IsoCase isoCase, SCardProtocol protocol)
        {
            this.response = response ?? throw new ArgumentNullException(nameof(response));
        }

        public bool HasData => response.Length > 2;

        public byte[] GetData() => response.Take(response.Length - 2).ToArray();
    }
}
