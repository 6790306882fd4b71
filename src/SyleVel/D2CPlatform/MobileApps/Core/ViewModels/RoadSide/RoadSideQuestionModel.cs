using System.Collections.Generic;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide
{
    /// <summary>
    /// One roadside question and the answers the driver can give.
    /// </summary>
    public class RoadSideQuestionModel
    {
        public string Key { get; set; }
        public string Text { get; set; }
        public List<RoadSideAnswerModel> Answers { get; set; } = new();
    }

    /// <summary>
    /// An answer; Next is the key of the next question or the screen it leads to
    /// (RoadSide, SafeLocation, NonHappyPath, Cancel).
    /// </summary>
    public class RoadSideAnswerModel
    {
        public string Text { get; set; }
        public string Next { get; set; }
    }
}
