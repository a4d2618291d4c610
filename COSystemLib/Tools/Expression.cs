/*
 * Maps full-width punctuation and digits in a formula to ASCII by position: a character at index i
 * of Chinese becomes the character at index i of English.
 */
using System.Text;

namespace COSystemLib.Tools
{
    /// <summary>
    /// 公式表达式
    /// </summary>
    public static class Expression
    {
        private const string Chinese = "（）【】［］｛｝＋－×÷＊／＝＞＜，。：；！＆｜％“”‘’　０１２３４５６７８９";
        private const string English = "()[][]{}+-*/*/=><,.:;!&|%\"\"'' 0123456789";

        /// <summary>
        /// 把公式中的中文（全角）符号换成英文符号，如 （基本工资＋奖金）×２ 换成 (基本工资+奖金)*2
        /// </summary>
        public static string ChineseToEnglish(string express)
        {
            // Null input yields an empty string, and characters not in the table, such as Chinese
            // field names, stay unchanged.
            StringBuilder sb = new StringBuilder(express ?? string.Empty);
            for (int i = 0; i < sb.Length; i++)
            {
                int index = Chinese.IndexOf(sb[i]);
                if (index >= 0)
                    sb[i] = English[index];
            }
            return sb.ToString();
        }
    }
}
