/*
 * Holds one policy's payment list: GetCurrentPaymentHistoryData converts the historic payments,
 * sorts them newest first and, on the dashboard, keeps only the first DashboardCount of them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Services.Models.Billing;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.History;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.Controls.ViewModels
{
    /// <summary>
    /// The recent payments list: newest first, the last three on the dashboard. Tapping a payment
    /// runs Command with the policy.
    /// </summary>
    public class RecentPaymentsListViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// With payments on the 1st, 15th, 20th and 28th, the dashboard shows the 28th, 20th and
        /// 15th; the full list keeps all four.
        /// </summary>
        private const int DashboardCount = 3;
        private readonly bool _isDashboard;

        public event PropertyChangedEventHandler PropertyChanged;

        public RecentPaymentsListViewModel(PolicyModel policy, bool isDashboard = false)
        {
            Policy = policy;
            _isDashboard = isDashboard;
        }

        public PolicyModel Policy { get; }
        public ICommand Command { get; set; }
        public List<PaymentHistoryModel> Payments { get; set; } = new();

        public void GetCurrentPaymentHistoryData(List<HistoricPaymentModel> items)
        {
            var payments = items.Select(i => PaymentHistoryModel.FromBusinessEntity(i.ToBusinessEntity()))
                .OrderByDescending(p => p.Date);
            // ToList runs the conversion and sort once here and replaces the whole list.
            Payments = (_isDashboard ? payments.Take(DashboardCount) : payments).ToList();
        }
    }
}
