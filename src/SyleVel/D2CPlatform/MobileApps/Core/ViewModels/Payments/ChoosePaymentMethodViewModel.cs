/*
 * Lets the user pick a saved payment method before a payment is submitted. Init sets the title,
 * CurrentPolicy and the warning flag from the navigation data. Each time the view appears, SetupUI
 * reads the billing state from the session, loads the saved methods for the policy, and fills
 * PaymentMethods and the flags that enable NextCommand. NextCommand either opens the add-method
 * screen, when every shown method is expired, or stores the chosen method in the session billing
 * state and opens the submission screen.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using Microsoft.Maui.Graphics;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Apply;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Methods;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments
{
	public class ChoosePaymentMethodViewModel : PaymentBaseViewModel	  
	{
		#region Properties

		private PaymentMethodModel paymentMethod = new PaymentMethodModel();

		public PaymentMethodModel PaymentMethod
		{
			get => paymentMethod;
			set
			{
				if (Equals(paymentMethod, value))
				{
					return;
				}
				paymentMethod = value;

				this.RaisePropertyChanged(nameof(PaymentMethod));
			}
		}

		private ObservableCollection<PaymentMethodModel> paymentMethods;

		public ObservableCollection<PaymentMethodModel> PaymentMethods
		{
			get => paymentMethods;
			set
			{
				if (Equals(paymentMethods, value))
				{
					return;
				}
				paymentMethods = value;

				// MaxSavedMethods is computed from this collection's count, so replacing the
				// collection must also refresh it.
				this.RaisePropertyChanged(nameof(MaxSavedMethods));
				this.RaisePropertyChanged(nameof(PaymentMethods));
			}
		}

		/// <summary>
		/// Defaults to true; Init may override it from the navigation data, and
		/// NavigateToPaymentSubmission passes it on under the same dictionary key.
		/// </summary>
		private bool displayLessThanFullAmountWarning = true;
		private bool DisplayLessThanFullAmountWarning
		{
			get => displayLessThanFullAmountWarning;
			set
			{
				if (displayLessThanFullAmountWarning == value)
				{
					return;
				}
				displayLessThanFullAmountWarning = value;

				this.RaisePropertyChanged(nameof(DisplayLessThanFullAmountWarning));
			}
		}

		#endregion

		#region Reactive Properties

		private PaymentMethodModel selectedPaymentMethod;
		private PaymentModel billingState;
		private PaymentMethodModel paymentMethodDeletePending;
		private bool hasSavedPayments;
		private bool allPaymentMethodsExpired;
		private ReactiveCommand<Unit, Unit> addPaymentMethodCommand;
		private ReactiveCommand<Unit, Unit> nextCommand;
		private ReactiveCommand<PaymentMethodModel, Unit> paymentSelectedCommand;
		private ReactiveCommand<PaymentMethodModel, Unit> deletePaymentMethodCommand;

		[Reactive]
		public PaymentMethodModel SelectedPaymentMethod
		{
			get => selectedPaymentMethod;
			set
			{
				if (Equals(selectedPaymentMethod, value))
				{
					return;
				}

				this.RaiseAndSetIfChanged(ref selectedPaymentMethod, value);

				this.RaisePropertyChanged(nameof(SelectedPaymentMethod));
			}
		}

		[Reactive]
		public PaymentModel BillingState
		{
			get => billingState;
			set
			{
				if (Equals(billingState, value))
				{
					return;
				}

				this.RaiseAndSetIfChanged(ref billingState, value);

				this.RaisePropertyChanged(nameof(BillingState));
			}
		}
		[Reactive]
		public PaymentMethodModel PaymentMethodDeletePending
		{
			get => paymentMethodDeletePending;
			set
			{
				if (Equals(paymentMethodDeletePending, value))
				{
					return;
				}
				this.RaiseAndSetIfChanged(ref paymentMethodDeletePending, value);
				this.RaisePropertyChanged(nameof(this.PaymentMethodDeletePending));
			}
		}



		/// <summary>
		/// True only when saved payments exist and two or more methods are listed; for example, one
		/// method gives false, and a null collection makes the comparison false.
		/// </summary>
		[ObservableAsProperty]
		public bool MaxSavedMethods => HasSavedPayments && (PaymentMethods?.Count() >= 2);

		[Reactive]
		public bool HasSavedPayments
		{
			get => hasSavedPayments;
			set
			{
				if (hasSavedPayments == value)
				{
					return;
				}
				this.RaiseAndSetIfChanged(ref hasSavedPayments, value);
				// HasSavedPayments is one input of MaxSavedMethods, so that value is re-announced
				// whenever this flag changes.
				this.RaisePropertyChanged(nameof(MaxSavedMethods));
				this.RaisePropertyChanged(nameof(HasSavedPayments));
			}
		}

		[Reactive]
		private bool AllPaymentMethodsExpired
		{
			get => allPaymentMethodsExpired;
			set
			{
				if (allPaymentMethodsExpired == value)
				{
					return;
				}
				this.RaiseAndSetIfChanged(ref allPaymentMethodsExpired, value);
				this.RaisePropertyChanged(nameof(AllPaymentMethodsExpired));
			}
		}


		public ReactiveCommand<Unit, Unit> AddPaymentMethodCommand
		{
			get => addPaymentMethodCommand;
			set
			{
				if (Equals(addPaymentMethodCommand, value))
				{
					return;
				}
				addPaymentMethodCommand = value;

				this.RaisePropertyChanged(nameof(AddPaymentMethodCommand));
			}
		}

		public ReactiveCommand<Unit, Unit> NextCommand
		{
			get => nextCommand;
			set
			{
				if (Equals(nextCommand, value))
				{
					return;
				}
				nextCommand = value;

				this.RaisePropertyChanged(nameof(NextCommand));
			}
		}

		public ReactiveCommand<PaymentMethodModel, Unit> PaymentSelectedCommand
		{
			get => paymentSelectedCommand;
			set
			{
				if (Equals(paymentSelectedCommand, value))
				{
					return;
				}
				paymentSelectedCommand = value;

				this.RaisePropertyChanged(nameof(PaymentSelectedCommand));
			}
		}
		public ReactiveCommand<PaymentMethodModel, Unit> DeletePaymentMethodCommand
		{
			get => deletePaymentMethodCommand;
			set
			{
				if(Equals(DeletePaymentMethodCommand,value))
				{
					return;
				}
				deletePaymentMethodCommand = value;
				this.RaisePropertyChanged(nameof(DeletePaymentMethodCommand));
			}
		}

		/// <summary>
		/// Logs the back click, then pops this screen from the navigation stack.
		/// </summary>
		public ReactiveCommand<Unit, Unit> OnBackButtonCommand;



		#endregion

		public ChoosePaymentMethodViewModel(
			ILoggingService l,
			IEssentialsWrapper essentials,
			IPopUpHelper p,
			INavigationService n,
			IMessagingCenterWrapper m,
			IConnectivityChecks c,
			IDCardService idc) : base(l, essentials, p, n, m, c, idc)
		{

			// Next is enabled when a saved method is selected, or when every method is expired;
			// for example, saved methods with none selected and not all expired keep it disabled.
			var canGoNext = this.WhenAnyValue(
				x => x.HasSavedPayments,
				x => x.SelectedPaymentMethod,
				x=>x.AllPaymentMethodsExpired,
				(hasSavedPayments, selectedPayment, allExpired) => (hasSavedPayments && selectedPayment != null)|| allExpired);
			NextCommand = ReactiveCommand.CreateFromTask(NavigateToPaymentSubmission, canGoNext);
			PaymentSelectedCommand = ReactiveCommand.Create<PaymentMethodModel>(PaymentSelected);
			AddPaymentMethodCommand = ReactiveCommand.CreateFromTask(NavigateToAddNewPaymentMethod);
			DeletePaymentMethodCommand = ReactiveCommand.Create<PaymentMethodModel>(DeletePaymentMethod);
			OnBackButtonCommand = ReactiveCommand.CreateFromTask(ExecuteBackButtonCommandAsync);
		}

		public override async Task Init(NavModel initData)
		{
			// The base Init runs first, and the default title is set before the null check, so a
			// null initData still gets a title but no policy.
			await base.Init(initData);
			Title = "Make A Payment";

			if (initData == null)
			{
				return;
			}

			// The title is overridden only when the incoming title is not blank.
			Title = !string.IsNullOrWhiteSpace(initData.Title) ? initData?.Title : Title;
			CurrentPolicy = (PolicyModel)initData.Policy;
			// The flag is read only when Data is a string-to-object dictionary holding the key;
			// the unboxing cast throws if the stored value is not a bool.
			if (initData.Data != null && initData.Data is Dictionary<string, object> displayDataObj)
			{
				if (displayDataObj.ContainsKey("DisplayLessThanFullAmountWarning"))
				{
					DisplayLessThanFullAmountWarning = (bool)displayDataObj["DisplayLessThanFullAmountWarning"];
				}
			}
		}

		/// <summary>
		/// SetupUI runs on every appearance, so the list is reloaded each time, for example after
		/// returning from the add-method screen.
		/// </summary>
		public override async void ViewIsAppearing(object sender, EventArgs e)
		{
			base.ViewIsAppearing(sender, e);
			await SetupUI();
		}

		private async Task ExecuteBackButtonCommandAsync()
		{
			LoggingService.LogEvent(LogEventNames.Payments_Home_Click);
			await _navigationService.PopViewModel(animated: true);
		}

		#region functions

		async Task SetupUI()
		{
			// The billing state comes from the session under "PaymentState", the same key
			// NavigateToPaymentSubmission writes back.
			BillingState = await _stateManagerContainer.Session.GetAsync<PaymentModel>("PaymentState");

			var response = await _paymentMethodsService.GetSavedPaymentMethodsAsync(CurrentPolicy.GetRootPolicyNumber());

			// Only a successful response changes the list and flags; otherwise what was shown
			// before stays.
			if (response is { Successful: true })
			{
				var paymentMethods = response.Items.ToList();
				// A method already held in the billing state with a routing number is put first;
				// the card-only filter that follows drops it unless the session e-check flag is
				// true.
				if (BillingState?.Method?.RoutingNumber != null)
				{
					paymentMethods.Insert(0, BillingState?.Method);
				}

			    //only get credit card options for now
				if(!await _stateManagerContainer.Session.GetAsync<bool>("ECheckPaymentCacheName"))
					paymentMethods = paymentMethods.Where(pm => pm.Type =="card" ).ToList();
				
				// The old collection is emptied before being replaced, so an empty result leaves
				// an empty list bound to the view.
				PaymentMethods?.Clear();

				if (paymentMethods?.Any() == true)
				{
					// Defaults come first, duplicates are dropped by the model's equality, and at
					// most two are kept; with three methods where only the third is default, the
					// list shows that one followed by the first.
					PaymentMethods = new ObservableCollection<PaymentMethodModel>(
						paymentMethods
							.OrderByDescending(w => w.SetAsDefault)
							.Distinct()
							.Take(2));

					HasSavedPayments = true;
					// The expired check and the default marking are posted to the main thread, so
					// they run after HasSavedPayments is already true.
					MainThread.BeginInvokeOnMainThread(() =>
					{

						// A method with IsExpired null counts as not expired, so any such method
						// makes this false.
						AllPaymentMethodsExpired = PaymentMethods?.All(x => x.IsExpired.GetValueOrDefault()) == true;
						// When all are expired, default flags are cleared and the whole filtered
						// list, not limited to two, is shown; otherwise the first shown method
						// that is not expired is marked default.
						if(AllPaymentMethodsExpired)
						{
							paymentMethods.ForEach(x => x.SetAsDefault = false);
							PaymentMethods = new ObservableCollection<PaymentMethodModel>(paymentMethods);
						}
						else
						{
							//set first card that is not expired as default
							PaymentMethods.FirstOrDefault(s => s.IsExpired ==false || s.IsExpired == null).SetAsDefault = true;
						}
					});
				}
				else
				{
					// With no methods, the saved-method half of canGoNext fails.
					HasSavedPayments = false;
				}
			}
		}

		private void PaymentSelected(PaymentMethodModel model)
		{
			// Setting the selection feeds canGoNext, which enables or disables Next.
			SelectedPaymentMethod = model;
		}

		async Task NavigateToAddNewPaymentMethod()
		{
			LoggingService.LogEvent(LogEventNames.Make_Payment_New_Method);
			// The policy is passed as Data rather than Policy, as in the expired branch of
			// NavigateToPaymentSubmission.
			await _navigationService.PushViewModel<AddPaymentMethodViewModel>(
					new NavModel
					{
						Title = Title,
						Data = CurrentPolicy
					}
				, true);
		}

		void DeletePaymentMethod(PaymentMethodModel model)
		{			
			// Cancel or a tap on the background only hides the popup; the delete runs only from
			// the accept action.
			_popUpHelper.ShowPopup(new PopUpConfigModel
			{
				Title = "Confirm Deletion",
				Description = "Are you sure you want to delete this payment method?",
				DescriptionTextType = TextType.Text,
				ButtonMode = Constants.PopUpButtonMode.TwoButtons,
				DeclineAction = HidePopup,
				DeclineButtonTitle = "Cancel",
				AcceptAction = async () =>
				{
					// The item is removed from the list only when the service call succeeds, and it
					// stops being the selected method. The popup is hidden either way, so a failed
					// delete leaves the list unchanged without any message.
					var response = await _paymentMethodsService.DeleteSavedPaymentMethodAsync(CurrentPolicy, model);
					if(response.Successful) 
					{
						PaymentMethods.Remove(model);
						if (Equals(SelectedPaymentMethod, model))
							SelectedPaymentMethod = null;
						// HasSavedPayments becomes false once the last method is removed, and
						// MaxSavedMethods is re-announced because the count changed inside the
						// same collection.
						HasSavedPayments = PaymentMethods.Any();
						this.RaisePropertyChanged(nameof(MaxSavedMethods));
					}
					
					HidePopup();
					return;
				},
				AcceptButtonTitle = "Delete",
				AllowBackgroundTapToClose = true
			});
			
			return;
		}

		async Task NavigateToPaymentSubmission()
		{
			// When every method is expired, Next opens the add-method screen instead of
			// submitting.
			if(AllPaymentMethodsExpired)
			{
				await _navigationService.PushViewModel<AddPaymentMethodViewModel>(
					new NavModel
					{
						Title = Title,
						Data = CurrentPolicy
					}
				, true);
				return;
			}

			// The selected method is written into the session billing state, which is saved before
			// navigating so the submission screen can read it back.
			BillingState.Method = SelectedPaymentMethod;

			var dataObj = new Dictionary<string, object>();
			dataObj.Add("DisplayLessThanFullAmountWarning", DisplayLessThanFullAmountWarning);

			await _stateManagerContainer.Session.SetAsync("PaymentState", BillingState);

			await _navigationService.PushViewModel<SubmitPaymentViewModel>(
				new NavModel
				{
					Title = Title,
					Policy = CurrentPolicy,
					Data = dataObj
				});
		}



		#endregion
	}
}
