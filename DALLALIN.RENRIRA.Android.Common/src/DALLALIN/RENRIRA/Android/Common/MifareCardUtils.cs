/*
 * Helpers that wrap static Mwrf32 calls to open a reader port, find a card, read one block,
 * rewrite a card's 16 sectors, and close the port. ResetToEmptyCard and InitEmptyCard both begin
 * with a card search. For each sector they then load a key and authenticate before writing blocks,
 * which are addressed as sector * 4 + block. InitEmptyCard writes a tenant record into sector 0
 * block 1, and the card string into blocks 4 and 5 after AES encryption with a key parsed from a
 * 32-digit hex string. Read runs the inverse cipher over one block. Results are a status code,
 * where the code treats 0 as success, paired with a string.
 */
using System.Text;
using NLog;
using DALLALIN.RENRIRA.Android.Common.Utils;

namespace DALLALIN.RENRIRA.Android.Common;

/// <summary>
/// Every member is static and holds no state between calls. The port is opened through Init and
/// closed through Exit, and the other calls take an int handle.
/// </summary>
public class MifareCardUtils
{
    /// <summary>
    /// 初始化端口
    /// </summary>
    /// <param name="port"></param>
    /// <param name="baud"></param>
    /// <returns></returns>
    public static int Init(short port, int baud)
    {
        // Returns the rf_init result unchanged.
        return Mwrf32_Init(port, baud);
    }

    /// <summary>
    /// 获取读卡状态
    /// </summary>
    /// <param name="handle"></param>
    /// <returns></returns>
    public static int Status(int handle)
    {
        return Mwrf32_Status(handle);
    }

    /// <summary>
    /// 发声
    /// </summary>
    /// <param name="handle"></param>
    /// <param name="msec"></param>
    public static void Beep(int handle, int msec)
    {
         Mwrf32_Beep(handle, msec);
    }

    /// <summary>
    /// 寻卡
    /// </summary>
    /// <param name="handle"></param>
    /// <returns></returns>
    public static Tuple<int, string> Card(int handle)
    {
        // Returns the search status with the card number string, which is empty when no card is
        // found.
        return Mwrf32_Card(handle);
    }

    /// <summary>
    /// Reads and decrypts one block. See Mwrf32_Read for how mode, sector and block are used.
    /// </summary>
    public static Tuple<int, string> Read(int handle, int mode, int sector, int block) 
        => Mwrf32_Read(handle, mode, sector, block);

    public static int Halt(int handle)
    {
        return Mwrf32_Halt(handle);
    }

    public static int Exit(int handle)
    {
        return Mwrf32_Exit(handle);
    }

    /// <summary>
    /// Finds a card, then works through all 16 sectors. It writes the tenant record into sector 0
    /// block 1, zeroes sector 1 blocks 0–2, and passes six-byte 0xFF keys to rf_changeb3. No step
    /// after the card search returns early. Load, authentication and write results are dropped, and
    /// rf_changeb3 results only reach the log.
    /// </summary>
    public static Tuple<int, string> ResetToEmptyCard(int handle, string tenantId)
    {
        // Only a 0 status from the card search lets the reset go on. Anything else returns (-1,
        // message).
        int execNum = Mwrf32_Card(handle).Item1;
        if (execNum == 0)
        {
            // The key given to rf_load_key for every sector is null.
            byte[] lit = null;
            byte[] initBytes = new byte[16];
            for (int i = 0; i < 16; i++)
            {
                //加载密钥
                Mwrf32.rf_load_key(handle, 0, i, lit);

                //认证验证
                Mwrf32.rf_authentication(handle, 0, i);

                // j stops at 2, so block 3 of each sector is never written here. Only sector 0
                // block 1 and sector 1 blocks 0–2 (addresses 4, 5 and 6) get written.
                for (var j = 0; j < 3; j ++)
                {
                    byte[] rsdata = new byte[16];
                    if(i == 0 && j == 1)
                    {
                        byte[] data = new byte[16];
                        // Bytes 0–3 of the record are fixed at 1, 0, 0, 0.
                        data[0] = 1;
                        data[1] = 0;
                        data[2] = 0;
                        data[3] = 0; // 企业编码
                        // Padding makes short ids six characters, so "123" becomes "000123" and
                        // fills bytes 4–9. An id over 12 characters leaves too little room past
                        // byte 4, and Array.Copy throws.
                        tenantId = tenantId.PadLeft(6, '0');
                        var now = DateTime.Now;

                        string expiryDateString = now.ToString("yyMMdd"); // 当前日期
                        string tenantIdAndDate = tenantId;
                        // The copy length is the character count, which matches the byte count
                        // only when each character encodes to one byte.
                        Array.Copy(Encoding.Default.GetBytes(tenantIdAndDate), 0, data, 4, tenantIdAndDate.Length);

                        // The block address is 0 * 4 + 1 = 1.
                        Mwrf32.rf_write(handle, i * 4 + j, data);

                        // The read-back only feeds the log line that follows. Its status is not
                        // checked.
                        Mwrf32.rf_read(handle, i * 4 + j, rsdata);
                        LogManager.GetCurrentClassLogger().Info("read:" + Encoding.Default.GetString(rsdata));
                    }
                    else if(i==1)
                    {
                        // initBytes stays all zero, so blocks 4, 5 and 6 are cleared.
                        Mwrf32.rf_write(handle, i * 4 + j, initBytes);

                        rsdata = new byte[16];
                        Mwrf32.rf_read(handle, i * 4 + j, rsdata);
                        LogManager.GetCurrentClassLogger().Info("read:" + Encoding.Default.GetString(rsdata));
                    }

                }

                // These six 0xFF bytes are the same key InitEmptyCard loads before authenticating
                // each sector.
                byte[] keyA = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
                byte[] keyB = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
                // A non-zero result is logged but does not stop the loop over sectors.
                var is_write = Mwrf32.rf_changeb3(handle, i, keyA, 0, 0, 0, 1, 0, keyB);
                if (is_write != 0)
                {
                    LogManager.GetCurrentClassLogger().Info($"rf_changeb3 error!");
                }
                else
                {
                    LogManager.GetCurrentClassLogger().Info($"rf_changeb3 right!");
                }
            }  
        }
        else
        {
            return new Tuple<int, string>(-1, "寻卡失败");
        }
        // The card is searched again, so the caller gets that search's status and card number
        // rather than a fixed 0.
        return Mwrf32_Card(handle);
    }
    
    /// <summary>
    /// 将空卡初始化增加身份信息
    /// </summary>
    /// <param name="handle"></param>
    /// <param name="card"></param>
    /// <param name="tenantId"></param>
    /// <returns></returns>
    public static Tuple<int, string> InitEmptyCard(int handle, string card, string tenantId)
    {
        // Each sector is authenticated with six 0xFF bytes. A failed search, key load,
        // authentication or block write returns (-1, message) at once, and earlier sectors stay as
        // already written.
        int execNum = Mwrf32_Card(handle).Item1;
        if (execNum == 0)
        {
            byte[] key = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
            for (int i = 0; i < 16; i++)
            {
                //加载密钥
                if (Mwrf32.rf_load_key(handle, 0, i, key) != 0)
                    return new Tuple<int, string>(-1, "加载密钥失败");

                //认证验证
                if (Mwrf32.rf_authentication(handle, 0, i) != 0)
                    return new Tuple<int, string>(-1, "验证扇区密码失败");

                // j reaches 3, but only sector 0 block 1 and sector 1 blocks 0 and 1 (addresses 1,
                // 4 and 5) are written.
                for (var j = 0; j < 4; j ++)
                {
                 
                    if (i == 0 && j == 1)
                    {
                        byte[] data = new byte[16];
                        data[0] = 1;
                        data[1] = 0;
                        data[2] = 0;
                        data[3] = 0; // 企业编码
                        // This uses the same layout as the reset. Bytes 0–3 are 1, 0, 0, 0, the
                        // six-character tenant id fills bytes 4–9, and the remaining bytes stay 0.
                        tenantId = tenantId.PadLeft(6, '0');
                        var now = DateTime.Now;

                        string expiryDateString = now.ToString("yyMMdd"); // 当前日期
                        string tenantIdAndDate = tenantId;
                        Array.Copy(Encoding.Default.GetBytes(tenantIdAndDate), 0, data, 4, tenantIdAndDate.Length);

                        if (Mwrf32.rf_write(handle, i * 4 + j, data) != 0)
                            return new Tuple<int, string>(-1, "写卡失败");

                        var rsdata = new byte[16];
                        Mwrf32.rf_read(handle, i * 4 + j, rsdata);
                    }
                    if (i == 1)
                    {
                        // The card string is zero-padded to 32 bytes and split: block 4 gets bytes
                        // 0–15 and block 5 gets bytes 16–31. A card longer than 32 characters
                        // makes Array.Copy throw.
                        byte[] dataCard = Enumerable.Repeat((byte)0, 32).ToArray();
                        Array.Copy(Encoding.Default.GetBytes(card), 0, dataCard, 0, card.Length);
                        if (j == 0) // 前16
                        {

                            byte[] data = Enumerable.Repeat((byte)0, 16).ToArray();
                            Array.Copy(dataCard, 0, data, 0, 16);

                            // Nr = 32 / 8 = 4 is passed to ExpandKey. Nk = 4 + 6 = 10 selects
                            // element 10 of what Cipher returns, which is a 4×4 byte grid.
                            AesParser aes = new AesParser();
                            byte[] rst = aes.ParseKey("00000000000000000000000000000000");
                            int Nr = "00000000000000000000000000000000".Length / 8;
                            int Nk = Nr + 6;

                            var byteResult = Aes.ExpandKey(rst, Nr);

                            // The 16 bytes reach Cipher as uppercase hex text, passed through
                            // ByteArrayToHexString and then aes.ParseHexString.
                            var dataBytes = Aes.Cipher(aes.ParseHexString(ByteArrayToHexString(data)), byteResult, Nk)[Nk];

                            byte[] subData = new byte[16];

                            // The grid is flattened row by row, so dataBytes[1,2] lands at index 1
                            // * 4 + 2 = 6. Mwrf32_Read flattens its InvCipher output the same way.
                            for (int x = 0; x < 4; x++)
                            {
                                for (int y = 0; y < 4; y++)
                                {
                                    subData[x * 4 + y] = dataBytes[x, y]; // 确保使用正确的顺序
                                }
                            }

                            StringBuilder sb1 = new StringBuilder();
                            for (int x = 0; x < 4; x++)
                            {
                                // 对于每一行
                                byte lsb = dataBytes[x, 0];
                                for (int y = 0; y < 4; y++)
                                {
                                    // 对于每列
                                    byte b = dataBytes[x, y];
                                    sb1.Append(b.ToString("X2"));
                                }

                            }


                            // This string walks the grid column by column instead: x = 1 reads
                            // [1,0] and x = 4 reads [0,1].
                            string result = "";
                            for (int x = 0; x < 16; x++)
                            {
                                result += dataBytes[x % 4, x / 4].ToString("X2");
                            }

                            // Success depends only on the write status. The read-back into
                            // dataCheck is not inspected.
                            if (Mwrf32.rf_write(handle, i * 4 + j, subData) != 0)
                                return new Tuple<int, string>(-1, "写卡失败");
                            byte[] dataCheck = new byte[16];
                            Mwrf32.rf_read(handle, i * 4 + j, dataCheck);
                        }
                        if (j == 1) // 后16
                        {
                            byte[] data = Enumerable.Repeat((byte)0, 16).ToArray();
                            // The same steps as block 4 run here, applied to bytes 16–31 of the
                            // card buffer.
                            Array.Copy(dataCard, 16, data, 0, 16);

                            AesParser aes = new AesParser();
                            byte[] rst = aes.ParseKey("00000000000000000000000000000000");
                            int Nr = "00000000000000000000000000000000".Length / 8;
                            int Nk = Nr + 6;

                            var byteResult = Aes.ExpandKey(rst, Nr);

                            var dataBytes = Aes.Cipher(aes.ParseHexString(ByteArrayToHexString(data)), byteResult, Nk)[Nk];

                            byte[] subData = new byte[16];

                            for (int x = 0; x < 4; x++)
                            {
                                for (int y = 0; y < 4; y++)
                                {
                                    subData[x * 4 + y] = dataBytes[x, y]; // 确保使用正确的顺序
                                }
                            }

                            string result = "";
                            for (int x = 0; x < 16; x++)
                            {
                                result += dataBytes[x % 4, x / 4].ToString("X2");
                            }

                            if (Mwrf32.rf_write(handle, i * 4 + j, subData) != 0)
                                return new Tuple<int, string>(-1, "写卡失败");
                            byte[] dataCheck = new byte[16];
                            Mwrf32.rf_read(handle, i * 4 + j, dataCheck);
                        }
                    }
                }

                // 写入控制数据
                Mwrf32.rf_changeb3(handle, i, null, 0, 0, 0, 1, 0, null);
            }
        }
        else
        {
            return new Tuple<int, string>(-1, "寻卡失败");
        }
        // A fresh search supplies the returned status and card number.
        return Mwrf32_Card(handle);
    }

    /// <summary>
    /// 获取卡片序列号
    /// </summary>
    /// <param name="handle"></param>
    /// <returns></returns>
    public static string GetSnr(int handle)
    {
        // rf_card fills five bytes, so a successful call returns 10 hex digits. Any non-zero
        // status gives an empty string.
        byte[] snr = new byte[5];
        int i = Mwrf32.rf_card(handle, 1, snr);
        if (i == 0)
        {
            LogManager.GetCurrentClassLogger().Info(ByteArrayToHexString(snr));
            return ByteArrayToHexString(snr);
        }
        return "";
    }

    #region 卡片状态相关

    private static int Mwrf32_Init(short port, int baud)
    {
        return Mwrf32.rf_init(port, baud);
    }

    private static int Mwrf32_Status(int handle)
    {
        // The text written into the 30-byte buffer is discarded, and only the status code is
        // returned.
        byte[] version = new byte[30];
        return Mwrf32.rf_get_status(handle, version);
    }

    public static string GetVersion(int handle)
    {
        byte[] version = new byte[30];
        // The status is ignored and all 30 bytes are decoded, so unused zero bytes become \0
        // characters in the result.
        var status = Mwrf32.rf_get_status(handle, version);
        return Encoding.Default.GetString(version);
    }

    #endregion

    #region 卡片操作相关

    private static void Mwrf32_Beep(int handle, int msec)
    {
        Mwrf32.rf_beep(handle, msec);
    }

    private static Tuple<int, string> Mwrf32_Card(int handle)
    {
        byte[] snr = new byte[5];
        var i = Mwrf32.rf_card(handle, 1, snr);
        if (i == 0)
        {
            // hex_a fills 8 bytes from the first 4 serial bytes. Those 8 bytes, decoded with
            // Encoding.Default, are the card number string.
            byte[] cardno = new byte[8];
            Mwrf32.hex_a(snr, cardno, 4);
            LogManager.GetCurrentClassLogger().Debug("检测到会员卡:" + Encoding.Default.GetString(cardno));

            return new Tuple<int, string>(i, Encoding.Default.GetString(cardno));
        }
        else
            return new Tuple<int, string>(i, string.Empty);
    }

    private static Tuple<int, string> Mwrf32_Read(int handle, int mode, int sector, int block)
    {
        // The key is loaded with the caller's mode and a null key, but authentication always
        // passes 0. Each failing stage returns its own status with an empty string.
        var i = Mwrf32.rf_load_key(handle, mode, sector, null);
        if (i == 0)
        {
            i = Mwrf32.rf_authentication(handle, 0, sector);
            if (i == 0)
            {
                byte[] buff = new byte[16];
                i = Mwrf32.rf_read(handle, sector * 4 + block, buff);
                if (i == 0)
                {
                    string hex = "";
                    foreach (byte b in buff)
                    {
                      
                        hex += b.ToString("X2");
                    }

                    // This uses the same key string, Nr = 4 and Nk = 10 that InitEmptyCard uses to
                    // encrypt, but calls InvCipher.
                    AesParser aes = new AesParser();
                    byte[] rst = aes.ParseKey("00000000000000000000000000000000");
                    int Nr = "00000000000000000000000000000000".Length / 8;
                    int Nk = Nr + 6;

                    var byteResult = Aes.ExpandKey(rst, Nr);

                    var dataBytes = Aes.InvCipher(aes.ParseHexString(ByteArrayToHexString(buff)), byteResult, Nk)[Nk];

                    byte[] subData = new byte[16];

                    for (int x = 0; x < 4; x++)
                    {
                        for (int y = 0; y < 4; y++)
                        {
                            subData[x * 4 + y] = dataBytes[x, y]; // 确保使用正确的顺序
                        }
                    }
                    // Each byte becomes one ASCII character. Zero padding comes back as \0
                    // characters and is not trimmed.
                    return new Tuple<int, string>(i, new string(new ASCIIEncoding().GetChars(subData)));
                }
                LogManager.GetCurrentClassLogger().Debug("读取卡数据失败!", sector);
                return new Tuple<int, string>(i, string.Empty);
            }

            LogManager.GetCurrentClassLogger().Debug("验证{0}扇区密码失败!", sector);
            return new Tuple<int, string>(i, string.Empty);
        }

        LogManager.GetCurrentClassLogger().Debug("加载密钥失败!");
        return new Tuple<int, string>(i, string.Empty);
    }

    private static int Mwrf32_Halt(int handle)
    {
        return Mwrf32.rf_halt(handle);
    }

    private static int Mwrf32_Exit(int handle)
    {
        return Mwrf32.rf_exit(handle);
    }

    #endregion

    #region 公共方法

    /// <summary>
    /// 字节数组转成十六进制字符串
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static string ByteArrayToHexString(byte[] data)
    {
        // Each byte becomes two uppercase hex digits, for example 0x0A → "a" → "0a" → "0A".
        StringBuilder sb = new StringBuilder(data.Length * 3);
        foreach (byte b in data)
        {
            sb.Append(Convert.ToString(b, 16).PadLeft(2, '0'));
        }
        return sb.ToString().ToUpper();
    }

    /// <summary>
    /// 十六进制字符串转成字节数组
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    private static byte[] HexStringToByteArray(string s)
    {
        // Spaces are removed first, so "0A 1B" yields {0x0A, 0x1B}. An odd digit count makes the
        // last Substring throw.
        s = s.Replace(" ", "");
        byte[] buffer = new byte[s.Length / 2];
        for (int i = 0; i < s.Length; i += 2)
            buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
        return buffer;
    }

    #endregion
}
