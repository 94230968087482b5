using System;
using System.Security.Cryptography;
using System.Text;

namespace net.syreRa.Helper
{
    /// <summary>
    /// 字符串扩展方法
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// 计算字符串 UTF-8 字节的 MD5，返回 32 位小写十六进制字符串
        /// </summary>
        /// <param name="str">原字符串</param>
        /// <returns>MD5 摘要</returns>
        public static string MD5Encrypt(this string str)
            => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(str)));
    }
}
