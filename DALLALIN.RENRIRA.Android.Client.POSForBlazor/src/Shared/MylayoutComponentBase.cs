/*
 * Layout base that gates actions behind worker permissions. Each CheckAuthz overload ends in the
 * five-argument form. That form first checks the local worker's own limits and opens an
 * authorization dialog only if the check fails. The callback then receives whichever AuthVModel
 * passed.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RENRIRA.Android.Client.POSForBlazor.Common;
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Business.Utils;

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor.Shared
{
    public class MyLayoutComponentBase : LayoutComponentBase
	{
		[Inject]
		protected AlertDialog AlertDialog { get; set; }

		protected HashSet<ModuleKeyCode> CurrentRoleRightMapping = new HashSet<ModuleKeyCode>();

		protected async Task CheckAuthz(ModuleKeyCode keyCode, Func<AuthVModel, Task> callback)
		{
			string permissionCode = PermissionUtils.GetModulePermission(keyCode);
			// The permission code comes from keyCode. Both expected amounts are passed as
			// decimal.MaxValue.
			await CheckAuthz(keyCode, permissionCode, decimal.MaxValue, decimal.MaxValue, callback);
		}

		protected async Task CheckAuthz(ModuleKeyCode keyCode, string permissionCode, Func<AuthVModel, Task> callback)
		{
			await CheckAuthz(keyCode, permissionCode, decimal.MaxValue, decimal.MaxValue, callback);
		}

		protected async Task CheckAuthz(ModuleKeyCode keyCode, string permissionCode, decimal expectDiscountRate, decimal expectFreeAmount, Func<AuthVModel, Task> callback)
		{
			var worker = BusinessConsts.Worker; //本机工作人员
			// The model is seeded with this worker's own ceilings, so a passing check hands the
			// callback the local worker's limits.
			AuthVModel model = new AuthVModel() { DiscountRate = worker.MaxDiscountRate, FreeAmount = worker.MaxFreeAmount, Permission = worker.Permission, Worker = worker };
			string msg = "";
			if (!WorkerBusiness.Instance.CheckPermission(permissionCode, model, expectDiscountRate, expectFreeAmount, out msg))
			{
				//打开权限对话框
				var result = await AlertDialog.ShowAuthDialog(keyCode, permissionCode, expectDiscountRate, expectFreeAmount);
				// A null dialog result skips the callback, so the guarded action does not run.
				if (result != null)
				{
					if (callback != null)
						await callback(result);
				}
			}
			else
			{
				if (callback != null)
					await callback(model);
			}
		}
	}
}
