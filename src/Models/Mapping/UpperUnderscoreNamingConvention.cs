/*
 * An AutoMapper naming convention that splits member names on underscores and uppercases each
 * matched word.
 */
using AutoMapper;
using System.Text.RegularExpressions;

namespace net.syreRa.Models.Mapping
{
    /// <summary>
    /// 自定义的动态类型反射属性名处理
    /// </summary>
    public class UpperUnderscoreNamingConvention : INamingConvention
    {
        public string SeparatorCharacter { get => "_"; }
        public Regex SplittingExpression { get; } = new Regex(@"[\p{Ll}\p{Lu}0-9]+(?=_?)");

        public string ReplaceValue(Match match)
            => match.Value.ToUpper();

        /// <summary>
        /// Empty pieces are kept, so "A__B" yields three parts.
        /// </summary>
        public string[] Split(string input)
            => input.Split(SeparatorCharacter, System.StringSplitOptions.None);
    }
}
