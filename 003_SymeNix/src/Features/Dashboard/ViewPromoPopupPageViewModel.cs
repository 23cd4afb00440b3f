/*
 * Holds the promo shown in a popup, plus a cancel command that pops the whole popup stack rather
 * than just the topmost popup.
 */
using System;
using SymeNix.Commands;
using SymeNix.Models;
using SymeNix.Services.UserInteraction;
using Prism.Mvvm;
using Rg.Plugins.Popup.Services;

namespace SymeNix.Features.Dashboard {
	public class ViewPromoPopupPageViewModel {
		public Promo SelectedPromo { get; set; }

		public ViewPromoPopupPageViewModel() {
			CancelCommand = new AnalyticsDelegateCommand(Cancel);
		}

		public AnalyticsDelegateCommand CancelCommand { get; set; }

		private async void Cancel() {
			await PopupNavigation.Instance.PopAllAsync();
		}
	}
}
