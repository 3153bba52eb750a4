/*
 * A plain data holder pairing a scale number with four on/off settings; it has no behavior.
 */
namespace ControllerLib.Business.Component.AttributeNotify
{
    public class ScaleSettingType
    {
        /// <summary>
        /// Identifies which scale the four flags below apply to.
        /// </summary>
        public int ScaleNo { get; set; }
        public bool PL { get; set; }
        public bool BlankingWay { get; set; }
        public bool MiddleBucket { get; set; }
        public bool SamePipeline { get; set; }
    }
}
