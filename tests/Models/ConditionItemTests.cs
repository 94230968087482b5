/*
 * Checks ConditionItem.IsValid on groups of leaf conditions: a group with known operators and
 * non-blank fields passes, while an unknown operator, a whitespace-only field or an empty group
 * fails.
 */
using net.syreRa.Models.FilterCondition;

namespace Tests.Models
{
    public class ConditionItemTests
    {
        private static ConditionItem Group(params ConditionItem[] conditions) => new() { Conditions = [.. conditions], Result = 1 };

        private static ConditionItem Condition(string field, string op) => new() { Field = field, Operator = op, Result = "x" };

        [Fact]
        public void IsValid_GroupOfValidConditions()
        {
            Assert.True(Group(Condition("name", "="), Condition("age", ">=")).IsValid());
        }

        [Fact]
        public void IsValid_RejectsUnknownOperatorBlankFieldAndEmptyGroup()
        {
            // One bad child fails the whole group even though its sibling is valid.
            Assert.False(Group(Condition("name", "=="), Condition("age", ">=")).IsValid());
            Assert.False(Group(Condition(" ", "=")).IsValid());
            Assert.False(Group().IsValid());
        }
    }
}
