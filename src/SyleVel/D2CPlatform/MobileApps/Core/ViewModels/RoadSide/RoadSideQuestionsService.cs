using System.Collections.Generic;
using SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide
{
    /// <summary>
    /// What the roadside question screens are opened with: the request being built and the questions.
    /// </summary>
    public class RoadSideQuestionsService
    {
        public NsdCustomerServiceRequest CustomerServiceRequest { get; set; }
        public List<RoadSideQuestionModel> Questions { get; set; }
    }
}
