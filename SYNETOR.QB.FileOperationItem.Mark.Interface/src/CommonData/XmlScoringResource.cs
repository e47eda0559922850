/*
 * Keeps the scoring xml's element and attribute names in one place for every reader; e.g.
 * ScorePointGroup elements contain ScorePointDefine, which holds MarkRuleGroup and MarkRule.
 */
namespace SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData
{
    /// <summary>
    /// 评分 xml 的节点名与属性名
    /// </summary>
    public static class XmlScoringResource
    {
        public const string RootNodeName = "Scoring";

        public const string SubjectType = "SubjectType";

        public const string Version = "Version";

        public const string ScorePointGroup = "ScorePointGroup";

        public const string ScorePointDefine = "ScorePointDefine";

        public const string MarkRuleGroup = "MarkRuleGroup";

        public const string MarkRule = "MarkRule";

        public const string FullScore = "FullScore";

        public const string LogicOper = "LogicOper";
    }
}
