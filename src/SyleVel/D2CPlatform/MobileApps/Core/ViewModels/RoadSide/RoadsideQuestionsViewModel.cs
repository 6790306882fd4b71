/*
 * Steps the driver through a question list that arrives in NavModel.Data as a
 * RoadSideQuestionsService. Init shows the first question. AnswerCommand routes each answer by its
 * Next value: it either pushes a roadside screen, hands the questions from the keys question
 * onward to the final questions screen, or replaces CurrentQuestion on this screen. Every step
 * shares the request and the list held in _questionsService.
 */
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Shared.Client.Features.Events;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide
{
    /// <summary>
    /// Shows the roadside questions one at a time. An answer leads to the next question, to the
    /// closing questions (from the keys question on) or to a roadside screen: the vehicles (with the
    /// key location), the safe location, the non-happy path or the cancel screen.
    /// </summary>
    public abstract class RoadsideQuestionsViewModel : PolicyBaseViewModel
    {
        private RoadSideQuestionsService _questionsService;

        public RoadsideQuestionsViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p,
            INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc, IEventsService ev)
            : base(l, essentials, p, n, m, c, idc)
        {
            AnswerCommand = ReactiveCommand.CreateFromTask<RoadSideAnswerModel>(ExecuteAnswerCommand);
        }

        [Reactive] public RoadSideQuestionModel CurrentQuestion { get; set; }
        public ReactiveCommand<RoadSideAnswerModel, Unit> AnswerCommand { get; }

        public override async Task Init(NavModel initData)
        {
            await base.Init(initData);
            // Data that is missing or of another type leaves both the service and CurrentQuestion
            // null.
            _questionsService = initData.Data as RoadSideQuestionsService;
            CurrentQuestion = _questionsService?.Questions?.FirstOrDefault();
        }

        private Task ExecuteAnswerCommand(RoadSideAnswerModel answer)
        {
            switch (answer.Next)
            {
                case "RoadSide":
                    // This is the only screen route here that passes data, namely the answer's
                    // text.
                    return _navigationService.PushViewModel<RoadSideViewModel>(answer.Text);
                case "SafeLocation":
                    return _navigationService.PushViewModel<RoadSideSafeLocationViewModel>();
                case "NonHappyPath":
                    return _navigationService.PushViewModel<RoadSideNonHappyPathViewModel>();
                case "Cancel":
                    return _navigationService.PushViewModel<RoadSideCancelViewModel>();
                case "Keys":
                    // SkipWhile drops questions until the first one keyed "Keys", so the final
                    // screen starts there; the same request object is handed on.
                    return _navigationService.PushViewModel<RoadsideFinalQuestionsViewModel>(new RoadSideQuestionsService
                    {
                        CustomerServiceRequest = _questionsService.CustomerServiceRequest,
                        Questions = _questionsService.Questions.SkipWhile(q => q.Key != answer.Next).ToList()
                    });
                default:
                    // Any other Next is treated as a question key and shown on this screen; First
                    // throws if no question has that key.
                    CurrentQuestion = _questionsService.Questions.First(q => q.Key == answer.Next);
                    return Task.CompletedTask;
            }
        }
    }
}
