/*
 * Encrypts a plaintext scoring xml with AES under a fixed key and IV, and decrypts such a file
 * back into an XmlDocument. The output of EncryptOfNcreScoringXmlFile is exactly what
 * DecryptOfNcreScoringXmlFile expects.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData;

namespace TALVEVEX.NCRE12Scoring.CommonUtils
{
    /// <summary>
    /// 评分文件的加密与解密：磁盘上的评分文件以 AES 加密，考生无法读取。
    /// </summary>
    public static class SysUtils
    {
        /// <summary>
        /// 32 bytes, so AES-256; both directions must use this same key.
        /// </summary>
        private static readonly byte[] ScoringKey =
        {
            0x07, 0x5B, 0x11, 0x0B, 0x5B, 0x00, 0x1A, 0x4E, 0x58, 0x02, 0x73, 0x77, 0x1D, 0x5D, 0x52, 0x44,
            0xD1, 0x17, 0xF2, 0x18, 0x72, 0xB1, 0x52, 0xF1, 0x20, 0x8C, 0x61, 0x83, 0x03, 0x60, 0xDB, 0x36
        };

        /// <summary>
        /// 16 bytes, one AES block.
        /// </summary>
        private static readonly byte[] ScoringIV =
        {
            0x53, 0x59, 0x4E, 0x45, 0x54, 0x4F, 0x52, 0x51, 0x42, 0x4D, 0x61, 0x72, 0x6B, 0x49, 0x56, 0x30
        };

        /// <summary>
        /// 把明文评分 xml 加密写到 destDir\destFileName
        /// </summary>
        public static void EncryptOfNcreScoringXmlFile(string file, string destDir, string destFileName)
        {
            var plain = File.ReadAllBytes(file);
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(ScoringKey, ScoringIV))
            {
                // Default PKCS7 padding rounds up to the next 16 bytes, always adding at least
                // one: 100 bytes become 112, and 96 become 112.
                var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                // Creates the folder and any missing parents; an existing folder is fine.
                Directory.CreateDirectory(destDir);
                File.WriteAllBytes(Path.Combine(destDir, destFileName), cipher);
            }
        }

        /// <summary>
        /// 解密评分文件，返回其 xml 文档
        /// </summary>
        public static XmlDocument DecryptOfNcreScoringXmlFile(string file, int flag)
        {
            try
            {
                var cipher = File.ReadAllBytes(file);
                using (var aes = Aes.Create())
                using (var decryptor = aes.CreateDecryptor(ScoringKey, ScoringIV))
                {
                    var plain = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
                    // A null XmlResolver keeps Load from fetching external DTDs or entities.
                    var xmlDoc = new XmlDocument { XmlResolver = null };
                    xmlDoc.Load(new MemoryStream(plain));
                    return xmlDoc;
                }
            }
            catch (Exception e)
            {
                // A missing file, bad padding from wrong or damaged data, or malformed xml all end
                // up here, with the original as the inner exception.
                throw new ScoringFileErrorException($"评分文件无法读取：{file}", e);
            }
        }
    }
}
