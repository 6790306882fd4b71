using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide
{
    /// <summary>
    /// The roadside questions, shipped as RoadSideQuestions.json inside the assembly.
    /// </summary>
    public static class RoadSideQuestionsData
    {
        public static List<RoadSideQuestionModel> Questions { get; private set; }

        /// <summary>
        /// Loads a fresh copy of the questions, so no answer state carries over between requests.
        /// </summary>
        public static async Task LoadQuestionsAsync()
        {
            var assembly = typeof(RoadSideQuestionsData).Assembly;
            var name = assembly.GetManifestResourceNames().Single(n => n.EndsWith(".RoadSideQuestions.json"));
            using var reader = new StreamReader(assembly.GetManifestResourceStream(name));
            Questions = JsonConvert.DeserializeObject<List<RoadSideQuestionModel>>(await reader.ReadToEndAsync());
        }
    }
}
