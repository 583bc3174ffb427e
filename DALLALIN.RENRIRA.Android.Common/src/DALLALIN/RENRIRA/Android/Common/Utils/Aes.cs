/*
 * Implements AES block encryption and decryption step by step, so the state after every round can
 * be inspected. ExpandKey turns a key of nk four-byte words into the round-key schedule. Cipher
 * and InvCipher take one 16-byte block and that schedule, and store a copy of the 4x4 state after
 * the first key addition and after each round. Both substitution tables are computed once, when
 * the type loads.
 */
namespace DALLALIN.RENRIRA.Android.Common.Utils
{
    /// <summary>
    /// AES（FIPS-197）分步实现：ExpandKey(key, nk) 得到轮密钥字，Cipher/InvCipher(input, w, nr)
    /// 返回每一轮之后的 4x4 状态（state[行,列] = 字节[行 + 4*列]），下标 nr 为最终结果。
    /// </summary>
    public static class Aes
    {
        private static readonly byte[] Sbox = BuildSbox();
        /// <summary>
        /// Must stay after Sbox, because static initializers run in textual order and BuildInvSbox
        /// reads Sbox.
        /// </summary>
        private static readonly byte[] InvSbox = BuildInvSbox();

        public static byte[,] ExpandKey(byte[] key, int nk)
        {
            // An nk of 4, 6 or 8 gives 10, 12 or 14 rounds; nk = 4 yields 44 words. The key must
            // hold at least 4*nk bytes.
            int nr = nk + 6, words = 4 * (nr + 1);
            var w = new byte[words, 4];
            for (int i = 0; i < nk; i++)
                for (int j = 0; j < 4; j++) w[i, j] = key[4 * i + j];
            byte rcon = 1;
            for (int i = nk; i < words; i++)
            {
                var t = new[] { w[i - 1, 0], w[i - 1, 1], w[i - 1, 2], w[i - 1, 3] };
                if (i % nk == 0)
                {
                    // Every nk-th word rotates the previous word left by one byte, substitutes
                    // each byte, and XORs rcon into the first byte; rcon then doubles in GF(2^8):
                    // 1, 2, 4 … 0x80, 0x1B.
                    t = new[] { (byte)(Sbox[t[1]] ^ rcon), Sbox[t[2]], Sbox[t[3]], Sbox[t[0]] };
                    rcon = XTime(rcon);
                }
                else if (nk > 6 && i % nk == 4)
                {
                    // Keys longer than six words (nk = 8) also get a plain substitution halfway
                    // through each group.
                    for (int j = 0; j < 4; j++) t[j] = Sbox[t[j]];
                }
                for (int j = 0; j < 4; j++) w[i, j] = (byte)(w[i - nk, j] ^ t[j]);
            }
            return w;
        }

        public static byte[][,] Cipher(byte[] input, byte[,] w, int nr)
        {
            // Holds nr + 1 snapshots: index 0 after the first key addition, and index round after
            // that round. Only the first 16 input bytes are read.
            var states = new byte[nr + 1][,];
            var s = ToState(input);
            AddRoundKey(s, w, 0);
            states[0] = (byte[,])s.Clone();
            for (int round = 1; round <= nr; round++)
            {
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++) s[r, c] = Sbox[s[r, c]];
                ShiftRows(s, false);
                // Skipping MixColumns in the final round keeps this in step with InvCipher, which
                // also skips its last inverse mix.
                if (round != nr) MixColumns(s, false);
                AddRoundKey(s, w, round);
                states[round] = (byte[,])s.Clone();
            }
            return states;
        }

        public static byte[][,] InvCipher(byte[] input, byte[,] w, int nr)
        {
            var states = new byte[nr + 1][,];
            var s = ToState(input);
            // Walks the schedule backwards from the last round key, so w must come from ExpandKey
            // with the same key.
            AddRoundKey(s, w, nr);
            states[0] = (byte[,])s.Clone();
            for (int round = 1; round <= nr; round++)
            {
                ShiftRows(s, true);
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++) s[r, c] = InvSbox[s[r, c]];
                AddRoundKey(s, w, nr - round);
                // The inverse mix follows the round-key XOR here, the reverse of Cipher's order.
                if (round != nr) MixColumns(s, true);
                states[round] = (byte[,])s.Clone();
            }
            return states;
        }

        private static byte[,] ToState(byte[] input)
        {
            var s = new byte[4, 4];
            // Fills column-major: byte i lands at row i % 4, column i / 4, so byte 5 goes to
            // [1,1].
            for (int i = 0; i < 16; i++) s[i % 4, i / 4] = input[i];
            return s;
        }

        private static void AddRoundKey(byte[,] s, byte[,] w, int round)
        {
            for (int c = 0; c < 4; c++)
                for (int r = 0; r < 4; r++) s[r, c] ^= w[round * 4 + c, r];
        }

        private static void ShiftRows(byte[,] s, bool inverse)
        {
            var row = new byte[4];
            for (int r = 1; r < 4; r++)
            {
                // Row r rotates left by r positions; the inverse rotates it right by r.
                for (int c = 0; c < 4; c++) row[c] = s[r, inverse ? (c - r + 4) % 4 : (c + r) % 4];
                for (int c = 0; c < 4; c++) s[r, c] = row[c];
            }
        }

        private static void MixColumns(byte[,] s, bool inverse)
        {
            // Row r combines the column rotated by r with coefficients m[0..3], which forms the
            // circulant mixing matrix.
            var m = inverse ? new byte[] { 14, 11, 13, 9 } : new byte[] { 2, 3, 1, 1 };
            var col = new byte[4];
            for (int c = 0; c < 4; c++)
            {
                for (int r = 0; r < 4; r++) col[r] = s[r, c];
                for (int r = 0; r < 4; r++)
                    s[r, c] = (byte)(Mul(m[0], col[r]) ^ Mul(m[1], col[(r + 1) % 4]) ^ Mul(m[2], col[(r + 2) % 4]) ^ Mul(m[3], col[(r + 3) % 4]));
            }
        }

        /// <summary>
        /// Multiplies by x modulo the AES polynomial, so 0x80 becomes 0x1B.
        /// </summary>
        private static byte XTime(byte b) => (byte)((b << 1) ^ ((b & 0x80) != 0 ? 0x1B : 0));

        private static byte Mul(byte a, byte b)
        {
            byte p = 0;
            // Shift-and-add product: Mul(2, 3) XORs 2 and 4, giving 6.
            for (; b != 0; b >>= 1, a = XTime(a))
                if ((b & 1) != 0) p ^= a;
            return p;
        }

        private static byte[] BuildSbox()
        {
            var sbox = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                byte inv = 0;
                // Finds the multiplicative inverse by search; 0 has none and stays 0, so sbox[0]
                // becomes 0x63.
                if (i != 0)
                    for (int j = 1; j < 256; j++)
                        if (Mul((byte)i, (byte)j) == 1) { inv = (byte)j; break; }
                int x = inv, y = inv;
                // Affine step: the inverse is XORed with its four left rotations.
                for (int k = 0; k < 4; k++) { y = ((y << 1) | (y >> 7)) & 0xFF; x ^= y; }
                sbox[i] = (byte)(x ^ 0x63);
            }
            return sbox;
        }

        private static byte[] BuildInvSbox()
        {
            var inv = new byte[256];
            for (int i = 0; i < 256; i++) inv[Sbox[i]] = (byte)i;
            return inv;
        }
    }
}
