/*
 * One Intel HEX record of a firmware image: ":" then byte count, 16-bit address, record type,
 * data and checksum, all in hex pairs. CreateHexRecords parses the image text stored in the
 * database and throws FormatException on a line that is not a valid record, so an update stops
 * before the adapter's flash is erased. xor encodes the data for the upload protocol.
 */
using System;
using System.Collections.Generic;

namespace SelnoMex
{
    public class HexRecord
    {
        public int Address { get; private set; }
        public byte Type { get; private set; }
        public byte[] Data { get; private set; }

        public static HexRecord[] CreateHexRecords(string image)
        {
            List<HexRecord> records = new List<HexRecord>();
            foreach (string text in image.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string line = text.Trim();
                if (line.Length < 11 || line[0] != ':' || line.Length % 2 == 0)
                    throw new FormatException("Not a hex record: " + line);

                byte[] b = new byte[(line.Length - 1) / 2];
                byte sum = 0;
                for (int i = 0; i < b.Length; i++)
                {
                    b[i] = Convert.ToByte(line.Substring(1 + 2 * i, 2), 16);
                    sum += b[i];
                }
                if (b[0] != b.Length - 5 || sum != 0)
                    throw new FormatException("Bad length or checksum: " + line);

                byte[] data = new byte[b[0]];
                Array.Copy(b, 4, data, 0, data.Length);
                records.Add(new HexRecord { Address = (b[1] << 8) | b[2], Type = b[3], Data = data });
            }
            return records.ToArray();
        }

        /// <summary>
        /// Encodes the data with a rolling key: each byte is xored with the key, then the key
        /// grows by step. Returns the key for the next record.
        /// </summary>
        public byte xor(byte key, byte step)
        {
            for (int i = 0; i < Data.Length; i++)
            {
                Data[i] ^= key;
                key += step;
            }
            return key;
        }
    }
}
