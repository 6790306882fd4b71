// Stand-in for the maker's shared library and the insurer's servers: registers every stand-in service.
using Microsoft.Extensions.DependencyInjection;
using SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Login;
using SyleVel.D2CPlatform.Shared.Client.Features.AppStatus;
using SyleVel.D2CPlatform.Shared.Client.Features.Bridge;
using SyleVel.D2CPlatform.Shared.Client.Features.Documents;
using SyleVel.D2CPlatform.Shared.Client.Features.ESignature.Status;
using SyleVel.D2CPlatform.Shared.Client.Features.Events;
using SyleVel.D2CPlatform.Shared.Client.Features.Notifications;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Apply;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.AutoPay;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.History;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Methods;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Schedule;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Coverages;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.ReinstatementDetails;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.RoadSideAssistance;
using SyleVel.D2CPlatform.Shared.Client.Features.StoreLocator;

namespace Stubs;

public static class StandIns
{
    public static IServiceCollection AddStandIns(this IServiceCollection services) => services
        .AddSingleton<StateManagerContainer>()
        .AddSingleton<ILoginService, LoginService>()
        .AddSingleton<IPolicyService, PolicyService>()
        .AddSingleton<IReinstatementDetailsService, ReinstatementDetailsService>()
        .AddSingleton<ICoveragesService, CoveragesService>()
        .AddSingleton<IESignatureStatusService, ESignatureStatusService>()
        .AddSingleton<IBridgeService, BridgeService>()
        .AddSingleton<IPaymentHistoryService, PaymentHistoryService>()
        .AddSingleton<IPaymentScheduleService, PaymentScheduleService>()
        .AddSingleton<IPaymentMethodsService, PaymentMethodsService>()
        .AddSingleton<IAutoPayService, AutoPayService>()
        .AddSingleton<IDocumentsService, DocumentsService>()
        .AddSingleton<INotificationsService, NotificationsService>()
        .AddSingleton<IAppStatusService, AppStatusService>()
        .AddSingleton<IStoreService, StoreService>()
        .AddSingleton<IRoadSideService, RoadSideService>()
        .AddSingleton<IEventsService, EventsService>()
        .AddSingleton<BillingStandIn>()
        .AddSingleton<IPaymentService>(sp => sp.GetRequiredService<BillingStandIn>())
        .AddSingleton<PushServiceStandIn>();
}
