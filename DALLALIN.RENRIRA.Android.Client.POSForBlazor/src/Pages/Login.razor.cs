/*
 * Login page for the point-of-sale client. During initialization it reads the store name and
 * tenant id, builds the logo URL, opens an automatic data-download dialog when no tenant id exists
 * yet, and then loads the business cache while progress messages update the page. DoLogin checks
 * the input fields and may offer offline login when not online. After login it shows the secondary
 * display if enabled and navigates to the index page.
 */
using Android.Provider;

using Android.Views;

using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Microsoft.Maui;

using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Business.Utils;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Data;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;

using System;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Pages
{
	/// <summary>
	/// 登录
	/// </summary>
	[Layout(typeof(Shared.NormalLayout))]
	[Route("/login")]
	public partial class Login
	{
		[Inject]
		private BusinessDataService businessDataService { get; set; }

		[Inject]
		private NavigationManager navigationManager { get; set; }

		private string storeInfo = string.Empty;

		private string tenantId = string.Empty;

		private string loadMsg = string.Empty;

		private string userName = "";

		private string userPassword = "";

		/// <summary>
		/// Becomes true only after BusinessDataCache.LoadCache has finished during initialization.
		/// </summary>
		private bool dataLoaded = false;
		private string tenantLogo = string.Empty;
		
		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			if (firstRender)
			{
				// The JavaScript function is invoked only on the first render, so it is registered
				// once per component instance.
				await JSRuntime.InvokeVoidAsync("registerKeyboardNoFocus");
			}
			await base.OnAfterRenderAsync(firstRender);
		}
		protected override async Task OnInitializedAsync()
		{
			this.storeInfo = BusinessConsts.Store?.DisplayName ?? "";
			this.tenantId = BusinessConsts.Store?.TenantId ?? "";
			tenantLogo = BusinessDataCache.Cache.GetLineSystemSet(LineSystemSetGroupEnum.商店设置.ToString(), "tenantLogo");
			if (!string.IsNullOrWhiteSpace(tenantLogo))
			{
				tenantLogo = tenantLogo.TrimEnd('/');
				if (!tenantLogo.EndsWith(".com"))
				{
					tenantLogo = (tenantLogo.StartsWith("http://") ? "https://" + tenantLogo.Substring("http://".Length) : tenantLogo) + "?x-oss-process=image/auto-orient,1/resize,m_lfit,w_704/quality,q_80/format,jpg";
				}
				else
				{
					tenantLogo = string.Empty;
				}
			}

			if (string.IsNullOrWhiteSpace(tenantId))
			{
				// The download dialog must finish before the cache loads.
				await BeginDownloadData(true);
			}
			await BusinessDataCache.LoadCache(dib);
			dataLoaded = true;
			await base.OnInitializedAsync();
		}
		/// <summary>
		/// Progress callback passed to LoadCache. InvokeAsync requests the re-render through the
		/// component's dispatcher without awaiting it.
		/// </summary>
		private void dib(string msg)
		{
			loadMsg = msg;
			InvokeAsync(this.StateHasChanged);
		}

		private async Task BeginDownloadData(bool isAutoDownload)
		{
			// DownLoad
			var modalOption = new Components.DialogCompOption()
			{
				Title = "数据下载",
				Size = BootstrapBlazor.Components.Size.Medium,
				ShowHeaderCloseButton = false,
				ComponentParamters = new System.Collections.Generic.Dictionary<string, object>() { { "IsAutoDownload", isAutoDownload } }
			};
			var ret = await AlertDialog.ShowDialog<Pages.Dialogs.DownLoadData, BootstrapBlazor.Components.DialogResult>(modalOption);
			// The store is re-read after the dialog closes, since the download may have set it.
			this.storeInfo = BusinessConsts.Store?.DisplayName ?? "";
			this.tenantId = BusinessConsts.Store?.TenantId ?? "";
			this.StateHasChanged();
		}

		private async Task DoLogin()
		{
			if (string.IsNullOrWhiteSpace(userName))
			{
				await AlertDialog.ShowErrorMessage("请填写用户名");
				return;
			}
			if (string.IsNullOrWhiteSpace(userPassword))
			{
				await AlertDialog.ShowErrorMessage("请填写登录密码");
				return;
			}
			await base.Invoke(async () =>
			{
				bool offlineLogin = false;
				// If the user declines, offlineLogin stays false and the normal login is still
				// attempted.
				if (!BusinessConsts.Online)
				{
					string today = DateTimeUtil.GetNowFormat();
					string dayOfWeek = DateTimeUtil.GetChineseWeekOfDay(DateTime.Now);
					var ret = await AlertDialog.ShowConfirm($"登录异常，是否切换到离线登录？，请确认时间{today} {dayOfWeek}", "确认日期时间");
					if (ret == BootstrapBlazor.Components.DialogResult.Yes)
					{
						offlineLogin = true;
					}
				}
				await UserBusiness.Instance.Login(userName, userPassword, offlineLogin);
				if (BusinessConsts.EnableVice)
				{
					await Invoke(() =>
					{
						var secondaryDisplayManager = MauiApplication.Current.Services
							.GetRequiredService<Platforms.Android.SecondaryDisplayManager>();
						secondaryDisplayManager.Show();
						return Task.CompletedTask;
					});
				}
				// Navigates without a full reload and without replacing the history entry.
				navigationManager.NavigateTo("index", false, false);
			});
		}
	}
}
