/*
 * Models marking results at three levels. A rule result holds a score against its full score, a
 * scoring point sums its rule results, and a group tagged with a file name sums its scoring
 * points. Totals are recomputed from the lists on every read, so nothing is cached. Group totals
 * are rounded to two decimals through Sub, while the lower levels keep raw sums. Correctness
 * passes upward: a level is correct only when every child is, and a null or empty list counts as
 * correct with zero scores.
 */
using System;
using System.Collections.Generic;

namespace SYNETOR.QB.FileOperationItem.Mark.Interface.Ext.CommonData.Ext
{
    /// <summary>
    /// 扩展
    /// </summary>
    public class MarkRuleResult
    {
        public string Desc { get; set; }

        public double FullScore { get; set; }

        public double Score { get; set; }

        /// <summary>
        /// A rule counts as correct once Score reaches FullScore, so any excess also counts. For
        /// example, with FullScore 2, a Score of 2 or 2.5 is correct and 1.5 is not.
        /// </summary>
        public bool IsCorrect
        {
            get
            {
                return Score >= FullScore;
            }
        }
    }

    public class ScorePointResult
    {
        public string Name { get; set; }

        public double FullScore
        {
            get
            {
                // A point with no rule results reports 0 here, yet IsCorrect reports true.
                if (MarkRuleResults == null || MarkRuleResults.Count==0)
                {
                    return 0;
                }
                double fullScore = 0;
                foreach (var item in MarkRuleResults)
                {
                    fullScore += item.FullScore;
                }
                return fullScore;
            }
        }

        public double Score
        {
            get
            {
                if (MarkRuleResults == null || MarkRuleResults.Count == 0)
                {
                    return 0;
                }
                double score = 0;
                foreach (var item in MarkRuleResults)
                {
                    score += item.Score;
                }
                return score;
            }
        }

        /// <summary>
        /// May be null; every computed property checks for null before iterating.
        /// </summary>
        public List<MarkRuleResult> MarkRuleResults { get; set; }

        public bool IsCorrect
        {
            get
            {
                if (MarkRuleResults == null || MarkRuleResults.Count == 0)
                {
                    // Vacuous truth: with nothing to check, the point is treated as correct.
                    return true;
                }
                foreach (var item in MarkRuleResults)
                {
                    if (item.IsCorrect == false)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
    static class Ext
    {
        /// <summary>
        /// Rounds to count decimals (2 by default) by formatting with the "N" pattern and parsing
        /// the text back. For example, 12.3456 gives "12.35" and then 12.35. Both steps use the
        /// current culture.
        /// </summary>
        public static double Sub(this double  value,int count = 2)
        {
            return  Convert.ToDouble(value.ToString("N" + count));
        }
    }
    public class ScoringPointGroupResult
    {
        public string FileName { get; set; }

        public double FullScore
        {
            get
            {
                if (ScorePointResults == null || ScorePointResults.Count == 0)
                {
                    return 0;
                }
                double fullScore = 0;
                foreach (var item in ScorePointResults)
                {
                    fullScore += item.FullScore;
                }
                // Only the group level rounds. Child sums stay unrounded, so the group total can
                // differ slightly from adding the children's displayed values.
                return fullScore.Sub();
            }
        }

        public double Score
        {
            get
            {
                if (ScorePointResults == null || ScorePointResults.Count == 0)
                {
                    return 0;
                }
                double score = 0;
                foreach (var item in ScorePointResults)
                {
                    score += item.Score;
                }
                return score.Sub();
            }
        }

        /// <summary>
        /// False as soon as any scoring point is incorrect, which happens when any of its rules
        /// scored below full.
        /// </summary>
        public bool IsCorrect
        {
            get
            {
                if (ScorePointResults == null || ScorePointResults.Count == 0)
                {
                    return true;
                }
                foreach (var item in ScorePointResults)
                {
                    if (item.IsCorrect == false)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public List<ScorePointResult> ScorePointResults { get; set; }
    }
}
