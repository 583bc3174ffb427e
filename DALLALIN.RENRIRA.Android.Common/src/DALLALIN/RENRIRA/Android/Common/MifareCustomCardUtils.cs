/*
 * These are the same reader helpers as MifareCardUtils, but sector keys come from the caller and
 * card data is written without encryption. ResetToEmptyCard authenticates each of the 16 sectors
 * with card_key_a, rewrites the tenant record, zeroes sector 1, and passes six 0xFF bytes as both
 * keys to rf_changeb3. InitEmptyCard authenticates with those same 0xFF bytes, writes the tenant
 * record and the plain card string into a chosen block, and passes card_key_a and card_key_b to
 * rf_changeb3. In either write path, a failed search, key load, authentication, block write or
 * rf_changeb3 call returns (-1, message) at once.
 */
using System.Text;
using NLog;
using DALLALIN.RENRIRA.Android.Common.Utils;

namespace DALLALIN.RENRIRA.Android.Common;

/// <summary>
/// Every member is static and holds no state between calls.
/// </summary>
public class MifareCustomCardUtils
{
    /// <summary>
    /// 初始化端口
    /// </summary>
    /// <param name="port"></param>
    /// <param name="baud"></param>
    /// <returns></returns>
    public static int Init(short port, int baud)
    {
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
        return Mwrf32_Card(handle);
    }

    /// <summary>
    /// card_key_a is loaded for the sector, and the block comes back as plain ASCII.
    /// </summary>
    public static Tuple<int, string> Read(int handle, int mode, int sector, int block, byte[] card_key_a)
        => Mwrf32_Read(handle, mode, sector, block, card_key_a);

    public static int Halt(int handle)
    {
        return Mwrf32_Halt(handle);
    }

    public static int Exit(int handle)
    {
        return Mwrf32_Exit(handle);
    }

    public static Tuple<int, string> ResetToEmptyCard(int handle, string tenantId, byte[] card_key_a)
    {
        int execNum = Mwrf32_Card(handle).Item1;
        if (execNum == 0)
        {
            // card_key_a is loaded for every sector. If one sector fails, the sectors before it
            // have already been rewritten when (-1, message) comes back.
            byte[] lit = card_key_a;
            byte[] initBytes = new byte[16];
            for (int i = 0; i < 16; i++)
            {
                //加载密钥
                if (Mwrf32.rf_load_key(handle, 0, i, lit) != 0)
                    return new Tuple<int, string>(-1, "加载密钥失败");

                //认证验证
                if (Mwrf32.rf_authentication(handle, 0, i) != 0)
                    return new Tuple<int, string>(-1, "验证扇区密码失败");

                // j stops at 2, so block 3 of each sector is never written here. Sector 1 blocks
                // 0–2 (addresses 4–6) are zeroed.
                for (var j = 0; j < 3; j++)
                {
                    byte[] rsdata = new byte[16];
                    if (i == 0 && j == 1)
                    {
                        byte[] data = new byte[16];
                        data[0] = 1;
                        data[1] = 0;
                        data[2] = 0;
                        data[3] = 0; // 企业编码
                        tenantId = tenantId.PadLeft(6, '0');

                        string expiryDateString = DateTime.Now.ToString("yyMMdd"); // 当前日期
                        // The record is the padded tenant id followed by six yyMMdd digits, 12
                        // characters filling bytes 4–15. An id longer than 6 characters overruns
                        // the 16-byte block, and Array.Copy throws.
                        string tenantIdAndDate = tenantId + expiryDateString;
                        Array.Copy(Encoding.Default.GetBytes(tenantIdAndDate), 0, data, 4, tenantIdAndDate.Length);

                        if (Mwrf32.rf_write(handle, i * 4 + j, data) != 0)
                            return new Tuple<int, string>(-1, "写入卡数据失败");

                        Mwrf32.rf_read(handle, i * 4 + j, rsdata);
                        LogManager.GetCurrentClassLogger().Info("read:" + Encoding.Default.GetString(rsdata));
                    }
                    else if (i == 1)
                    {
                        if (Mwrf32.rf_write(handle, i * 4 + j, initBytes) != 0)
                            return new Tuple<int, string>(-1, "写入卡数据失败");

                        rsdata = new byte[16];
                        Mwrf32.rf_read(handle, i * 4 + j, rsdata);
                        LogManager.GetCurrentClassLogger().Info("read:" + Encoding.Default.GetString(rsdata));
                    }

                }

                byte[] keyA = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
                byte[] keyB = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
                // Unlike MifareCardUtils, a non-zero result here stops the reset with (-1,
                // message).
                var is_write = Mwrf32.rf_changeb3(handle, i, keyA, 0, 0, 0, 1, 0, keyB);
                if (is_write != 0)
                {
                    LogManager.GetCurrentClassLogger().Info($"rf_changeb3 error!");
                    return new Tuple<int, string>(-1, "修改密钥失败");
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
        // A fresh search supplies the returned status and card number.
        return Mwrf32_Card(handle);
    }

    /// <summary>
    /// 将空卡初始化增加身份信息
    /// </summary>
    /// <param name="card_key_a"></param>
    /// <param name="card_key_b"></param>
    /// <param name="handle"></param>
    /// <param name="card"></param>
    /// <param name="tenantId"></param>
    /// <param name="targetSector"></param>
    /// <param name="targetBlock"></param>
    /// <returns></returns>
    public static Tuple<int, string> InitEmptyCard(byte[] card_key_a, byte[] card_key_b, int handle, string card, string tenantId,
                                                    int targetSector, int targetBlock)
    {
        // Every sector is opened with six 0xFF bytes, the keys ResetToEmptyCard passes to
        // rf_changeb3. Each sector then ends with card_key_a and card_key_b passed to rf_changeb3.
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

                // j reaches 3, so targetBlock can be 0–3. A targetSector outside 0–15 or a
                // targetBlock outside 0–3 means the card string is never written, and no error is
                // raised.
                for (var j = 0; j < 4; j++)
                {

                    if (i == 0 && j == 1)
                    {
                        byte[] data = new byte[16];
                        data[0] = 1;
                        data[1] = 0;
                        data[2] = 0;
                        data[3] = 0; // 企业编码
                        tenantId = tenantId.PadLeft(6, '0');

                        string expiryDateString = DateTime.Now.ToString("yyMMdd"); // 当前日期
                        string tenantIdAndDate = tenantId + expiryDateString;
                        Array.Copy(Encoding.Default.GetBytes(tenantIdAndDate), 0, data, 4, tenantIdAndDate.Length);

                        if (Mwrf32.rf_write(handle, i * 4 + j, data) != 0)
                            return new Tuple<int, string>(-1, "写入卡数据失败");

                        var rsdata = new byte[16];
                        Mwrf32.rf_read(handle, i * 4 + j, rsdata);
                    }
                    // When the target is sector 0 block 1, this write replaces the tenant record
                    // written just above.
                    if (i == targetSector && j == targetBlock)
                    {
                        // The card string is written as plain bytes, zero-padded to 16, and more
                        // than 16 characters makes Array.Copy throw. For example, targetSector 2
                        // with targetBlock 1 writes address 2 * 4 + 1 = 9.
                        byte[] dataCard = Enumerable.Repeat((byte)0, 16).ToArray();
                        Array.Copy(Encoding.Default.GetBytes(card), 0, dataCard, 0, card.Length);

                        if (Mwrf32.rf_write(handle, i * 4 + j, dataCard) != 0)
                            return new Tuple<int, string>(-1, "写入卡数据失败");
                        byte[] dataCheck = new byte[16];
                        Mwrf32.rf_read(handle, i * 4 + j, dataCheck);
                    }
                }


                // This runs for every sector, including sectors where no block was written.
                if (Mwrf32.rf_changeb3(handle, i, card_key_a, 0, 0, 0, 1, 0, card_key_b) != 0)
                    return new Tuple<int, string>(-1, "修改密钥失败");
            }
        }
        else
        {
            return new Tuple<int, string>(-1, "寻卡失败");
        }
        return Mwrf32_Card(handle);
    }

    /// <summary>
    /// 获取卡片序列号
    /// </summary>
    /// <param name="handle"></param>
    /// <returns></returns>
    public static string GetSnr(int handle)
    {
        // A successful call gives 10 hex digits from five bytes, and a failure gives an empty
        // string.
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
        byte[] version = new byte[30];
        return Mwrf32.rf_get_status(handle, version);
    }

    public static string GetVersion(int handle)
    {
        byte[] version = new byte[30];
        // The status is ignored and all 30 bytes are decoded, trailing zeros included.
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
            byte[] cardno = new byte[8];
            // hex_a fills 8 bytes from the first 4 serial bytes, and these become the card number
            // string.
            Mwrf32.hex_a(snr, cardno, 4);
            LogManager.GetCurrentClassLogger().Debug("检测到会员卡:" + Encoding.Default.GetString(cardno));

            return new Tuple<int, string>(i, Encoding.Default.GetString(cardno));
        }
        else
            return new Tuple<int, string>(i, string.Empty);
    }

    private static Tuple<int, string> Mwrf32_Read(int handle, int mode, int sector, int block, byte[] card_key_a)
    {
        // There is no decryption here: the 16 raw bytes are decoded as ASCII, with zero padding
        // kept as \0 characters. Authentication always passes mode 0, whatever mode loaded the
        // key.
        var i = Mwrf32.rf_load_key(handle, mode, sector, card_key_a);
        if (i == 0)
        {
            i = Mwrf32.rf_authentication(handle, 0, sector);
            if (i == 0)
            {
                byte[] buff = new byte[16];
                i = Mwrf32.rf_read(handle, sector * 4 + block, buff);
                if (i == 0)
                {
                    return new Tuple<int, string>(i, new ASCIIEncoding().GetString(buff));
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
        // Each byte becomes two uppercase hex digits, so 0x0A gives "0A".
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
        // Spaces are removed first. An odd digit count makes the last Substring throw.
        s = s.Replace(" ", "");
        byte[] buffer = new byte[s.Length / 2];
        for (int i = 0; i < s.Length; i += 2)
            buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
        return buffer;
    }

    #endregion
}
