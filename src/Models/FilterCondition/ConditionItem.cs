/*
 * Holds a tree of search conditions sent by the front end and checks it before use. IsValid goes
 * one level deep. The root (level 0) must have a non-empty Conditions list whose members all pass
 * at level 1. Each child needs an operator that is a key of OperatorList and a non-blank Field.
 * Every node checked, the root included, also needs a non-null Result.
 */
using System.Collections.Generic;
using System.Linq;

namespace net.syreRa.Models.FilterCondition
{
    /// <summary>
    /// 前端传递过来的高级搜索条件
    /// </summary>
    public class ConditionItem
    {
        /// <summary>
        /// 是否含有一个或多个搜索条件
        /// </summary>
        public List<ConditionItem> Conditions { get; set; } = null;
        /// <summary>
        /// 搜索条件范围，用于限制搜索条件的作用范围
        /// </summary>
        public ConditionRange Range { get; set; }
        /// <summary>
        /// 搜索条件id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 字段名称，如果设置了Conditions，则此值无效
        /// </summary>
        public string Field { get; set; } = null;

        /// <summary>
        /// 搜索条件操作符
        /// </summary>
        public string Operator { get; set; } = null;

        /// <summary> 搜索数据 </summary>
        public dynamic Result { get; set; }
        /// <summary>
        /// 是否为一个有效的搜索条件
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public bool IsValid(int level = 0)
        {
            // Children are checked at level 1, where a child's own Conditions list is not looked
            // at. A null or empty root list fails here at once.
            if (level == 0 && (Conditions == null || Conditions.Count < 1 || !Conditions.All(cc => cc.IsValid(level + 1))))
                return false;

            // The null test has to come first because Dictionary.ContainsKey throws on a null key.
            // Example: a child with Field "age", Operator ">=" and Result 18 passes, while
            // Operator "=>" fails because the key lookup is exact.
            if (level > 0 && (Operator == null || !OperatorList.ContainsKey(Operator)))
                return false;

            if (level > 0 && string.IsNullOrWhiteSpace(Field))
                return false;

            if (Result == null)
                return false;
            return true;
        }
        /// <summary>
        /// 操作符及其说明
        /// </summary>
        public static Dictionary<string, string> OperatorList = new()
        {
            ["="] = "等于",
            ["!="] = "不等于",
            [">"] = "大于",
            ["<"] = "小于",
            [">="] = "不小于",
            ["<="] = "不大于",
            ["()"] = "包含",
            ["!()"] = "不包含",
            ["{}"] = "属于",
            ["!{}"] = "不属于",
            ["1"] = "真",
            ["0"] = "假",
            ["any"] = "之一",
            ["all"] = "全",

        };
    }
}
