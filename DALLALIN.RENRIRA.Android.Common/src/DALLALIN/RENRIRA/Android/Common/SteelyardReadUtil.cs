/*
 * Reads one frame from a scale's byte stream, with one reader per scale model. Each reader pulls
 * single bytes with ReadByte into a buffer. For most models a model-specific terminator byte marks
 * the frame end: the buffer is returned if its length matches that model's frame size, otherwise
 * it is cleared and reading resumes with the next byte. Every reader stops at end of stream,
 * returning whatever has been gathered, possibly nothing, and also stops once the buffer holds
 * maxArray bytes. DHACSReader, YTReader and ADSPReader use byte pairs or header bytes instead of,
 * or as well as, a lone terminator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DALLALIN.RENRIRA.Android.Common
{
    public static class SteelyardReadUtil
    {
        /// <summary>
        /// A mismatched frame clears the buffer, so this cap is reached only when 128 bytes arrive
        /// with no accepted terminator; those 128 bytes are then returned as they are.
        /// </summary>
        private const int maxArray = 128;
        //处理DH普通秤台
        public static byte[] DHReader(Stream inStream)
        {
            // Frames are 22 bytes ending in byte 13. A 13 at any other count discards what was
            // read, so a read that starts mid-frame resynchronizes: joining 5 bytes in, the first
            // 13 arrives at count 17, the buffer clears, and the next full 22-byte frame is
            // returned.
            List<byte> bList = new List<byte>();
            while (bList.Count < maxArray)
            {
                int recIn = inStream.ReadByte();
                if (recIn == -1)
                {
                    break;
                }
                bList.Add((byte)recIn);
                if (recIn == 13)
                {
                    if (bList.Count == 22)
                    {
                        break;
                    }
                    else
                    {
                        bList.Clear();
                    }
                }
            }
            return bList.ToArray();
        }
        //处理DBASCG秤台
        public static byte[] DBASCGReader(Stream inStream)
        {
            // Same scheme as DHReader, with 8-byte frames ending in byte 13.
            List<byte> bList = new List<byte>();
            while (bList.Count < maxArray)
            {
                int recIn = inStream.ReadByte();
                if (recIn == -1)
                {
                    break;
                }
                bList.Add((byte)recIn);
                if (recIn == 13)
                {
                    if (bList.Count == 8)
                    {
                        break;
                    }
                    else
                    {
                        bList.Clear();
                    }
                }
            }
            return bList.ToArray();
        }
        //处理DHACS秤台
        public static byte[] DHACSReader(Stream inStream)
        {
            // Frames end with the byte pair 'K' 'G' and must be 11 bytes long.
            List<byte> bList = new List<byte>();
            while (bList.Count < maxArray)
            {
                int recIn = inStream.ReadByte();
                if (recIn == -1)
                {
                    break;
                }
                // A 'G' enters the buffer only right after a 'K'; any other 'G' is dropped, and
                // since LastOrDefault gives 0 on an empty buffer, a leading 'G' is dropped too.
                if (recIn == (int)'G')
                {
                    if (bList.LastOrDefault() == (byte)'K')
                    {
                        bList.Add((byte)recIn);
                        // Ten bytes ending in 'K' plus this 'G' make 11 and end the read; any
                        // other length clears and waits for the next pair.
                        if (bList.Count == 11)
                        {
                            break;
                        }
                        else
                        {
                            bList.Clear();
                        }
                    }
                }
                else
                {
                    bList.Add((byte)recIn);
                }
            }
            return bList.ToArray();
        }
        //处理DH的DB的RS-485系统，电脑客户端可以通过串口读取
        public static byte[] DHDBReader(Stream inStream)
        {
            // Same scheme with 13-byte frames that end in byte 10.
            List<byte> bList = new List<byte>();
            while (bList.Count < maxArray)
            {
                int recIn = inStream.ReadByte();
                if (recIn == -1)
                {
                    break;
                }
                bList.Add((byte)recIn);
                if (recIn == 10)
                {
                    if (bList.Count == 13)
                    {
                        break;
                    }
                    else
                    {
                        bList.Clear();
                    }
                }
            }
            return bList.ToArray();
        }
        //处理shinko ps1x
        public static byte[] PS1XReader(Stream inStream)
        {
            // 15-byte frames ending in byte 4; PBXReader applies the identical rule.
            List<byte> bList = new List<byte>();
            while (bList.Count < maxArray)
            {
                int recIn = inStream.ReadByte();
                if (recIn == -1)
                {
                    break;
                }
                bList.Add((byte)recIn);
                if (recIn == 4)
                {
                    if (bList.Count == 15)
                    {
                        break;
                    }
                    else
                    {
                        bList.Clear();
                    }
                }
            }
            return bList.ToArray();
        }
        //处理shinko pbx
        public static byte[] PBXReader(Stream inStream)
        {
            List<byte> bList = new List<byte>();
            while (bList.Count < maxArray)
            {
                int recIn = inStream.ReadByte();
                if (recIn == -1)
                {
                    break;
                }
                bList.Add((byte)recIn);
                if (recIn == 4)
                {
                    if (bList.Count == 15)
                    {
                        break;
                    }
                    else
                    {
                        bList.Clear();
                    }
                }
            }
            return bList.ToArray();
        }
        //处理CASPRPLUS404
        public static byte[] CasPRPLUS404Reader(Stream inStream)
        {
            // 25-byte frames ending in byte 13.
            List<byte> bList = new List<byte>();
            while (bList.Count < maxArray)
            {
                int recIn = inStream.ReadByte();
                if (recIn == -1)
                {
                    break;
                }
                bList.Add((byte)recIn);
                if (recIn == 13)
                {
                    if (bList.Count == 25)
                    {
                        break;
                    }
                    else
                    {
                        bList.Clear();
                    }
                }
            }
            return bList.ToArray();
        }

        //处理CASPRPLUS216
        public static byte[] CasPRPLUS216Reader(Stream inStream)
        {
            // 7-byte frames ending in byte 13.
            List<byte> bList = new List<byte>();
            while (bList.Count < maxArray)
            {
                int recIn = inStream.ReadByte();
                if (recIn == -1)
                {
                    break;
                }
                bList.Add((byte)recIn);
                if (recIn == 13)
                {
                    if (bList.Count == 7)
                    {
                        break;
                    }
                    else
                    {
                        bList.Clear();
                    }
                }
            }
            return bList.ToArray();
        }

        //处理YT秤台
        public static byte[] YTReader(Stream inStream)
        {
            // Frames are 10 bytes opening with 0x55 0xAA and have no terminator; the loop runs
            // until the buffer holds exactly that header and length.
            List<byte> bList = new List<byte>();
            do
            {
                if (bList.Count >= maxArray)
                {
                    break;
                }
                int recIn = inStream.ReadByte();
                if (recIn == -1)
                {
                    break;
                }
                bList.Add((byte)recIn);
                // When a second byte is not 0xAA, the first byte is dropped so the new byte can
                // serve as a start. Example: 0x55 0x55 0xAA leaves [0x55] after the second byte,
                // then [0x55, 0xAA] after the third.
                if (bList.Count == 2 && bList[1] != (byte)0xAA)
                {
                    bList.RemoveAt(0);
                }
                // A buffer not opening with 0x55 is emptied; index 0 always exists here because a
                // byte was just added and RemoveAt leaves one.
                if (bList[0] != (byte)0x55)
                {
                    bList.Clear();
                }
            } while (bList.Count <= 1 || (bList[0] != (byte)0x55 || bList[1] != (byte)0xAA || bList.Count != 10));
            return bList.ToArray();
        }
        //处理ADSP秤台
        public static byte[] ADSPReader(Stream inStream)
        {
            // Two frame shapes are accepted: one opening with 0x74 is returned at 6 bytes, the
            // other ends in byte 4 and must total 26 bytes.
            List<byte> bList = new List<byte>();
            while (bList.Count < maxArray)
            {
                int recIn = inStream.ReadByte();
                if (recIn == -1)
                {
                    break;
                }
                // Byte 0x7e restarts the buffer and then becomes its first byte.
                if (recIn == 0x7e)
                {
                    bList.Clear();
                }
                bList.Add((byte)recIn);
                // This runs before the terminator test, so a buffer opening with 0x74 is returned
                // at its sixth byte even if that byte is 4.
                if (bList.FirstOrDefault() == 0x74 && bList.Count >= 6)
                {
                    break;
                }
                if (recIn == 4)
                {
                    if (bList.Count == 26)
                    {
                        break;
                    }
                    else
                    {
                        bList.Clear();
                    }
                }
            }
            return bList.ToArray();
        }
    }
}
