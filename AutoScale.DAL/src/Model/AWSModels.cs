/*
 * Plain data holders with no behaviour: one bucket record, and language word codes gathered into
 * per-form groups.
 */
using System.Collections.Generic;

namespace AutoScale.Model.AWS
{
    /// <summary>
    /// 料桶
    /// </summary>
    public class BucketsModel
    {
        public int AreaNo { get; set; }
        /// <summary>
        /// BucketNo is a string and PlcBucketNo an int, kept side by side; neither is derived from
        /// the other here.
        /// </summary>
        public string BucketNo { get; set; }
        public string BucketGroup { get; set; }
        public int PlcBucketNo { get; set; }
    }
}

namespace AutoScale.Model.XML
{
    /// <summary>
    /// 字库的一个字码
    /// </summary>
    public class WordCodeModel
    {
        public string Code { get; set; }
        public string LanguageCode { get; set; }
        public string LanguageText { get; set; }
        public string ControlName { get; set; }
    }

    /// <summary>
    /// 一个窗体的字码
    /// </summary>
    public class WordCodeGroupModel
    {
        public string GroupName { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until a caller assigns a list.
        /// </summary>
        public List<WordCodeModel> ListWordCodeModels { get; set; }
    }
}
